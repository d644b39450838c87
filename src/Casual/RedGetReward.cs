/*
 * Reward popup that shows the amount just received and the running balance, keeping the balance
 * live through a RedData subscription. PopBridge sets the static fields before the prefab opens,
 * and isAgain picks which buttons appear; the again button sends another draw request.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Casual
{
    public class RedGetReward : MonoBehaviour
    {
        [SerializeField] private GameObject redNum;
        [SerializeField] private GameObject myTotalRedNum;
        [SerializeField] private GameObject closeBtn;
        [SerializeField] private GameObject goOnBtn;
        [SerializeField] private GameObject againBtn;

        /// <summary>
        /// These are static so they can be filled before the popup instance exists; Start reads
        /// them once.
        /// </summary>
        public static float curGetNum;
        public static bool isAgain;

        void Awake()
        {

        }

        // Start is called before the first frame update
        void Start()
        {
            // Subscribes so the total updates when the balance changes while the popup is open.
            // OnDestroy unsubscribes, however the popup goes.
            RedData.Subscribe(SetTotalNum);
            SetCurNum();
            SetTotalNum();
            SetBtnActive();
        }

        private void OnDestroy()
        {
            RedData.Unsubscribe(SetTotalNum);
        }

        public void OnCloseBtn()
        {
            Close();
        }

        public void OnClickGoOn()
        {
            Close();
        }

        public void OnClickAgain()
        {
            RedRequest.ReqGetRedReward(false);
        }

        private void SetCurNum()
        {
            redNum.GetComponent<Text>().text = curGetNum + "元";
        }

        
        public void SetTotalNum()
        {
            Text redAmount = myTotalRedNum.GetComponent<Text>();
            string myTotalMoney = "当前余额: " + RedData.GetInstance().GetRedNum().ToString() + "元";
            redAmount.text = myTotalMoney;
        }

        public void SetBtnActive()
        {
            // When isAgain is true, close and again show; when it is false, only go-on shows.
            closeBtn.SetActive(isAgain);
            goOnBtn.SetActive(!isAgain);
            againBtn.SetActive(isAgain);
        }

        public void Close()
        {
            RedData.Unsubscribe(SetTotalNum);
            // The flag is reset so a popup opened later without it gets the go-on layout;
            // RedRequest also clears it when a second draw succeeds while this popup is open.
            isAgain = false;
            Destroy(gameObject);
        }
    }
}
