/*
 * Balance popup: on Start it shows RedData's current balance with the currency suffix, the
 * withdraw button only shows a fixed notice, and closing shrinks the background to zero over 0.3 s
 * before destroying the popup.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Casual
{
    public class RedAmount : MonoBehaviour
    {
        [SerializeField] private GameObject redNum;
        [SerializeField] private GameObject bg;

        public static float curGetNum;

        void Awake()
        {

        }
        // Start is called before the first frame update
        void Start()
        {
            SetCurNum();
        }

        public void OnCloseBtn()
        {
            Close();
        }

        public void OnTiXianBtn()
        {
            CasualOpenPop.OpenCommonNotice("余额满100元可提现");
        }

        private void SetCurNum()
        {
            float curNum = RedData.GetInstance().GetRedNum();
            redNum.GetComponent<Text>().text = curNum + "元";
        }

        public void Close()
        {
            // Destroy runs in the tween's completion callback, so the object stays alive until the
            // shrink finishes.
            bg.GetComponent<RectTransform>().DOScale(new Vector3(0f, 0f, 1f), 0.3f)
                .OnComplete(() =>
                {
                    Destroy(gameObject);
                });
        }
    }
}
