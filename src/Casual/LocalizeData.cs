/*
 * Copies the login fields held by the LoginDataManager instance into PlayerPrefs, one key per
 * field, so a later launch can read them back; LoginDataManager reads openId back from the same
 * key.
 */
using UnityEngine;

namespace Casual
{
    public class LocalizeData
    {
        //保存登录信息到本地
        public static void SavePlayer()
        {
            LoginDataManager login = LoginDataManager.GetInstance();
            PlayerPrefs.SetString("gid", login.gid);
            PlayerPrefs.SetString("accessToken", login.accessToken);
            PlayerPrefs.SetString("refreshToken", login.refreshToken);
            PlayerPrefs.SetInt("expiresIn", login.expiresIn);
            PlayerPrefs.SetString("openId", login.openId);
        }
    }
}
