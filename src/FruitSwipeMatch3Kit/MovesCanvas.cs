/*
 * On screens above a 1.78 height-to-width ratio, lowers the moves-left banner once at start by a
 * third of half the extra height, plus 15.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class MovesCanvas : MonoBehaviour
    {
        const int desWidth = 720;
        const int desHeight = 1280;
        const float rate = 1.78f;

        [SerializeField]
        public GameObject MovesLeftBanner;

        void Start()
        {
            float width = Screen.width;
            float height = Screen.height;

            if (height / width > rate)
            {
                float differenceY = height - width * rate;
                float centerY = differenceY / 2.0f;

                var MovesLeftBannerPos = MovesLeftBanner.GetComponent<RectTransform>().localPosition;
                // For a 1080x2400 screen, centerY is 238.8, so the banner drops by 94.6 units.
                MovesLeftBannerPos.y -= centerY / 3.0f + 15.0f;
                MovesLeftBanner.GetComponent<RectTransform>().localPosition = MovesLeftBannerPos;
            }
        }
    }
}
