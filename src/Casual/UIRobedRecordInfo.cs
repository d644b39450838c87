/*
 * Drives one row of the robbed record. It shows who robbed the player, when and how much, and
 * offers a revenge rob. The revenge status code chooses which of the rob button, success text and
 * fail text is visible. A click goes through RobRequest.ReqRob with setStatus, which reads the
 * outcome from RobData.robStatus the same way the rob-list row does.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRobedRecordInfo : MonoBehaviour
    {
        #region Inspector字段

        [SerializeField] private Text name;
        [SerializeField] private Text time;
        [SerializeField] private Text redNum;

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

        public void setName(string strName)
        {
            name.text = strName;
        }
        public void setTime(string strTime)
        {
            time.text = strTime;
        }

        public void setSuffererId(int suffererId)
        {
            sufferer = suffererId;
        }

        public void setRedNum(float num)
        {
            // Unlike UIRobRecordInfo, this divides by 100 itself and adds a minus prefix; 250
            // shows as -2.5元.
            redNum.text = "-" + (num / 100).ToString() + "元";
        }

        public void OnClickRob()
        {
            // Robs whichever id was stored through setSuffererId.
            RobRequest.ReqRob(sufferer, setStatus);
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to the button, success text and fail text as in
        /// UIRobInfo.initStatus; other codes change nothing.
        /// </summary>
        public void initStatus(int revengeStatus)
        {
            if (revengeStatus == 0)
            {
                robButton.SetActive(true);
                failText.SetActive(false);
                successText.SetActive(false);
            }
            else if (revengeStatus == 1)
            {
                robButton.SetActive(false);
                failText.SetActive(false);
                successText.SetActive(true);
            }
            else if (revengeStatus == 2)
            {
                robButton.SetActive(false);
                successText.SetActive(false);
                failText.SetActive(true);
            }
        }

        public void setStatus()
        {
            // Removed from RobData before robStatus is read, pairing with the subscription ReqRob
            // made after the server accepted the rob.
            RobData.Unsubscribe(setStatus);
            bool robStatus = rob.robStatus;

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
