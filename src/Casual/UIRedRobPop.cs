/*
 * Runs the rob popup. OnInit stores the outcome and labels both players. The stop click records
 * the outcome in RobData and slides the arrow image to one of two positions, then a coroutine
 * closes the popup and opens the result popup. The outcome is fixed before the popup opens, and
 * the click only reveals it.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRedRobPop : MonoBehaviour
    {
        #region Inspector字段

        [SerializeField] public Image arrImg;
        [SerializeField] public Text name1;
        [SerializeField] public Text name2;

        #endregion

        #region 字段

        private Animation anim;
        public bool isSuccess;
        public int amount;
        public int sufferer;

        public Vector3 posFail;
        public Vector3 posSuccess;

        public RobData rob;

        #endregion

        #region Unity回调方法

        void Start()
        {
            rob = RobData.GetInstance();
            anim = arrImg.GetComponent<Animation>();
            posFail = arrImg.transform.position;
            posSuccess = arrImg.transform.position;
            // The success position mirrors the arrow's starting world x around 0: an arrow
            // starting at x 3 moves to x -3 on success and stays at x 3 on failure.
            posSuccess.x = -posFail.x;
        }

        #endregion

        public void OnInit(int suffererId, bool Success, int num)
        {
            isSuccess = Success;
            amount = num;
            sufferer = suffererId;

            string meId = LoginDataManager.GetInstance().getUserId();
            name2.text = "用户" + meId;
            name1.text = "用户" + sufferer.ToString();
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        public void Close()
        {
            Destroy(gameObject);
        }

        public void OnClickStop()
        {
            // Stored for the setStatus handlers of UIRobInfo and UIRobedRecordInfo, which read
            // robStatus from RobData.
            rob.robStatus = isSuccess;

            // Needs Start to have run first; disabling the Animation stops it from moving the
            // image while the tween runs.
            anim.enabled = false;
            if (isSuccess)
            {
                arrImg.transform.DOMove(posSuccess, 0.5f);
            }
            else
            {
                arrImg.transform.DOMove(posFail, 0.5f);
            }

            StartCoroutine(DestroyPopup());
        }

        IEnumerator DestroyPopup()
        {
            yield return new WaitForSeconds(1f);

            // Destroy takes effect at the end of the frame, so OpenRobResult on the next line
            // still runs.
            Close();
            CasualOpenPop.OpenRobResult(isSuccess, amount);
        }
    }
}
