/*
 * Exchanges the stored refresh token for new tokens with a GET to uc/v1/token, sending gid and
 * refreshToken. On success it overwrites accessToken, refreshToken and expiresIn in
 * LoginDataManager and then runs the caller's callback. A transport error, a non-200 status or a
 * nonzero errCode instead opens a notice, and the callback is never run.
 */
using System.Collections.Generic;
using UnityEngine;
using UWebRequest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Casual
{
    public class FreshToken
    {
        /// <summary>
        /// Parameterless callback that refreshToken invokes only after a successful refresh.
        /// </summary>
        public delegate void Suscc_CallBack();
     
        public static void refreshToken(Suscc_CallBack callBack)
        {

            string url = "uc/v1/token";

            Dictionary<string, string> bodys = new Dictionary<string, string>();
            bodys.Add("gid", LoginDataManager.GetInstance().getGId());
            bodys.Add("refreshToken", LoginDataManager.GetInstance().getRefreshToken());

        

            int timeOut = 10;

            Request.GetObj().send(url, "GET", bodys, timeOut, new UWebRequestCallback<string>((UWebResponse<string> response) =>
            {
                if (response.isError)
                {
                   
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    CasualOpenPop.OpenCommonNotice("登录信息已失效，请重新登录");
                }
                else
                {
                    if (response.ResponseCode != 200)
                    {                        
                        Debug.LogFormat("{0} request fail({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                        CasualOpenPop.OpenCommonNotice("登录信息已失效，请重新登录");
                    }
                    else
                    {

                        JObject jsonObject = JObject.Parse(response.GetResponseData());

                        // errCode is compared as a string; only "0" counts as success.
                        if ((string)jsonObject["errCode"] == "0")
                        {
                            Debug.Log("+++++++++++++++++++++FreshToken成功++++++++++++++++++++++++++");

                            JObject data = (JObject)jsonObject["data"];

                            // All three values are stored before callBack runs, so a request
                            // resent from the callback uses the new access token.
                            LoginDataManager.GetInstance().accessToken = (string)data["accessToken"];
                            LoginDataManager.GetInstance().refreshToken = (string)data["refreshToken"];
                            LoginDataManager.GetInstance().expiresIn = (int)data["expiresIn"];

                            callBack.Invoke();

                        }
                        else
                        {
                           
                            // A failed refresh is not retried; the notice is the only outcome, and
                            // the pending caller is dropped.
                            Debug.LogFormat("VisitorLogin request fail({0})", jsonObject["errCode"]);
                            CasualOpenPop.OpenCommonNotice("登录信息已失效，请重新登录");

                        }
                    }
                }
            }));


        }

    }
}
