/*
 * Adjusts the bottom bar once in Start on screens taller than about 16:9. It grows the
 * background's height and lifts the power-up widget and the red coin display; on other screens it
 * only resets the background's scale to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    internal class BottomBarCanvas : MonoBehaviour
    {
        const int desWidth = 720;
        const int desHeight = 1280;
        const float rate = 1.78f;

        [SerializeField]
        public GameObject Background;

        [SerializeField]
        public GameObject BuyPowerupsWidget;

        [SerializeField]
        public GameObject UIRedCoin;

        void Start()
        {
            float width = Screen.width;
            float height = Screen.height;

            // Only screens whose height/width is above 1.78 are adjusted. For example, 1080x2400
            // gives 2.22, so differenceY = 2400 - 1922.4 = 477.6 and centerY = 238.8.
            if (height / width > rate)
            {
                float differenceY = height - width * rate;
                float centerY = differenceY / 2.0f;
                Vector2 BackOriginalSize = Background.GetComponent<RectTransform>().sizeDelta;
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(BackOriginalSize.x, BackOriginalSize.y + centerY);
                Background.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

                var BuyPowerupsPos = BuyPowerupsWidget.GetComponent<RectTransform>().localPosition;
                // Raised by a third of centerY plus 15, the same offset the other canvases
                // subtract; a centerY of 238.8 gives 94.6.
                BuyPowerupsPos.y += centerY / 3.0f + 15.0f;
                BuyPowerupsWidget.GetComponent<RectTransform>().localPosition = BuyPowerupsPos;


                var UIRedCoinPos = UIRedCoin.GetComponent<RectTransform>().localPosition;
                UIRedCoinPos.y += centerY / 3.0f + 15.0f;
                UIRedCoin.GetComponent<RectTransform>().localPosition = UIRedCoinPos;


            }
            else {  Background.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);   }

        }
      
    }
}
