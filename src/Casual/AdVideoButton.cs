/*
 * Plays a rewarded video ad when the button is left-clicked. The ad's JSON results become the
 * onAdReward, onAdClose and onAdFail events set in the Inspector. A click passes through
 * OnPointerClick's half-second debounce into Press. Press either sends spotId and isPlaque as JSON
 * to NativeBridge or, when skipping is on or the app reports review mode, fakes a reward and a
 * close locally. Every result, native or faked, enters through OnVideoAdCallback and is acted on
 * by a coroutine 0.1 s later, so the button must stay active for results to be handled.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Casual
{
    public class AdVideoButton : UIBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Checked only in OnPointerClick; calling Press directly from code ignores this flag.
        /// </summary>
        [System.NonSerialized] public bool Interactable = true;

        [SerializeField] private string spotId = "0";
        [SerializeField] private bool isPlaque;

        [HideInInspector] public bool isSkipAdToReward = false;

        [Serializable]
        private class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent onAdReward = new ButtonClickedEvent();
        [SerializeField] private ButtonClickedEvent onAdClose = new ButtonClickedEvent();
        [SerializeField] private ButtonClickedEvent onAdFail = new ButtonClickedEvent();

        /// <summary>
        /// Set on an accepted click and cleared by BlockInputTemporarily or OnDisable; while it is
        /// set, further clicks are dropped.
        /// </summary>
        bool blockInput;

        protected override void Start()
        {
            base.Start();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!Interactable || eventData.button != PointerEventData.InputButton.Left)
                return;

            // Debounce: a second click within 0.5 s of the first is ignored, so one tap cannot
            // start two ads.
            if (!blockInput)
            {
                blockInput = true;

                Press();

                StartCoroutine(BlockInputTemporarily());
            }
        }

        public void Press()
        {
            // UIBehaviour.IsActive is false when the component or its GameObject is inactive, and
            // then nothing is played or faked.
            if (!IsActive())
                return;

            if (isSkipAdToReward || NativeDataManager.GetInstance().getIsInReview())
            {
                SkipAdToReward();
                return;
            }

            // Hands this instance to NativeBridge before the ad is requested; the payload is a
            // JSON object with spotId as a string and isPlaque as a bool.
            NativeBridge.GetObj().SetAndFreshVideoAdBtn(this);
            Hashtable table = new Hashtable();
            table["spotId"] = spotId;
            table["isPlaque"] = isPlaque;
            string jsonStr = JsonConvert.SerializeObject(table);
            NativeBridge.GetObj().Interact.PlayVideoAd(jsonStr);
        }

        private void SkipAdToReward()
        {
            Hashtable table = new Hashtable();
            table["errorCode"] = "0";
            table["data"] = "getReward";
            string video_succeeded = JsonConvert.SerializeObject(table);

            Hashtable table1 = new Hashtable();
            table1["errorCode"] = "0";
            table1["data"] = "videoClosed";
            string video_closed = JsonConvert.SerializeObject(table1);
            Debug.Log("AdVideoButton OnVideoAdCallback Editor");
       
            // Reward is dispatched before close. Both wait the same 0.1 s, so onAdReward runs
            // before onAdClose can hide this button and stop the reward.
            OnVideoAdCallback(video_succeeded);
            OnVideoAdCallback(video_closed);
        }

        IEnumerator InvokeOnClickAction(string returnJsonString)
        {
            yield return new WaitForSeconds(0.1f);

            JObject jsonObject = JObject.Parse(returnJsonString);
            // Only errorCode "0" is acted on; any other code, or a data value other than the three
            // below, is dropped without raising any event.
            if ((string)jsonObject["errorCode"] == "0")
            {
                if ((string)jsonObject["data"] == "playFail")
                {
                    Casual.CasualOpenPop.OpenToast("视频加载失败！");
                    onAdFail.Invoke();
                }
                else if ((string)jsonObject["data"] == "videoClosed")
                {
                    onAdClose.Invoke();
                }
                else if ((string)jsonObject["data"] == "getReward")
                {
                    onAdReward.Invoke();
                }
            }
        }

        IEnumerator BlockInputTemporarily()
        {
            yield return new WaitForSeconds(.5f);

            blockInput = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Deactivation stops BlockInputTemporarily, so the block is lifted here.
            blockInput = false;
        }

        public void OnVideoAdCallback(string returnJsonString)
        {
            Debug.Log("AdVideoButton OnVideoAdCallback:" + returnJsonString);
            StartCoroutine(InvokeOnClickAction(returnJsonString));
        }
    }
}
