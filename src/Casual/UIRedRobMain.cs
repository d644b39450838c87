/*
 * Main rob screen with two tabs: a rob list built from RobData.sufferersArray and a robbed-record
 * list built from RobData.robedRecord. Start opens the rob tab, asks RobRequest to check status,
 * and on tall screens asks the native bridge for a banner ad, which OnDestroy closes. Update
 * refreshes the remaining-rob text and the add-times countdown once a second. The change,
 * add-times and record buttons each hand off to RobRequest.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class UIRedRobMain : MonoBehaviour
    {
        [SerializeField] public Button startButton;
        [SerializeField] public Button recordButton;
        [SerializeField] public GameObject changeButton;
        [SerializeField] public GameObject robRecordButton;

        [SerializeField] public Text robTimes;
        [SerializeField] public GameObject robView;
        [SerializeField] public UIRobInfo robInfo;

        [SerializeField] public GameObject recordView;
        [SerializeField] public UIRobedRecordInfo robedInfo;

        [SerializeField] public GameObject recordScrollView;
        [SerializeField] public GameObject robScrollView;

        [SerializeField] public GameObject imgTime;
        [SerializeField] public Text adTime;
        [SerializeField] public GameObject addButton;

        [SerializeField] public GameObject adBanner;

        /// <summary>
        /// isStart and isRecord mark whether each tab's content is current. Opening one tab clears
        /// the other's mark, so going back to it rebuilds the rob list from RobData or re-requests
        /// the records.
        /// </summary>
        public bool isStart = false;
        public bool isRecord = false;
        public RobData rob = RobData.GetInstance();

        private void Start()
        {
            rob = RobData.GetInstance();
            UpdateRobTimes();
            lastTime = Time.time;
            startButton.Select();
            OnClickStart();
            RobRequest.ReqCheck();

            showBanner();

            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        private void showBanner()
        {
            float width = Screen.width;
            float height = Screen.height;

            string tid = "0";
            // The banner is requested only on screens taller than 16:9 (height over width above
            // 1.78); for example, 1080×2340 gives 2.17.
            if (height / width > 1.78)
            {

                RectTransform rect = adBanner.GetComponent<RectTransform>();
                string xpos = ((Camera.main.WorldToScreenPoint(rect.position).x) / width).ToString();

                // Scales the 720×1280 reference layout by the smaller axis ratio; on 1080×2340
                // that is min(1.5, 1.83) = 1.5.
                float resizeFactor_scaler_i = width / 720;
                float resizeFactor_scaler_j = height / 1280;
                float resizeFactor_scaler = (resizeFactor_scaler_i < resizeFactor_scaler_j ? resizeFactor_scaler_i : resizeFactor_scaler_j);

                float ax = rect.sizeDelta.x * resizeFactor_scaler;
                float ay = rect.sizeDelta.y * resizeFactor_scaler;

                // Position and size are sent as fractions of the screen: owi and ohi are the
                // banner's scaled width and height shares, xpos is the screen-x share of the
                // rect's position, and y is half the banner height plus a margin of 22.5 reference
                // units, as a share of screen height.
                float owi = ax / width;
                float ohi = ay / height;

                double offset = 22.5;
                double y = ((ohi / 2) * height + offset * resizeFactor_scaler) / height;
                NativeBridge.GetObj().Interact.LoadBannerAd(tid, xpos, y.ToString(), owi.ToString(), ohi.ToString());
            }
        }

        private void OnDestroy()
        {
            // NativeBridge.GetObj() is tested as a Unity object, so the banner is closed only
            // while the bridge still exists.
            if (NativeBridge.GetObj())
            {
                NativeBridge.GetObj().Interact.CloseBannerAd();
            }
        }

        private void UpdateRobTimes()
        {
            if (robTimes != null)
            {
                robTimes.text = "今日剩余抢夺次数：" + rob.robTimes;
            }

            long curTimestamp = Utils.GetTimeStamp(true);

            // Until refreshTime has passed, the countdown image replaces the add-times button.
            if (curTimestamp <= rob.refreshTime)
            {
                addButton.SetActive(false);
                imgTime.SetActive(true);
            }
            else
            {
                addButton.SetActive(true);
                imgTime.SetActive(false);
            }
        }

        float lastTime;
        float curTime;
        void Update()
        {
            curTime = Time.time;
            // Time.time throttles this block to about once per second, measured from the lastTime
            // set in Start.
            if (curTime - lastTime >= 1)
            {
                UpdateRobTimes();
                long curTimestamp = Utils.GetTimeStamp(true);

                if (rob.refreshTime > curTimestamp)
                {
                    // The remaining seconds are refreshTime minus now, formatted by
                    // Utils.sec_to_hms; once refreshTime has passed, the text is left unchanged.
                    adTime.text = Utils.sec_to_hms(rob.refreshTime - (int)curTimestamp);
                    addButton.SetActive(false);
                    imgTime.SetActive(true);
                }

                lastTime = curTime;
            }
        }

        public void Close()
        {
            Destroy(gameObject);
        }

        public void OnClickRobRecord()
        {
            RobRequest.ReqRobRecord();
        }

        public void OnClickStart()
        {
            Debug.Log("OnClickStart");
            changeButton.SetActive(true);
            robScrollView.SetActive(true);
            recordScrollView.SetActive(false);

            isRecord = false;

            startButton.interactable = false;
            recordButton.interactable = true;
            if (!isStart)
            {
                int num = rob.sufferersArray.Count;
                UpdateRobScrollView(num);
                isStart = true;
            }
        }

        public void UpdateRobScrollView(int num)
        {
            // At most five entries are shown, and the caller must not pass more than
            // sufferersArray holds.
            if (num > 5)
            {
                num = 5;
            }
            //删除机器人
            for (int i = 0; i < robView.transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so the child count stays stable
                // during this loop, and the old entries vanish after the new ones are added.
                Destroy(robView.transform.GetChild(i).gameObject);
            }

            //更改视图大小
            robView.GetComponent<RectTransform>().sizeDelta = new Vector2(993, 185 * num);
            //实例化机器人
            for (int i = 0; i < num; ++i)
            {
                // Entries are 185 units apart: entry i sits at y = -100 - 185i, so the third (i =
                // 2) is at -470, matching a content height of 185 × num.
                UIRobInfo robUI = Instantiate(robInfo, robView.transform, false);
                robUI.name = "robInfo" + i.ToString();
                robUI.transform.localPosition = new Vector3(495, -100 - (i * 185), 0);
                robUI.transform.localScale = new Vector3(1, 1, 1);
                robUI.setName(rob.sufferersArray[i].name);
                robUI.setRedNum(rob.sufferersArray[i].balance);
                robUI.setSuffererId(rob.sufferersArray[i].userId);
                robUI.initStatus(rob.sufferersArray[i].status);
            }
        }

        public void OnClickRecord()
        {
            Debug.Log("OnClickRecord");
            changeButton.SetActive(false);
            robScrollView.SetActive(false);
            recordScrollView.SetActive(true);

            isStart = false;

            startButton.interactable = true;
            recordButton.interactable = false;
            if (!isRecord)
            {
                // This only sends the request and does not build the list here, so isRecord marks
                // the request as sent rather than the list as shown.
                RobRequest.ReqRobedRecord();
                isRecord = true;
            }
        }

        /// <summary>
        /// Unlike the rob list, the count is not capped, so num must not exceed robedRecord's
        /// length.
        /// </summary>
        public void UpdateRecordScrollView(int num)
        {
            //删除机器人
            for (int i = 0; i < recordView.transform.childCount; i++)
            {
                Destroy(recordView.transform.GetChild(i).gameObject);
            }

            //更改视图大小
            recordView.GetComponent<RectTransform>().sizeDelta = new Vector2(993, 185 * num);
            //实例化机器人
            for (int i = 0; i < num; ++i)
            {
                UIRobedRecordInfo robUI = Instantiate(robedInfo, recordView.transform, false);
                robUI.name = "robedInfo" + i.ToString();
                // Record entries are spaced 180 units apart, starting at y = -90; for example, i =
                // 2 sits at -450.
                robUI.transform.localPosition = new Vector3(495, -90 - (i * 180), 0);
                robUI.transform.localScale = new Vector3(1, 1, 1);
                robUI.setName(rob.robedRecord[i].name);

                // The record time is a numeric timestamp cast to uint and converted by
                // Utils.ConverIntDataTime, then shown as year-month-day hours:minutes:seconds.
                string time = Utils.ConverIntDataTime((uint)rob.robedRecord[i].time).ToString("yyyy-MM-dd HH:mm:ss");
                robUI.setTime(time);

                robUI.setRedNum(rob.robedRecord[i].amount);
                robUI.setSuffererId(rob.robedRecord[i].userId);
                robUI.initStatus(rob.robedRecord[i].revengeStatus);
            }
        }

        public void OnClickChange()
        {
            RobRequest.ReqRobList(false, true);
        }

        public void OnClickAddTimes()
        {
            RobRequest.ReqAddTimes();
        }
    }
}
