/*
 * Holds the current session's login fields in one lazily created instance shared by every caller.
 * Other code fills it after visitor login and the user-centre request, and reads it through the
 * properties or the get methods.
 */
using UnityEngine;

namespace Casual
{
    /// <summary>
    /// 登录信息。游客登录返回的每个字段在这里都有同名同类型的属性（VisitorLogin 按名字反射赋值）。
    /// </summary>
    public class LoginDataManager
    {
        private static LoginDataManager _instance;

        public string gid { get; set; } = "";
        public string accessToken { get; set; } = "";
        public string refreshToken { get; set; } = "";
        public int expiresIn { get; set; }
        //上次登录保存的 openId，再次登录时带给服务器
        public string openId { get; set; } = PlayerPrefs.GetString("openId");
        /// <summary>
        /// Stays empty until UserCenterLogin stores the server's value; PsNoticeReminders sends no
        /// request while it is empty.
        /// </summary>
        public string userId { get; set; } = "";
        public string unionId { get; set; } = "";
        public string userIp { get; set; } = "";

        //记得使用LoginDataManager.GetInstance()不要去New！！
        public static LoginDataManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LoginDataManager();
            }
            return _instance;
        }

        public string getGId() { return gid; }
        public string getUserId() { return userId; }
        public string getUnionId() { return unionId; }
        public string getUserIp() { return userIp; }
        public string getRefreshToken() { return refreshToken; }
        public string getOpenId() { return openId; }
    }
}
