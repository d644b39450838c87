/*
 * Builds UnityWebRequests against one configurable base address and runs each one as a coroutine
 * on the scene instance. When a request completes, its URL, status code, error and body text go to
 * the caller's callback.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UWebRequest;

namespace Casual
{
    /// <summary>
    /// 网络请求：GET 把参数拼到地址上，其它方法把参数以 JSON 发送；每个请求都带上当前的 accessToken。
    /// </summary>
    public class Request : MonoBehaviour
    {
        private static Request _instance;

        //服务器地址，由启动配置设置
        [SerializeField] public string baseUrl;

        //记得使用Request.GetObj()，对象在场景里
        public static Request GetObj()
        {
            return _instance;
        }

        void Awake()
        {
            _instance = this;
        }

        public void send(string url, string method, IDictionary param, int timeOut, UWebRequestCallback<string> callback)
        {
            UnityWebRequest request;
            if (method == "GET")
            {
                string query = "";
                foreach (DictionaryEntry item in param)
                {
                    // Values are escaped but keys are not; {appId: A1, gid: 7} gives
                    // "?appId=A1&gid=7", in the dictionary's enumeration order.
                    query += (query == "" ? "?" : "&") + item.Key + "=" + UnityWebRequest.EscapeURL(System.Convert.ToString(item.Value));
                }
                request = UnityWebRequest.Get(baseUrl + url + query);
            }
            else
            {
                request = new UnityWebRequest(baseUrl + url, method);
                // The whole parameter dictionary becomes one JSON object in the request body.
                request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(param)));
                request.SetRequestHeader("Content-Type", "application/json");
            }
            request.timeout = timeOut;
            // Read when each request is built, so a request sent after a token refresh carries the
            // new value.
            request.SetRequestHeader("accessToken", LoginDataManager.GetInstance().accessToken);
            StartCoroutine(SendRequest(request, callback));
        }

        IEnumerator SendRequest(UnityWebRequest request, UWebRequestCallback<string> callback)
        {
            yield return request.SendWebRequest();
            callback(new UWebResponse<string>(request.url, request.responseCode, request.error, request.downloadHandler.text));
            // Disposed after the callback has run; the callback receives only the fields copied
            // into UWebResponse.
            request.Dispose();
        }
    }
}
