/*
 * Keeps the last device JSON passed in by NativeBridge.OnDeviceData in one shared instance and
 * answers lookups by key. Each getter reads the parsed object at call time, so its value changes
 * when new JSON arrives.
 */
using Newtonsoft.Json.Linq;

namespace Casual
{
    /// <summary>
    /// 原生端传来的设备信息
    /// </summary>
    public class NativeDataManager
    {
        private static NativeDataManager _instance;

        /// <summary>
        /// Starts empty, so before any data arrives every string getter returns an empty string and
        /// getIsInReview returns false.
        /// </summary>
        private JObject data = new JObject();

        //记得使用NativeDataManager.GetInstance()不要去New！！
        public static NativeDataManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NativeDataManager();
            }
            return _instance;
        }

        //原生端把设备信息以 JSON 交过来
        public void setData(string json)
        {
            // Replaces the whole object; JObject.Parse throws on text that is not a JSON object,
            // and the previous data then stays in place.
            data = JObject.Parse(json);
        }

        private string get(string key)
        {
            // A missing key or a JSON null casts to a null string, which becomes empty; a number
            // such as 12 comes back as "12".
            return (string)data[key] ?? "";
        }

        public string getAppid() { return get("appId"); }
        public bool getIsInReview() { return (bool?)data["isInReview"] ?? false; }
        public string getProject() { return get("project"); }
        public string getChId() { return get("chId"); }
        public string getClientType() { return get("clientType"); }
        public string getDeviceId() { return get("deviceId"); }
        public string getDeviceType() { return get("deviceType"); }
        public string getIdfa() { return get("idfa"); }
        public string getImei() { return get("imei"); }
        public string getMac() { return get("mac"); }
        public string getSubChId() { return get("subChId"); }
        public string getUuid() { return get("uuid"); }
        public string getAndroidId() { return get("androidId"); }
        public string getOaId() { return get("oaid"); }
    }
}
