/*
 * Completes sign-in by fetching account details for the gid obtained at visitor login and storing
 * them in LoginDataManager before RedRequest.ReqClearUpRed runs. Every failure reopens the login
 * notice with ReqUserCenter as its retry action. The expired-token code is the exception: it
 * refreshes the token and calls ReqUserCenter again directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Casual
{
    public class UserCenterLogin
    {
        /// <summary>
        /// 游客登录之后请求用户中心：取得用户 id、unionId、ip 和是否首次登录，然后开始同步红包。
        /// 失败时重新打开登录提示，点确定重试。
        /// </summary>
        public static void ReqUserCenter()
        {
            string url = "uc/v1/user/info";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appId", NativeDataManager.GetInstance().getAppid());
            dic.Add("gid", LoginDataManager.GetInstance().getGId());

            int time_out = 10;
            Request.GetObj().send(url, "GET", dic, time_out, (UWebRequest.UWebResponse<string> response) =>
            {
                if (response.isError)
                {
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    CasualOpenPop.OpenLoginNotice("网络异常，登录失败，请检查网络重试", ReqUserCenter, true);
                    return;
                }

                if (response.ResponseCode != 200)
                {
                    Debug.LogFormat("{0} request fail({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    // The notice shows the error text followed directly by the status code, so
                    // "Not Found" with 404 gives "Not Found404".
                    CasualOpenPop.OpenLoginNotice(response.ErrorMsg + response.ResponseCode, ReqUserCenter, true);
                    return;
                }

                JObject obj = JObject.Parse(response.GetResponseData());
                // Compared as a string, so a numeric 0 and the text "0" both match.
                if ((string)obj["errCode"] == "0")
                {
                    JObject data = (JObject)obj["data"];
                    // These are filled before ReqClearUpRed runs, and a non-empty userId is what
                    // lets PsNoticeReminders.SubscribeTips go ahead.
                    LoginDataManager.GetInstance().userId = (string)data["userId"];
                    LoginDataManager.GetInstance().unionId = (string)data["unionId"];
                    LoginDataManager.GetInstance().userIp = (string)data["ip"];
                    // The explicit bool cast throws if isFirstLogin is missing or null in the
                    // reply.
                    RedData.GetInstance().SetFirstLogin((bool)data["isFirstLogin"]);
                    RedRequest.ReqClearUpRed();
                }
                else if ((string)obj["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        ReqUserCenter();
                    });
                }
                else
                {
                    // errDesc and errCode are joined without a separator, so "bad gid" with 10001
                    // shows "bad gid10001".
                    CasualOpenPop.OpenLoginNotice((string)obj["errDesc"] + obj["errCode"], ReqUserCenter, true);
                }
            });
        }
    }
}
