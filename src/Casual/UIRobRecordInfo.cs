/*
 * Sets the name, time and amount texts of one rob-record row; the amount is printed as given with
 * a + prefix and 元, so callers pass it already divided by 100.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRobRecordInfo : MonoBehaviour
    {
        #region Inspector字段

        [SerializeField] private Text name;
        [SerializeField] private Text time;
        [SerializeField] private Text redNum;

        #endregion

        public void setName(string strName)
        {
            name.text = strName;
        }

        public void setTime(string strTime)
        {
            time.text = strTime;
        }

        public void setRedNum(float num)
        {
            redNum.text = "+" + num.ToString() + "元";
        }
    }
}
