/*
 * Shapes the visitor-login reply for deserialization: errCode and errDesc report the outcome, and
 * data carries credentials whose names match LoginDataManager's properties.
 */
namespace Casual
{
    /// <summary>
    /// 游客登录返回
    /// </summary>
    public class VisitorLoginEntityRoot
    {
        public int errCode { get; set; }
        public string errDesc { get; set; }
        public VisitorLoginEntityData data { get; set; }
    }

    public class VisitorLoginEntityData
    {
        public string gid { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public int expiresIn { get; set; }
        public string openId { get; set; }
    }
}
