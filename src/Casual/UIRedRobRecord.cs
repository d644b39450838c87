/*
 * Builds the rob-record panel from RobData when it starts: one UIRobRecordInfo row per stored
 * record up to 50, a header with the total number of successful robs, and a no-records tip when
 * the list is empty. It only reads robRecord and successTimes, so these must be filled before the
 * panel is created, as RobRequest.ReqRobRecord does.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRedRobRecord : MonoBehaviour
    {
        #region Inspector字段

        [SerializeField] private Text robTimes;
        [SerializeField] private GameObject NoRecordTips;

        [SerializeField] private UIRobRecordInfo cellInfo;
        [SerializeField] private GameObject content;

        #endregion

        #region 字段

        public RobData rob;

        #endregion

        #region Unity回调方法

        void Start()
        {
            rob = RobData.GetInstance();

            int num = rob.robRecord.Count;

            CreateScrollList(num);

            setRobTimes();
            NoRecordTips.SetActive(num <= 0);


            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        #endregion

        private void CreateScrollList(int num)
        {
            CreateScrollItem(num);
        }

        private void CreateScrollItem(int num)
        {
            // At most 50 rows are created, and the content height covers them at 160 per row.
            if (num > 50)
            {
                num = 50;
            }
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(993, 160 * num);
            for (int i = 0; i < num; i++)
            {
                UIRobRecordInfo item = Instantiate(cellInfo, content.transform);
                item.name = "RobRecordInfo" + i.ToString();
                // Rows are stacked downward 160 apart, starting at -80; row 2 sits at y -400.
                item.transform.localPosition = new Vector3(0, -80 - i * 160, 0);
                item.transform.localScale = new Vector3(1, 1, 1);
                item.setName(rob.robRecord[i].name);

                // The numeric time is converted by Utils.ConverIntDataTime, then formatted as
                // year-month-day and 24-hour time.
                string time = Utils.ConverIntDataTime((UInt32)rob.robRecord[i].time).ToString("yyyy-MM-dd HH:mm:ss");
                item.setTime(time);
                // Divided by 100 here because UIRobRecordInfo.setRedNum prints its value
                // unchanged; 250 shows as +2.5元.
                item.setRedNum((float)rob.robRecord[i].amount / 100);
            }
        }

        private void setRobTimes()
        {
            robTimes.text = "抢夺成功总次数：" + rob.successTimes;
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
