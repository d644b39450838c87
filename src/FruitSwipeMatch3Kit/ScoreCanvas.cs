/*
 * On screens above a 1.78 height-to-width ratio, lowers every direct child of this object once at
 * start by the same offset the other canvases use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class ScoreCanvas : MonoBehaviour
    {
        const int desWidth = 720;
        const int desHeight = 1280;
        const float rate = 1.78f;                
        
        void Start()
        {
            float width = Screen.width;
            float height = Screen.height;

            if (height / width > rate)
            {
                float differenceY = height - width * rate;
                float centerY = differenceY / 2.0f;

                // Only direct children are shifted, and grandchildren move with them. Each child
                // needs a RectTransform, or the access to localPosition fails.
                for (var i = 0; i < gameObject.transform.childCount; i++)
                {
                    var child = gameObject.transform.GetChild(i);
                    var childPos = child.GetComponent<RectTransform>().localPosition;
                    childPos.y -= centerY / 3.0f + 15.0f;
                    child.GetComponent<RectTransform>().localPosition = childPos;
                }            
            }
        }
    }
}
