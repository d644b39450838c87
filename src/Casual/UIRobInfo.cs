/*
 * Drives one row of the rob list. It shows a player's name and amount, uses a status code to
 * choose which of the rob button, success text and fail text is visible, and on click starts a rob
 * through RobRequest.ReqRob with setStatus as the callback. setStatus reads the outcome that the
 * rob popup left in RobData.robStatus.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRobInfo : MonoBehaviour
    {
        #region Inspector字段

        [SerializeField] public Text nameTxt;
        [SerializeField] public Text redNum;

        // 状态UI
        [SerializeField] public GameObject successText;
        [SerializeField] public GameObject failText;
        [SerializeField] public GameObject robButton;

        #endregion

        #region 字段

        public int sufferer;

        public RobData rob;

        #endregion

        #region Unity回调方法

        void Start()
        {
            rob = RobData.GetInstance();
        }

        #endregion

        public void OnClickRob()
        {
            // Subscribes once the server accepts the rob, so the callback is in place when the
            // result arrives; setStatus unsubscribes itself, so each click registers it once.
            RobRequest.ReqRob(sufferer, setStatus);
        }
        public void setName(string name)
        {
            nameTxt.text = name;
        }

        public void setSuffererId(int suffererId)
        {
            sufferer = suffererId;
        }

        public void setRedNum(float num)
        {
            // The value is divided by 100 before display; 250 shows as +2.5元.
            float realNum = num / 100;
            redNum.text = "+" + realNum.ToString() + "元";
        }

        /// <summary>
        /// Status 0 shows the rob button, 1 the success text and 2 the fail text; any other value
        /// leaves the three objects as they were.
        /// </summary>
        public void initStatus(int status)
        {
            Debug.Log(status);
            if (status == 0)
            {
                robButton.SetActive(true);
                failText.SetActive(false);
                successText.SetActive(false);
            }
            else if (status == 1)
            {
                robButton.SetActive(false);
                failText.SetActive(false);
                successText.SetActive(true);
            }
            else if (status == 2)
            {
                robButton.SetActive(false);
                successText.SetActive(false);
                failText.SetActive(true);
            }
        }

        /// <summary>
        /// Removes itself from RobData first, matching the subscription made in ReqRob, then hides
        /// the rob button and shows success or failure.
        /// </summary>
        public void setStatus()
        {
            RobData.Unsubscribe(setStatus);
            bool robStatus = rob.robStatus;

            // Unity's object checks are false for destroyed objects, so parts of a row removed
            // before the result arrives are skipped rather than touched.
            if (robButton)
            {
                robButton.SetActive(false);
            }

            if (failText && successText)
            {
                if (robStatus)
                {
                    failText.SetActive(false);
                    successText.SetActive(true);
                }
                else
                {
                    successText.SetActive(false);
                    failText.SetActive(true);
                }
            }
        }
    }
}
