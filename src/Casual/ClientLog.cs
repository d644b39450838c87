/*
 * Builds analytics events as Hashtables and POSTs them to clientinfo/v1/private. GetCommonData
 * fills the shared header fields according to the log type. Send and SendDIY attach a properties
 * table, and ClientLogSend posts the result. When the server answers errCode 80003, ClientLogSend
 * refreshes the token through FreshToken and resends once the refresh succeeds. The instance
 * method Send lets a component fire an event with the ids set in the Inspector.
 */
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UWebRequest;

namespace Casual
{
    public class ClientLog : MonoBehaviour
    {
        [SerializeField] private string businessTypeId;
        [SerializeField] private string windowId;
        [SerializeField] private string signId;
        [SerializeField] private ActionType actionType = ActionType.Click;


        /// <summary>
        /// Header by type: "clickinfo" gets clientType (IOS on iPhone players, else Android),
        /// version 1.01.00, appId, gid, userId and unionId. "contact" gets version 1.00.00 and the
        /// same four ids. "pushinfo" gets those plus ip. Any other type gets version 1.00.00 and
        /// only ip.
        /// </summary>
        private static Hashtable GetCommonData(string logTypeStr = "clickinfo")
        {
            long timeStamp;
            DateTime dtDateTime = DateTime.Now;
            dtDateTime = dtDateTime.ToUniversalTime();
            // Subtracts the tick count of the Unix epoch and divides by 10,000,000 ticks per
            // second, giving whole UTC seconds since the Unix epoch with the fraction dropped.
            timeStamp = (dtDateTime.Ticks - 621355968000000000) / 10000000;

            Hashtable bodys = new Hashtable();
            bodys["type"] = logTypeStr;
            bodys["time"] = timeStamp;

            if (logTypeStr == "clickinfo")
            {
                bodys["clientType"] = ((int) ClientType.Android);
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    bodys["clientType"] = ((int) ClientType.IOS);
                }

                bodys["version"] = "1.01.00";
            }
            else
            {
                bodys["version"] = "1.00.00";
            }

            if (logTypeStr == "clickinfo"
                || logTypeStr == "contact"
                || logTypeStr == "pushinfo"
            )
            {
                // int.Parse throws if the stored appId, gid or userId is not a whole number, and
                // then no event is built or sent.
                bodys["appId"] = int.Parse(NativeDataManager.GetInstance().getAppid());
                bodys["gid"] = int.Parse(LoginDataManager.GetInstance().getGId());
                bodys["userId"] = int.Parse(LoginDataManager.GetInstance().getUserId());
                bodys["unionId"] = LoginDataManager.GetInstance().getUnionId();

                if (logTypeStr == "pushinfo")
                {
                    bodys["ip"] = LoginDataManager.GetInstance().getUserIp();
                }
            }
            else
            {
                bodys["ip"] = LoginDataManager.GetInstance().getUserIp();
            }

            return bodys;
        }

        private static void ClientLogSend(Hashtable bodys)
        {
            string url = "clientinfo/v1/private";
            int timeOut = 10;

            Request.GetObj().send(url, "POST", bodys, timeOut,
                new UWebRequestCallback<string>(delegate(UWebResponse<string> response)
                {
                    if (response.isError)
                    {
                        Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode,
                            response.ErrorMsg);
                    }
                    else
                    {
                        if (response.ResponseCode != 200)
                        {
                            Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode,
                                response.ErrorMsg);
                            return;
                        }

                        Debug.Log(response.GetResponseData());

                        JObject jsonObject = JObject.Parse(response.GetResponseData());

                        // errCode is compared as a string: "0" is success and "80003" triggers a
                        // token refresh. If the refresh fails, FreshToken shows its notice and
                        // this event is not resent.
                        if ((string) jsonObject["errCode"] == "0")
                        {
                            Debug.Log("ClientLog ====> 发送打点数据成功");
                        }
                        else if ((string) jsonObject["errCode"] == "80003") //token过期
                        {
                            FreshToken.refreshToken(
                                delegate ()
                                {
                                    // Resends the same bodys table, including its original time,
                                    // after the new tokens are stored.
                                    ClientLogSend(bodys);
                                }
                            );
                        }
                        else
                        {
                            Debug.Log("ClientLog ====> 发送打点数据失败");
                        }
                    }
                }));
        }

        public static void Send(string businessId, string winId, string sgId, ActionType actType = ActionType.Click)
        {

            Hashtable bodys = GetCommonData();

            Hashtable _properties = new Hashtable();
            _properties["businessTypeId"] = businessId;
            _properties["windowId"] = winId;
            _properties["signId"] = sgId;
            _properties["isSystem"] = true;
            _properties["actionType"] = actType;

            // Only exposure events get a startTime, computed the same way as the header's time.
            if (actType == ActionType.Exposure)
            {
                long timeStamp;
                DateTime dtDateTime = DateTime.Now;
                dtDateTime = dtDateTime.ToUniversalTime();
                timeStamp = (dtDateTime.Ticks - 621355968000000000) / 10000000;
                _properties["startTime"] = timeStamp;
            }

            bodys["properties"] = _properties;
            ClientLogSend(bodys);
        }

        public static void SendDIY(Hashtable nativeData, string logTypeStr = "clickinfo")
        {
            // An empty table sends nothing; a null one throws.
            if (nativeData.Count > 0)
            {
                Hashtable bodys = GetCommonData(logTypeStr);
                bodys["properties"] = nativeData;
                ClientLogSend(bodys);
            }
        }


        /// <summary>
        /// Uses the serialized fields, so this parameterless overload can be wired to a UnityEvent
        /// in the Inspector.
        /// </summary>
        public void Send()
        {
            Send(businessTypeId, windowId, signId, actionType);
        }
    }
}
