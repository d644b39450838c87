/*
 * Fetches the signed-in user's pending reminders and shows each one's content as a toast,
 * recording when the last request started. An expired-token reply refreshes the token and then
 * runs the whole request again.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Casual
{
    public class PsNoticeReminders
    {
        //上次请求提醒的时间（秒）
        public static long tipTime;

        /// <summary>
        /// 请求玩家的提醒，每条以 toast 显示。登录完成前不请求。
        /// </summary>
        public static void SubscribeTips()
        {
            if (LoginDataManager.GetInstance().getUserId() == "")
            {
                return;
            }
            // Set before sending, so it marks when a request was attempted, whatever its outcome.
            tipTime = Utils.GetTimeStamp(true);

            string url = "psnotice/v1/reminders";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appId", NativeDataManager.GetInstance().getAppid());
            dic.Add("userId", LoginDataManager.GetInstance().getUserId());

            // Passed on to UnityWebRequest.timeout, which counts seconds.
            int time_out = 10;
            Request.GetObj().send(url, "GET", dic, time_out, (UWebRequest.UWebResponse<string> response) =>
            {
                // Network errors and non-200 replies are only logged; neither is retried.
                if (response.isError)
                {
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    return;
                }

                if (response.ResponseCode != 200)
                {
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    return;
                }

                JObject obj = JObject.Parse(response.GetResponseData());
                // errCode is compared as a string, so a numeric 0 and the text "0" both count as
                // success; codes other than 0 and 80003 are ignored.
                if ((string)obj["errCode"] == "0")
                {
                    foreach (JToken item in obj["data"]["reminders"])
                    {
                        CasualOpenPop.OpenToast((string)item["content"]);
                    }
                }
                else if ((string)obj["errCode"] == "80003")
                {
                    // The retry calls SubscribeTips again, which resets tipTime and sends whatever
                    // accessToken LoginDataManager holds by then, since Request reads it at send
                    // time.
                    FreshToken.refreshToken(() =>
                    {
                        SubscribeTips();
                    });
                }
            });
        }
    }
}
