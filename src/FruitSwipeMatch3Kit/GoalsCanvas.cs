/*
 * On screens above a 1.78 height-to-width ratio, moves the goals widget down once at start by a
 * third of half the extra height, plus 15.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class GoalsCanvas : MonoBehaviour
    {
        const int desWidth = 720;
        const int desHeight = 1280;
        const float rate = 1.78f;

        [SerializeField]
        public GameObject GoalsWidget;

        void Start()
        {
            float width = Screen.width;
            float height = Screen.height;

            if (height / width > rate)
            {
                float differenceY = height - width * rate;
                float centerY = differenceY / 2.0f;

                var GoalsWidgetPos = GoalsWidget.GetComponent<RectTransform>().localPosition;
                // Lowered by the same amount that the bottom bar is raised.
                GoalsWidgetPos.y -= centerY / 3.0f + 15.0f;
                GoalsWidget.GetComponent<RectTransform>().localPosition = GoalsWidgetPos;
            }
        }
    }
}
