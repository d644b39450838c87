/*
 * Sends the rob feature's HTTP GET requests and turns their JSON replies into shared RobData state
 * and popups. Each static method builds an appId and userId query, sends it with the same timeout,
 * and handles the reply in a callback. That callback logs and drops transport errors and non-200
 * codes, then branches on errCode: "0" stores data and opens or refreshes UI, "80003" calls
 * FreshToken.refreshToken and re-sends the same request with the same arguments, and any other
 * code shows errDesc as a toast. RobData.GetInstance() is the state these methods share with the
 * UI classes, which read the lists and counters filled here.
 */
using System.Collections.Generic;
using System.Numerics;
using LitJson;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Casual
{
    public class RobRequest
    {
        // 抢夺主页
        public static void ReqRobList(bool isOpenUIRobMain, bool isUpdate)
        {
            // 请求参数列表
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("appId", NativeDataManager.GetInstance().getAppid());
            paramsDic.Add("userId", LoginDataManager.GetInstance().getUserId());
            if (isUpdate)
            {
                paramsDic.Add("requestSame", "false");        // 强制刷新列表(手动刷新专用)
            }
            else
            {
                paramsDic.Add("requestSame", "true");
            }

            // Passed to Request.send; all six methods here use this same value.
            int timeout = 5;

            // All reply handling happens in this callback; nothing after send in this method
            // depends on the reply.
            Request.GetObj().send("psactivity/v1/leisure/rob/sufferer/list", "GET", paramsDic, timeout, (UWebRequest.UWebResponse<string> response) =>
            {
                // Transport failures and non-200 statuses are only logged, so the player sees no
                // toast and RobData keeps its previous values.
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

                // The reply envelope carries errCode, errDesc and data; data is read only when
                // errCode is "0".
                JObject resultJson = JObject.Parse(response.GetResponseData());
                if ((string)resultJson["errCode"] == "0")
                {
                    JObject resultData = (JObject)resultJson["data"];
                    Debug.Log(resultData);

                    RobData robData = RobData.GetInstance();
                    // chance and refreshTime are overwritten by successful replies to the list,
                    // rob, add-chance and robbed-record calls, so whichever reply is handled last
                    // sets them.
                    robData.robTimes = (int)resultData["chance"];
                    robData.refreshTime = (int)resultData["refreshTime"];
                    // Cleared before refilling so the list holds exactly this reply's entries; an
                    // empty sufferers array leaves it empty.
                    robData.sufferersArray.Clear();
                    foreach (JToken item in resultData["sufferers"])
                    {
                        sufferersData suffererData = new sufferersData();
                        suffererData.name = (string)item["name"];
                        suffererData.userId = (int)item["userId"];
                        suffererData.balance = (int)item["balance"];
                        suffererData.status = (int)item["status"];

                        robData.sufferersArray.Add(suffererData);
                    }

                    // Runs only after sufferersArray has been refilled, so a panel opened here
                    // finds the new entries in RobData.
                    if (isOpenUIRobMain)
                    {
                        CasualOpenPop.OpenRedRob();
                    }

                    if (isUpdate)
                    {                        
                        int sufferersCount = robData.sufferersArray.Count;
                        // isUpdate expects the main panel to be open already: it is found by its
                        // Instantiate clone name under Canvas, and its scroll view is rebuilt for
                        // the new entry count.
                        var uiRedRobMain = GameObject.Find("Canvas/RedRobMain(Clone)").GetComponent<UIRedRobMain>();
                        uiRedRobMain.UpdateRobScrollView(sufferersCount);
                    }

                }
                else if ((string)resultJson["errCode"] == "80003")
                {
                    // Refreshes the token, then repeats the call with the original flags, so
                    // opening or updating the panel still happens when the retry succeeds.
                    FreshToken.refreshToken(() =>
                    {
                        ReqRobList(isOpenUIRobMain, isUpdate);
                    });
                }
                else
                {
                    CasualOpenPop.OpenToast((string)resultJson["errDesc"]);
                }
            });
        }
        // 抢；onRob 在服务器接受抢夺后才订阅结果，被拒或失败时不留订阅
        public static void ReqRob(int suffererId, System.Action onRob = null)
        {
            // 请求参数列表
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("appId", NativeDataManager.GetInstance().getAppid());
            paramsDic.Add("userId", LoginDataManager.GetInstance().getUserId());
            // The id of the row that was clicked in UIRobInfo or UIRobedRecordInfo.
            paramsDic.Add("suffererId", suffererId.ToString());

            int timeout = 5;

            Request.GetObj().send("psactivity/v1/leisure/rob/do", "GET", paramsDic, timeout, (UWebRequest.UWebResponse<string> response) =>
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

                JObject resultJson = JObject.Parse(response.GetResponseData());
                if ((string)resultJson["errCode"] == "0")
                {
                    JObject resultData = (JObject)resultJson["data"];
                    Debug.Log(resultData);
                    RobData robData = RobData.GetInstance();
                    robData.robTimes = (int)resultData["chance"];
                    robData.refreshTime = (int)resultData["refreshTime"];

                    // status 1 in the reply marks a successful rob; every other value, including
                    // 0, counts as a failure.
                    bool isSuccess = false;
                    if ((int)resultData["status"] == 1)
                    {
                        isSuccess = true;
                    }

                    // The reply's amount is added to RedData whether or not status is 1.
                    RedData.GetInstance().AddRedNum((float)resultData["amount"]);

                    // Subscribed before the popup opens; UIRedRobPop.OnClickStop later writes the
                    // outcome into RobData.robStatus, which the subscribed setStatus reads.
                    RobData.Subscribe(onRob);
                    // The amount is cast to int for the popup, while RedData received it as a
                    // float.
                    CasualOpenPop.OpenRedRobPop(suffererId, isSuccess, (int)resultData["amount"]);
                }
                else if ((string)resultJson["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        // Retries with the same onRob, so the subscription is still made only
                        // after the retried rob is accepted.
                        ReqRob(suffererId, onRob);
                    });
                }
                else
                {
                    CasualOpenPop.OpenToast((string)resultJson["errDesc"]);
                }
            });
        }

        // 增加次数
        public static void ReqAddTimes()
        {
            // 请求参数列表
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("appId", NativeDataManager.GetInstance().getAppid());
            paramsDic.Add("userId", LoginDataManager.GetInstance().getUserId());

            int timeout = 5;

            Request.GetObj().send("psactivity/v1/leisure/rob/add/chance", "GET", paramsDic, timeout, (UWebRequest.UWebResponse<string> response) =>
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

                JObject resultJson = JObject.Parse(response.GetResponseData());
                if ((string)resultJson["errCode"] == "0")
                {
                    JObject resultData = (JObject)resultJson["data"];

                    RobData robData = RobData.GetInstance();
                    robData.robTimes = (int)resultData["chance"];
                    robData.refreshTime = (int)resultData["refreshTime"];
                }
                else if ((string)resultJson["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        ReqAddTimes();
                    });
                }
                else
                {
                    CasualOpenPop.OpenToast((string)resultJson["errDesc"]);
                }
            });
        }

        // 抢夺记录
        public static void ReqRobRecord()
        {
            // 请求参数列表
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("appId", NativeDataManager.GetInstance().getAppid());
            paramsDic.Add("userId", LoginDataManager.GetInstance().getUserId());
            // Always the first page of at most 50 entries; UIRedRobRecord also draws no more than
            // 50 rows.
            paramsDic.Add("offset", "0");
            paramsDic.Add("limit", "50");

            int timeout = 5;

            Request.GetObj().send("psactivity/v1/leisure/rob/record", "GET", paramsDic, timeout, (UWebRequest.UWebResponse<string> response) =>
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

                JObject resultJson = JObject.Parse(response.GetResponseData());
                if ((string)resultJson["errCode"] == "0")
                {
                    JObject resultData = (JObject)resultJson["data"];

                    RobData robData = RobData.GetInstance();
                    // successTimes feeds UIRedRobRecord's header text; this method leaves chance
                    // and refreshTime unchanged.
                    robData.successTimes = (int)resultData["successTimes"];

                    robData.robRecord.Clear();

                    // This reply lists the robbed players under sufferers, with amount and time in
                    // place of balance; each entry becomes a new sufferersData.
                    foreach (JToken item in resultData["sufferers"])
                    {
                        sufferersData suffererData = new sufferersData();
                        suffererData.name = (string)item["name"];
                        suffererData.userId = (int)item["userId"];
                        suffererData.amount = (int)item["amount"];
                        suffererData.time = (int)item["time"];
                        suffererData.status = (int)item["status"];

                        robData.robRecord.Add(suffererData);
                    }

                    // Opened only after robRecord and successTimes are replaced, since
                    // UIRedRobRecord.Start reads both when the panel starts.
                    CasualOpenPop.OpenRedRobRecord();
                }
                
                else if ((string)resultJson["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        ReqRobRecord();
                    });
                }
                else
                {
                    CasualOpenPop.OpenToast((string)resultJson["errDesc"]);
                }
            });
        }

        // 被抢记录
        public static void ReqRobedRecord()
        {
            // 请求参数列表
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("appId", NativeDataManager.GetInstance().getAppid());
            paramsDic.Add("userId", LoginDataManager.GetInstance().getUserId());
            // The same first page of 50 as the rob record.
            paramsDic.Add("offset", "0");
            paramsDic.Add("limit", "50");

            int timeout = 5;

            Request.GetObj().send("psactivity/v1/leisure/rob/robbed/record", "GET", paramsDic, timeout, (UWebRequest.UWebResponse<string> response) =>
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

                JObject resultJson = JObject.Parse(response.GetResponseData());
                if ((string)resultJson["errCode"] == "0")
                {
                    JObject resultData = (JObject)resultJson["data"];
                    Debug.Log(resultData);
                    RobData robData = RobData.GetInstance();
                    robData.robTimes = (int)resultData["chance"];
                    robData.refreshTime = (int)resultData["refreshTime"];

                    robData.robedRecord.Clear();
                    // Entries come from robbers and fill revengeStatus, not status.
                    foreach (JToken item in resultData["robbers"])
                    {
                        sufferersData suffererData = new sufferersData();
                        suffererData.name = (string)item["name"];
                        suffererData.userId = (int)item["userId"];
                        suffererData.amount = (int)item["amount"];
                        suffererData.time = (int)item["time"];
                        suffererData.revengeStatus = (int)item["revengeStatus"];
                        robData.robedRecord.Add(suffererData);
                    }

                    int size = robData.robedRecord.Count;
                    // The row count is capped to match the page limit: 63 entries would draw 50
                    // rows, while 12 would draw 12.
                    size = size > 50 ? 50 : size;
                    // Like ReqRobList with isUpdate, this expects the main panel to exist under
                    // Canvas, and it has no option to open it.
                    var uiRedRobMain = GameObject.Find("Canvas/RedRobMain(Clone)").GetComponent<UIRedRobMain>();
                    uiRedRobMain.UpdateRecordScrollView(size);
                }
                else if ((string)resultJson["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        ReqRobedRecord();
                    });
                }
                else
                {
                    CasualOpenPop.OpenToast((string)resultJson["errDesc"]);
                }
            });
        }

        // 检查是否被抢
        public static void ReqCheck()
        {
            // 请求参数列表
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("appId", NativeDataManager.GetInstance().getAppid());
            paramsDic.Add("userId", LoginDataManager.GetInstance().getUserId());

            int timeout = 5;

            Request.GetObj().send("psactivity/v1/leisure/rob/check", "GET", paramsDic, timeout, (UWebRequest.UWebResponse<string> response) =>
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

                JObject resultJson = JObject.Parse(response.GetResponseData());
                if ((string)resultJson["errCode"] == "0")
                {
                    JObject resultData = (JObject)resultJson["data"];
                    Debug.Log(resultData);

                    // status 1 means the player has been robbed, and only then is the first
                    // robbers entry read, so that array must hold at least one entry in that case.
                    // Other status values do nothing.
                    if ((int)resultData["status"] == 1)
                    {
                        string robberName = (string)resultData["robbers"][0]["name"];
                        float robberAmount = (float)resultData["robbers"][0]["amount"];
                        // The raw amount is divided by 100 as a float for the message; an amount
                        // of 150 prints as 1.5.
                        CasualOpenPop.OpenCommonNotice("您在红包抢夺中被" + robberName + "抢走了" + robberAmount / 100 + "元", null, false);
                        RedRequest.ReqRedAsset();
                    }
                }
                else if ((string)resultJson["errCode"] == "80003")
                {
                    FreshToken.refreshToken(() =>
                    {
                        ReqCheck();
                    });
                }
                else
                {
                    CasualOpenPop.OpenToast((string)resultJson["errDesc"]);
                }
            });
        }
    }
}
