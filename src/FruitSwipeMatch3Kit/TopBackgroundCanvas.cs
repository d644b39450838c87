/*
 * Adapts the top area to screens above a 1.78 height-to-width ratio. The background grows by half
 * the extra height, the Girl object drops by a third of that plus 15, and the goal background
 * drops a fixed 40. On other screens only the background's scale is reset to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class TopBackgroundCanvas : MonoBehaviour
    {
        const int desWidth = 720;
        const int desHeight = 1280;
        const float rate = 1.78f;

        [SerializeField]
        public GameObject Background;

        [SerializeField]
        public GameObject Girl;

        [SerializeField]
        public GameObject GoalBackground;

        void Start()
        {
            float width = Screen.width;
            float height = Screen.height;

            if (height / width > rate)
            {
                float differenceY = height - width * rate;
                float centerY = differenceY / 2.0f;

                Vector2 BackOriginalSize = Background.GetComponent<RectTransform>().sizeDelta;
                // Only the height grows; the width keeps its authored size.
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(BackOriginalSize.x, BackOriginalSize.y + centerY);
                Background.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);


                var GirllocalPosition = Girl.GetComponent<RectTransform>().localPosition;
                GirllocalPosition.y -= centerY / 3.0f + 15.0f;
                Girl.GetComponent<RectTransform>().localPosition = GirllocalPosition;

                var GoalBackgroundlocalPosition = GoalBackground.GetComponent<RectTransform>().localPosition;
                // A fixed shift of 40 units that does not depend on screen size.
                GoalBackgroundlocalPosition.y -= 40.0f;
                GoalBackground.GetComponent<RectTransform>().localPosition = GoalBackgroundlocalPosition;
            }
            else { Background.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1); }
        }
    }
}
