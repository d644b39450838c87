/*
 * Guest login: sends device and channel identifiers from NativeDataManager plus the stored open
 * id. On success, it copies the returned login fields into LoginDataManager, saves the player and
 * continues with UserCenterLogin. Every failure path (network, HTTP status or server error code)
 * shows a login notice whose retry action runs ReqVisitorLogin again. Two reflection helpers
 * flatten an object's public properties into a Hashtable or a string dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace Casual
{
    public class VisitorLogin
    {
        public static void ReqVisitorLogin()
        {

            string url = "uc/v2/login/guest";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appId", NativeDataManager.GetInstance().getAppid());
            dic.Add("chId", NativeDataManager.GetInstance().getChId());
            dic.Add("clientType", NativeDataManager.GetInstance().getClientType());
            dic.Add("deviceId", NativeDataManager.GetInstance().getDeviceId());
            dic.Add("deviceType", NativeDataManager.GetInstance().getDeviceType());
            dic.Add("idfa", NativeDataManager.GetInstance().getIdfa());
            dic.Add("imei", NativeDataManager.GetInstance().getImei());
            dic.Add("mac", NativeDataManager.GetInstance().getMac());
            dic.Add("openId", LoginDataManager.GetInstance().getOpenId());
            dic.Add("subChId", NativeDataManager.GetInstance().getSubChId());
            // uuId is sent only when it is non-empty, while every other field is added even if
            // empty.
            if (NativeDataManager.GetInstance().getUuid()!="")
            {
                dic.Add("uuId", NativeDataManager.GetInstance().getUuid());
            }
            dic.Add("androidId", NativeDataManager.GetInstance().getAndroidId());
            dic.Add("oaid", NativeDataManager.GetInstance().getOaId());

            int time_out = 10;
            Request.GetObj().send(url, "GET", dic, time_out, (UWebRequest.UWebResponse<string> response) =>
            {
                if (response.isError)
                {
                    Debug.LogFormat("{0} request error({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    CasualOpenPop.OpenLoginNotice("网络异常，登录失败，请检查网络重试", ReqVisitorLogin, true);
                    return;
                }

                if (response.ResponseCode != 200)
                {
                    Debug.LogFormat("{0} request fail({1}): {2}", response.RequestURL, response.ResponseCode, response.ErrorMsg);
                    CasualOpenPop.OpenLoginNotice(response.ErrorMsg+response.ResponseCode, ReqVisitorLogin, true);
                    return;
                }
                // The response is deserialized into VisitorLoginEntityRoot, whose numeric errCode
                // is compared directly, unlike the string checks on JObject in RedRequest.
                VisitorLoginEntityRoot item = JsonConvert.DeserializeObject<VisitorLoginEntityRoot>(response.GetResponseData());
                if (item.errCode == 0)
                {
                    Debug.Log("+++++++++++++++++++++游客登录成功++++++++++++++++++++++++++");
                    // Copies fields by name: each public property of VisitorLoginEntityData is
                    // written to the LoginDataManager property of the same name. Every such name
                    // must therefore exist there with an assignable type; otherwise GetProperty
                    // returns null and SetValue throws.
                    foreach (var field in typeof(VisitorLoginEntityData).GetProperties())//遍历这个对象的元素
                    {
                        string _key = field.Name;//获取json的key
                        var _value = typeof(VisitorLoginEntityData).GetProperty(_key).GetValue(item.data);//获取json的value
                        LoginDataManager _loginInfo = LoginDataManager.GetInstance();
                        typeof(LoginDataManager).GetProperty(_key).SetValue(_loginInfo, _value);
                    }
                    LocalizeData.SavePlayer();
                    UserCenterLogin.ReqUserCenter();
                    return;

                }
                else
                {
                    // The notice text joins the server's error description and error code.
                    CasualOpenPop.OpenLoginNotice(item.errDesc + item.errCode, ReqVisitorLogin, true);
                    Debug.LogFormat("VisitorLogin request fail({0})", item.errCode);
                    return;
                }
            });

        }
        /// <summary>
        /// Each public instance property's value, null included, becomes an entry keyed by the
        /// property name.
        /// </summary>
        public Hashtable Object2Hashtable(object obj)
        {
            Hashtable temp = new Hashtable();
            foreach (var item in obj.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))//遍历这个对象的元素
            {
                temp.Add(item.Name, item.GetValue(obj));//反射赋值
            }
            return temp;
        }

        public Dictionary<string, string> ObjectToMap(object obj)
        {
            Dictionary<string, string> temp = new Dictionary<string, string>();
            foreach (var item in obj.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))//遍历这个对象的元素
            {
                //解决属性值为null时转换异常的问题
                System.Reflection.MethodInfo mInfoGetMethod = item.GetGetMethod();
                // Properties without a getter, or whose value is null, are skipped; the getter is
                // invoked twice, once to test for null and once to convert with ToString.
                if (mInfoGetMethod != null)
                {
                    if (mInfoGetMethod.IsPublic && item.GetGetMethod().Invoke(obj, new object[0]) != null)
                        temp.Add(item.Name, item.GetGetMethod().Invoke(obj, new object[0]).ToString());//反射赋值
                }
            }
            return temp;
        }
    }


}
