/*
 * Opens the red-packet popups by writing the values each popup reads in its Start into that
 * popup's static fields, then having CasualOpenPop open the prefab at the given path; it can also
 * randomly flag an ad button to skip to its reward.
 */
using UnityEngine;
using DG.Tweening;

namespace Casual
{
    public class PopBridge
    {
        public static void OpenRedPop(bool isShowBig = false)
        {
            RedSurprise.isShowBigRed = isShowBig;
            CasualOpenPop.OpenPop("RedSurprise/UIRedSurprise", true);
        }

        public static void OpenRedGetReward(float curGetNum = 0, bool isCanAgain = false)
        {
            RedGetReward.curGetNum = curGetNum;
            RedGetReward.isAgain = isCanAgain;
            CasualOpenPop.OpenPop("RedGetReward/UIRedGetReward", true);
        }

        public static void OpenRedAmount(float curGetNum = 0)
        {
            RedAmount.curGetNum = curGetNum;
            CasualOpenPop.OpenPop("RedAmount/UIRedAmount", true);
        }

        public static void RandomSkipPlaque(GameObject obj)
        {
            AdVideoButton adButton = obj.GetComponent<AdVideoButton>();
            if (adButton)
            {
                // Next(1, 1000) yields 1 to 999, so 500 of the 999 outcomes set the flag, a chance
                // just over one half.
                int randomNum = new System.Random().Next(1, 1000);
                if (randomNum <= 500)
                {
                    adButton.isSkipAdToReward = true;
                }
            }
        }
    }
}
