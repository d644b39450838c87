/*
 * Shows the result popup's amount and closes the popup on request.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRobResult : MonoBehaviour
    {
        #region Inspector字段

        [SerializeField] public Text redNumTxt;

        #endregion

        #region Unity回调方法

        void Start()
        {
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        public void Close()
        {
            Destroy(gameObject);
        }

        public void SetText(int num)
        {
            // The int is divided by 100 as a float; 250 shows as +2.5元.
            redNumTxt.text = "+" + (float)num / 100 + "元";
        }
        #endregion
    }
}
