using System.Collections;
using System.Linq;
using Casual;
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void GuestLoginGoesThroughUserCenterToTheSync()
    {
        StartLoggedIn();
        var login = LoginDataManager.GetInstance();
        Assert.Equal(Me.Gid, login.getGId());
        Assert.Equal(Me.UserId.ToString(), login.getUserId());
        Assert.Equal("union" + Me.UserId, login.getUnionId());
        Assert.Equal("127.0.0.1", login.getUserIp());
        Assert.Equal(Me.RefreshToken, PlayerPrefs.GetString("refreshToken"));
        Assert.False(RedData.GetInstance().GetFirstLogin());
    }

    [Fact]
    public void LoginFailureOpensTheLoginNoticeAndItsButtonRetries()
    {
        Start(server: "http://127.0.0.1:9/");
        Wait(() => Find("CasualLoading/CommonNotice(Clone)"));
        Assert.Equal("网络异常，登录失败，请检查网络重试", Text("CasualLoading/CommonNotice(Clone)/content"));
        Assert.Null(Find("CasualLoading/CommonNotice(Clone)/closeBtn"));

        Player.Server = new GameServer();
        Player.Server.Start();
        Request.GetObj().baseUrl = Server.BaseUrl;
        Click("CasualLoading/CommonNotice(Clone)/okBtn");
        Wait(() => LoginDataManager.GetInstance().getUserId() != "");
    }

    [Fact]
    public void ExpiredTokenIsRefreshedAndTheCallRepeated()
    {
        StartLoggedIn();
        var oldToken = Me.AccessToken;
        Me.TokenExpires = System.DateTime.UtcNow;
        Me.Balance = 250;
        RedRequest.ReqRedAsset();
        Wait(() => RedData.GetInstance().GetRedNum() == 2.5f);
        Assert.NotEqual(oldToken, LoginDataManager.GetInstance().accessToken);
    }

    [Fact]
    public void RefusedRefreshOpensTheReloginNotice()
    {
        StartLoggedIn();
        Me.TokenExpires = System.DateTime.UtcNow;
        Me.RefreshToken = "revoked";
        RedRequest.ReqRedAsset();
        Wait(() => Find("Canvas/CommonNotice(Clone)"));
        Assert.Equal("登录信息已失效，请重新登录", Text("Canvas/CommonNotice(Clone)/content"));
    }

    [Fact]
    public void ClientLogsReachTheServerWithTheCommonFields()
    {
        StartLoggedIn();
        ClientLog.Send("b1", "w1", "s1", ActionType.Exposure);
        ClientLog.SendDIY(new Hashtable { ["event"] = "open" }, "other");
        ClientLog.SendDIY(new Hashtable());
        Wait(() => Server.Logs.Count == 2);
        var click = Server.Logs.Single(l => (string)l["type"] == "clickinfo");
        Assert.Equal("1.01.00", (string)click["version"]);
        Assert.Equal(1001, (int)click["appId"]);
        Assert.Equal(Me.UserId, (int)click["userId"]);
        Assert.Equal("b1", (string)click["properties"]["businessTypeId"]);
        Assert.NotNull(click["properties"]["startTime"]);
        var other = Server.Logs.Single(l => (string)l["type"] == "other");
        Assert.Equal("1.00.00", (string)other["version"]);
        Assert.Equal("127.0.0.1", (string)other["ip"]);
        Assert.Null(other["userId"]);
    }
}
