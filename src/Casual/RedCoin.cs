/*
 * Drives the red-packet coin on the main screen: it hides itself when NativeDataManager's mode
 * flag is set, and otherwise listens for RedData balance changes and for RedSurprise closing.
 * While RedData reports a pending red packet, the icon wobbles in a looping DOTween sequence and a
 * 'get now' badge shows; otherwise the icon sits still and shows the balance. Clicking opens the
 * big surprise popup when a packet is pending, and the balance popup otherwise.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
    public class RedCoin : MonoBehaviour
    {
        [SerializeField] private GameObject redCoinIcon;
        [SerializeField] private GameObject redCoinNum;
        [SerializeField] private GameObject redGetNow;

        /// <summary>
        /// Wobble sequence; it is non-null while the wobble runs, and SetCoinInfo uses that to
        /// avoid building a second one.
        /// </summary>
        Sequence mySequence;
        void Awake()
        {
            
        }

        // Start is called before the first frame update
        void Start()
        {
            if (NativeDataManager.GetInstance().getIsInReview())
            {
                gameObject.SetActive(false);
                return;
            }
            RedData.Subscribe(SetRedCoinNum);
            RedSurprise.Subscribe(OnRedSurpriseClose);
            SetCoinInfo();
        }

        private void OnDestroy()
        {
            RedSurprise.Unsubscribe(OnRedSurpriseClose);
            RedData.Unsubscribe(SetRedCoinNum);
            if (null != mySequence)
            {
                mySequence.Kill();
            }
        }

        public void OnClickRedCoin()
        {
            if (IsHaveRedSurprise())
            {
                PopBridge.OpenRedPop(true);
                // Passing true forces the still branch, which stops the wobble while the popup is
                // open; OnRedSurpriseClose re-evaluates the state when the popup closes.
                SetCoinInfo(true);
                return;
            }

            PopBridge.OpenRedAmount();
            
        }

        public void SetCoinInfo(bool isShowTxt = false)
        {
            RectTransform redIconTrans = redCoinIcon.GetComponent<RectTransform>();
            if (IsHaveRedSurprise() && !isShowTxt)
            {
                if (null == mySequence)
                {
                    redGetNow.SetActive(true);
                    mySequence = DG.Tweening.DOTween.Sequence();
                    // One cycle turns to -15° in 0.15 s, swings to +15°, -15° and +15° at 0.3 s
                    // each, returns to 0° in 0.15 s, then holds for 1 s, 2.2 s in all;
                    // SetLoops(-1) repeats it indefinitely.
                    mySequence.Append(redIconTrans.DOLocalRotate(new Vector3(0f, 0f, -15f), 0.15f))
                        .Append(redIconTrans.DOLocalRotate(new Vector3(0f, 0f, 15f), 0.3f))
                        .Append(redIconTrans.DOLocalRotate(new Vector3(0f, 0f, -15f), 0.3f))
                        .Append(redIconTrans.DOLocalRotate(new Vector3(0f, 0f, 15f), 0.3f))
                        .Append(redIconTrans.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.15f))
                        .Append(redIconTrans.DOLocalRotate(new Vector3(0f, 0f, 0f), 1f))
                        .SetLoops(-1);
                }
            }
            else
            {
                redGetNow.SetActive(false);
                if (null != mySequence)
                {
                    // Kill(true) completes the tween before killing it, and the rotation is then
                    // reset explicitly as well.
                    mySequence.Kill(true);
                    mySequence = null;
                }
                redIconTrans.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                SetRedCoinNum();
            }
        }

        private void SetRedCoinNum()
        {
            float curNum = RedData.GetInstance().GetRedNum();
            // The display is capped, so a balance of 1234.5 shows as 999.99 with the suffix.
            if(curNum > 999.99f)
            {
                curNum = 999.99f;
            }
            redCoinNum.GetComponent<Text>().text = curNum + "元";
        }

        private void OnRedSurpriseClose()
        {
            SetCoinInfo();
        }

        private bool IsHaveRedSurprise()
        {
            return RedData.GetInstance().GetIsHaveRed();
        }
    }
}
