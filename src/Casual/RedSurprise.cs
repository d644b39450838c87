/*
 * Red-envelope popup that shows either a small envelope or a large one, chosen from shared RedData
 * state and the static isShowBigRed flag. The small envelope pops in and wobbles, and unless it is
 * tapped it flies toward the Canvas/UIRedCoin element and destroys itself. Tapping it swaps in the
 * large envelope with a countdown bar. The large envelope scales in and then pulses its open
 * button in a loop; if the countdown empties before the player presses open or close, the open
 * button's AdVideoButton is pressed automatically. Closing requests the reward with true after the
 * fly-out, and each destroy invokes the static subscribers.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Casual
{
    public class RedSurprise : MonoBehaviour
    {
        [SerializeField] private GameObject openBtn;
        [SerializeField] private GameObject midRed;
        [SerializeField] private GameObject bigRed;
        [SerializeField] private GameObject gameObj;
        [SerializeField] private GameObject closeBtn;
        [SerializeField] private GameObject progressBg;
        [SerializeField] private GameObject progress;
        private GameObject panelMask;

        /// <summary>
        /// Static, so subscribers are shared by all instances and stay registered after an instance
        /// is destroyed until they are removed.
        /// </summary>
        private static Action onRedClose;

        /// <summary>
        /// When true, IsShowMidRed returns false whatever RedData says, which forces the large
        /// envelope.
        /// </summary>
        public static bool isShowBigRed = false;
        private bool isPlayCloseAni = false;
        private bool isShowProgress = false;
        private bool isClickOpen = false;

        void Awake()
        {

        }

        void Start()
        {
            // IsShowMidRed is read here, before SetIsHaveRed(true) runs below, so this popup's
            // choice depends on state set before it opened.
            bigRed.SetActive(!IsShowMidRed());
            midRed.SetActive(IsShowMidRed());

            if (IsShowMidRed())
            {
                // The object named Panel is hidden while the small envelope shows and restored in
                // OnClickMidRed; GameObject.Find only returns active objects, so Panel must be
                // active when this runs.
                panelMask = GameObject.Find("Panel");
                panelMask.SetActive(false);
                PlayMidRedEffect();
            }
            else
            {
                PlayEntryEffect();
            }
            SetCloseBtnStatus();

            RedData.GetInstance().SetIsHaveRed(true);

            // For a new reward the close button is hidden by SetCloseBtnStatus, and the open
            // button's isSkipAdToReward flag is set.
            if (RedData.GetInstance().GetIsNewReward())
            {
                GameObject.Find("content/bg/openBtn").GetComponent<AdVideoButton>().isSkipAdToReward = true;
            }
        }

        private void SetCloseBtnStatus()
        {
            closeBtn.SetActive(!RedData.GetInstance().GetIsNewReward());
        }

        void OnDestroy()
        {
            // Fires on every destroy, including those caused by the fly-out paths.
            onRedClose?.Invoke();
        }

        public void OnOpenRed()
        {
            // The open path passes false, while the close path passes true.
            RedRequest.ReqGetRedReward(false);
        }

        public void OnClickOpenBtn()
        {
            // Recorded so that the countdown finishing in PlayProgressAni does not press the open
            // button again.
            isClickOpen = true;
        }

        public void OnClickMidRed()
        {
            if (panelMask != null)
            {
                panelMask.SetActive(true);
            }
            // Setting this field cancels the pending fly-out in PlayMidRedEffect, and passing true
            // below starts the countdown after the entry tween.
            isShowProgress = true;
            bigRed.SetActive(true);
            midRed.SetActive(false);
            PlayEntryEffect(true);
        }

        public void OnCloseButtonPressed()
        {
            // Marks the popup as closing so that a countdown ending during the 0.5 s move does not
            // auto-press open; the reward request and destroy wait until the move completes.
            isPlayCloseAni = true;
            bigRed.GetComponent<RectTransform>().DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f);
            Vector3 endPos = GetEndPos();
            gameObj.GetComponent<RectTransform>().DOLocalMove(endPos, 0.5f).OnComplete(() =>
            {
                RedRequest.ReqGetRedReward(true);
                Close();
            });

        }

        /// <summary>
        /// The parameter hides the field of the same name, so only the argument decides whether the
        /// countdown runs. The scale goes from 0 to 1.2 over 0.3 s and back to 1 over 0.1 s, so the
        /// callback fires at about 0.4 s.
        /// </summary>
        private void PlayEntryEffect(bool isShowProgress = false)
        {
            RectTransform transform = bigRed.GetComponent<RectTransform>();
            transform.localScale = new Vector3(0, 0, 1);
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.3f));
            Tweener tweener = transform.DOScale(new Vector3(1f, 1f, 1), 0.1f);
            seq.Append(tweener);
            tweener.OnComplete(() =>
            {
                PlayOpenBtnEffect();
                if (isShowProgress)
                {
                    PlayProgressAni();
                }
            });
        }

        private void PlayProgressAni()
        {
            progressBg.SetActive(true);

            progress.transform.localScale = new Vector3(1, 1, 1);
            // The bar shrinks horizontally from full to zero over 2.5 s; with the 0.4 s entry, the
            // auto-press comes about 2.9 s after the small envelope is tapped.
            progress.transform.DOScale(new Vector3(0, 1, 1), 2.5f).OnComplete(() =>
            {
                if (!isPlayCloseAni && !isClickOpen)
                {
                    openBtn.GetComponent<AdVideoButton>().Press();
                }
            });
        }

        private void PlayOpenBtnEffect()
        {
            RectTransform transform = openBtn.GetComponent<RectTransform>();
            Sequence seq = DOTween.Sequence();
            Tweener tweener1 = transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.5f);
            Tweener tweener2 = transform.DOScale(new Vector3(1, 1, 1), 0.5f);
            Tweener tweener3 = transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.5f);
            Tweener tweener4 = transform.DOScale(new Vector3(1, 1, 1), 0.5f);
            Tweener tweener5 = transform.DOScale(new Vector3(1, 1, 1), 2f);
            seq.Append(tweener1);
            seq.Append(tweener2);
            seq.Append(tweener3);
            seq.Append(tweener4);
            seq.Append(tweener5);
            // One cycle is two 0.5 s pulses to 1.2 and back, then a 2 s hold at scale 1, for 4 s
            // in all; -1 repeats the cycle without end.
            seq.SetLoops(-1);
        }

        private void PlayMidRedEffect()
        {
            RectTransform transform = midRed.GetComponent<RectTransform>();
            transform.localScale = new Vector3(0, 0, 1);

            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.4f));
            seq.Append(transform.DOLocalRotate(new Vector3(0, 0, -5), 0.15f));
            seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 5), 0.3f));
            seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f));
            // The timeline is a 0.4 s scale-in, a wobble to -5, +5 and 0 degrees over 0.6 s, then
            // a 0.6 s idle rotation, so the callback fires about 1.6 s in.
            Tweener tweener = transform.DOLocalRotate(new Vector3(0, 0, 0), 0.6f);
            tweener.OnComplete(() =>
            {
                // If the player has not tapped by then, the image stops taking raycasts so a late
                // tap is ignored, and the envelope shrinks and flies to the coin element before
                // closing.
                if (!isShowProgress)
                {
                    midRed.GetComponent<Image>().raycastTarget = false;
                    Vector3 endPos = GetEndPos();
                    gameObj.GetComponent<RectTransform>().DOLocalMove(endPos, 0.5f);
                    transform.DOScale(new Vector3(0, 0, 0), 0.5f).OnComplete(() =>
                    {
                        Close();
                    });
                }
            });
            seq.Append(tweener);
            seq.SetAutoKill(true);
        }

        private Vector3 GetEndPos()
        {
            // Looks up Canvas/UIRedCoin on every call and returns its localPosition as the fly-out
            // target.
            RectTransform pos = GameObject.Find("Canvas/UIRedCoin").GetComponent<RectTransform>();
            Vector3 endPos = pos.localPosition;

            return endPos;
        }

        /// <summary>
        /// Shows the small envelope when RedData reports an existing red, unless isShowBigRed
        /// overrides it.
        /// </summary>
        private bool IsShowMidRed()
        {
            bool isShow = false;

            if (RedData.GetInstance().GetIsHaveRed())
            {
                isShow = true;
            }

            if (isShowBigRed)
            {
                isShow = false;
            }

            return isShow;
        }

        /// <summary>
        /// Adding the same callback twice makes it run twice on each destroy; each Unsubscribe call
        /// removes one copy.
        /// </summary>
        public static void Subscribe(Action callback)
        {
            onRedClose += callback;
        }

        public static void Unsubscribe(Action callback)
        {
            if (onRedClose != null)
            {
                onRedClose -= callback;
            }
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
