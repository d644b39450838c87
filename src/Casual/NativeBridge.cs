/*
 * Receives calls from the native layer on a scene object that survives scene loads, and routes
 * them. Video-ad results go to the button registered through SetAndFreshVideoAdBtn, log payloads
 * are parsed into a Hashtable for ClientLog, and device JSON is stored in NativeDataManager.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Casual
{
    /// <summary>
    /// 原生端的接口，由原生端实现并交给 NativeBridge
    /// </summary>
    public interface Interact
    {
        void PlayVideoAd(string json);
        void LoadBannerAd(string tid, string xpos, string ypos, string width, string height);
        void CloseBannerAd();
    }

    /// <summary>
    /// 与原生端的桥：原生端通过 SendMessage 调用这里的方法。
    /// </summary>
    public class NativeBridge : MonoBehaviour
    {
        private static NativeBridge _instance;

        public Interact Interact;

        //正在播放视频广告的按钮
        private AdVideoButton videoAdBtn;

        public static NativeBridge GetObj()
        {
            return _instance;
        }

        /// <summary>
        /// Each Awake overwrites the static reference, so GetObj returns null until one has run.
        /// </summary>
        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        public void SetAndFreshVideoAdBtn(AdVideoButton btn)
        {
            videoAdBtn = btn;
        }

        //原生端视频广告回调
        public void OnVideoAdCallback(string returnJsonString)
        {
            // Unity's object truth test is false both for null and for a destroyed button, so a
            // result that arrives after the button is gone is dropped.
            if (videoAdBtn)
            {
                videoAdBtn.OnVideoAdCallback(returnJsonString);
            }
        }

        //原生端传来的打点数据（JSON 对象），其字段作为打点内容发送
        public void OnClientLog(string json)
        {
            ClientLog.SendDIY(JsonConvert.DeserializeObject<Hashtable>(json));
        }

        //原生端传来设备信息
        public void OnDeviceData(string json)
        {
            NativeDataManager.GetInstance().setData(json);
        }
    }
}
