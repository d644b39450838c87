/*
 * Keeps one shared red-packet state: a stored money amount plus three flags. Setting or adding the
 * amount first notifies static subscribers, then shows the "RedRobButton" child under the scene's
 * "Canvas" only when the stored amount is positive. GetRedNum reports the stored amount divided by
 * 100.
 */
using UnityEngine;

namespace Casual
{
    public class RedData
    {
        private static RedData _instance;

        /// <summary>
        /// Callbacks take no arguments, so listeners must read the new amount through GetRedNum.
        /// </summary>
        private static System.Action onRedChange;

        //私有变量存储红包金额
        private float myTotalMoney;

        //是否有红包
        private bool isHaveRed;

        //是否第一次登陆
        private bool isFirstLogin;

        //是否有新红包
        private bool isNewReward;

        //记得使用RedData.GetInstance()不要去New！！
        public static RedData GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RedData();
            }
            return _instance;
        }

        public static void Subscribe(System.Action callback)
        {
            // Subscribing the same callback twice makes it run twice per change.
            onRedChange += callback;
        }

        public static void Unsubscribe(System.Action callback)
        {
            if (onRedChange != null)
            {
                onRedChange -= callback;
            }
        }

        public void SetRedNum(float moneyNum)
        {
            myTotalMoney = moneyNum;
            OnAssetChange();
        }

        //加红包数量的方法
        public void AddRedNum(float moneyNum)
        {
            myTotalMoney += moneyNum;
            OnAssetChange();
        }

        private void OnAssetChange()
        {
            // Listeners run before the button update, even when no Canvas is found.
            onRedChange?.Invoke();
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas == null)
            {
                return;
            }
            // Transform.Find returns null when no child has that name, so this check comes before
            // reading its gameObject.
            if(canvas.transform.Find("RedRobButton"))
            {
                GameObject redRobButton = canvas.transform.Find("RedRobButton").gameObject;
                if(redRobButton)
                {
                    // A zero or negative amount hides the button.
                    redRobButton.SetActive(myTotalMoney > 0);
                }
            }
        }

        //获取当前红包总量的方法
        public float GetRedNum()
        {
            // Set and Add take the undivided amount, so a stored 250 is returned as 2.5.
            return myTotalMoney / 100;
        }

        //当前是否有红包
        public void SetIsHaveRed(bool isHave)
        {
            isHaveRed = isHave;
        }

        public bool GetIsHaveRed()
        {
            return isHaveRed;
        }

        public void ClearHaveRed()
        {
            // Same effect as SetIsHaveRed(false).
            isHaveRed = false;
        }

        //当前是否第一次登陆
        public void SetFirstLogin(bool isFirst)
        {
            isFirstLogin = isFirst;
        }

        public bool GetFirstLogin()
        {
            return isFirstLogin;
        }

        //是否有新红包
        public void SetIsNewReward(bool isNew)
        {
            isNewReward = isNew;
        }

        public bool GetIsNewReward()
        {
            return isNewReward;
        }
    }
}
