/*
 * Three server calls for the red-packet balance, each sent through Request with a 10 s timeout and
 * parsed with Newtonsoft JObject. Transport errors and non-200 statuses are only logged. errCode
 * "0" applies the returned balance to RedData, errCode "80003" refreshes the token and re-sends
 * the same call, and other codes are ignored. The clear-up sync can open the surprise popup, while
 * the draw call closes the surprise popup and then opens or updates the reward popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Casual
{
    public class RedRequest
    {
        public static void ReqClearUpRed()
        {
            // When NativeDataManager's mode flag is set, nothing is sent and the first-login flag
            // is left as it is.
            if (NativeDataManager.GetInstance().getIsInReview())
            {
                return;
            }

            // The first-login flag is cleared locally before the request is sent, so a failed
            // request still loses it; an expired token puts it back for the retry.
            bool isFirst = RedData.GetInstance().GetFirstLogin();
            if (true == isFirst)
            {
                RedData.GetInstance().SetFirstLogin(false);
            }

            long time = Utils.GetTimeStamp();
            string url = "psactivity/v1/leisure/fallrp/sync";

            // The posted body holds the app and user ids parsed to ints (int.Parse throws on
            // non-numeric strings), gameId 0, a timestamp, and an event object of type clear that
            // carries the first-login flag.
            Hashtable dataHashtable = new Hashtable();
            dataHashtable["type"] = "clear";
            dataHashtable["isFirst"] = isFirst;

            Hashtable bodys = new Hashtable();
            bodys["appId"] = int.Parse(NativeDataManager.GetInstance().getAppid());
            bodys["userId"] = int.Parse(LoginDataManager.GetInstance().getUserId());
            bodys["gameId"] = 0;
            bodys["timestamp"] = time;
            bodys["event"] = dataHashtable;

           
            int time_out = 10;
            Request.GetObj().send(url, "POST", bodys, time_out, (UWebRequest.UWebResponse<string> response) =>
            {
                if (response.isError)
                {
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    return;
                }

                // Any status other than 200 is treated as a failure, even when the transport
                // itself succeeded.
                if (response.ResponseCode != 200)
                {
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    return;
                }

                

                Debug.Log(response.GetResponseData());

                JObject obj = JObject.Parse(response.GetResponseData());
                if ((string)obj["errCode"] == "0")
                {
                    {
                        JObject dataJson = (JObject)obj["data"];
                        float new_balance = (float)dataJson["balance"];

                        RedData.GetInstance().SetRedNum(new_balance);
                        bool hasReward = (bool)dataJson["hasReward"];
                        bool isNew = (bool)dataJson["isNew"];
                        // isNew is stored whatever hasReward is; hasReward opens the surprise
                        // popup with the default small layout.
                        RedData.GetInstance().SetIsNewReward(isNew);
                        if (hasReward)
                        {
                            PopBridge.OpenRedPop();
                        }
                    }
                }
                else if ((string)obj["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        RedData.GetInstance().SetFirstLogin(isFirst);
                        ReqClearUpRed();
                    });
                }
            });
        }

        /// <summary>
        /// Fetches the balance with a GET and stores it in RedData; unlike the sync, it sends no
        /// event and never opens a popup.
        /// </summary>
        public static void ReqRedAsset()
        {
            string url = "psactivity/v1/leisure/asset/balance";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appId", NativeDataManager.GetInstance().getAppid());
            dic.Add("userId", LoginDataManager.GetInstance().getUserId());

            int time_out = 10;
            Request.GetObj().send(url, "GET", dic, time_out, (UWebRequest.UWebResponse<string> response) =>
            {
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
                if ((string)obj["errCode"] == "0")
                {
                    {
                        JObject dataJson = (JObject)obj["data"];
                        float new_balance = (float)dataJson["balance"];

                        RedData.GetInstance().SetRedNum(new_balance);
                    }
                }
                else if((string)obj["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        ReqRedAsset();
                    });
                }
            });
        }

        /// <summary>
        /// Draws the pending red packet. With isClose true, the server is told the packet was
        /// closed, and once the HTTP status is 200 the reply is not parsed.
        /// </summary>
        public static void ReqGetRedReward(bool isClose)
        {
            string url = "psactivity/v1/leisure/fallrp/draw";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appId", NativeDataManager.GetInstance().getAppid());
            dic.Add("userId", LoginDataManager.GetInstance().getUserId());
            dic.Add("gameId", "0");
            // Convert.ToString on a bool gives "True" or "False".
            dic.Add("close", System.Convert.ToString(isClose));

            int time_out = 10;
            Request.GetObj().send(url, "GET", dic, time_out, (UWebRequest.UWebResponse<string> response) =>
            {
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
                if (isClose)
                {
                    return;
                }

                JObject obj = JObject.Parse(response.GetResponseData());
                Debug.Log(response.GetResponseData());
                if ((string)obj["errCode"] == "0")
                {
                    {
                        // The pending-packet flag is cleared and the new balance stored before any
                        // popup changes. GameObject.Find matches the instantiated prefab by its
                        // "(Clone)"-suffixed name under Canvas, so the surprise popup is closed
                        // only if it is open there.
                        RedData.GetInstance().ClearHaveRed();
                        JObject dataJson = (JObject)obj["data"];
                        float new_balance = (float)dataJson["balance"];
                        RedData.GetInstance().SetRedNum(new_balance);
                        GameObject redSurpriseObj = GameObject.Find("Canvas/UIRedSurprise(Clone)");
                        if (redSurpriseObj)
                        {
                            redSurpriseObj.GetComponent<RedSurprise>().Close();
                        }

                        // The reward amount arrives in hundredths, so num 250 becomes 2.5; only
                        // the first rewards entry is read.
                        float rewardNum = (float)dataJson["rewards"][0]["num"];
                        rewardNum = rewardNum / 100;
                        GameObject reGetObj = GameObject.Find("Canvas/UIRedGetReward(Clone)");
                        // If a reward popup is already open (the again path), it is kept and
                        // switched to the go-on layout instead of a second one opening; the again
                        // flag in this response is not read.
                        if (reGetObj)
                        {
                            RedGetReward redGetReward = reGetObj.GetComponent<RedGetReward>();
                            RedGetReward.isAgain = false;
                            redGetReward.SetBtnActive();
                            return;
                        }
                        // Otherwise, the server's again flag decides whether the new popup offers
                        // another draw.
                        bool isAgain = (bool)dataJson["again"];
                        PopBridge.OpenRedGetReward(rewardNum, isAgain);
                    }
                }
                else if ((string)obj["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        // Retries with the same isClose value after the token refresh.
                        ReqGetRedReward(isClose);
                    });
                }
            });
        }
    }
}
