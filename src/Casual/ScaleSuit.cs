/*
 * Scales its transform once at Start by the ratio of the Canvas CanvasScaler reference resolution
 * to 720x1280.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class ScaleSuit : MonoBehaviour
    {
        private const int desWidth = 720;
        private const int desHeight = 1280;

        [SerializeField]
        protected bool isAllScale;

        void Awake()
        {

        }

        void Start()
        {
            GetScale();
        }

        private void GetScale()
        {
            CanvasScaler scaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
            var width = scaler.referenceResolution.x;
            var height = scaler.referenceResolution.y;

            var scaleWidth = width / desWidth;
            var scaleHeight = height / desHeight;

            // With isAllScale each axis keeps its own ratio; otherwise both axes use the smaller
            // one. For example, a reference of 720x1440 gives ratios of 1 and 1.125, so the
            // uniform scale is 1.
            var minScale = scaleWidth > scaleHeight ? scaleHeight : scaleWidth;

            if (isAllScale)
            {
                transform.localScale = new Vector3(1 * scaleWidth, 1 * scaleHeight, 1);
            }
            else
            {
                transform.localScale = new Vector3(1 * minScale, 1 * minScale, 1);
            }
        }
    }
}
