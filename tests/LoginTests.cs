/*
 * Drives the login chain against the test server and checks what the client keeps from it: guest
 * login and its stored ids and tokens, the retry notice when the server cannot be reached, refresh
 * of an expired access token and the relogin notice when refresh is refused. It ends with client
 * logs sent from button clicks, from native messages and from direct ClientLog calls, and the
 * common fields each kind carries.
 */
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
        // The union id is the user id with "union" in front, e.g. user 42 gives "union42".
        Assert.Equal("union" + Me.UserId, login.getUnionId());
        Assert.Equal("127.0.0.1", login.getUserIp());
        // The refresh token is persisted in PlayerPrefs, so a later start on the same prefs can
        // reuse it.
        Assert.Equal(Me.RefreshToken, PlayerPrefs.GetString("refreshToken"));
        Assert.False(RedData.GetInstance().GetFirstLogin());
    }

    [Fact]
    public void LoginFailureOpensTheLoginNoticeAndItsButtonRetries()
    {
        // The server address points where the test server does not listen, so the first login
        // request fails.
        Start(server: "http://127.0.0.1:9/");
        Wait(() => Find("CasualLoading/CommonNotice(Clone)"));
        Assert.Equal("网络异常，登录失败，请检查网络重试", Text("CasualLoading/CommonNotice(Clone)/content"));
        // The login-failure notice has no close button, so the only way on is the retry button.
        Assert.Null(Find("CasualLoading/CommonNotice(Clone)/closeBtn"));

        // A fresh server is started and the request base URL is repointed, because the client
        // still holds the failed address.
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
        // Expiring the token now makes the next asset call be refused, which triggers a refresh
        // and a repeat of that call.
        Me.TokenExpires = System.DateTime.UtcNow;
        Me.Balance = 250;
        RedRequest.ReqRedAsset();
        // The balance is in hundredths: 250 on the server reads as 2.5 in RedData.
        Wait(() => RedData.GetInstance().GetRedNum() == 2.5f);
        Assert.NotEqual(oldToken, LoginDataManager.GetInstance().accessToken);
    }

    [Fact]
    public void RefusedRefreshOpensTheReloginNotice()
    {
        StartLoggedIn();
        Me.TokenExpires = System.DateTime.UtcNow;
        // With an unknown refresh token the refresh fails as well, and the client falls back to
        // the relogin notice.
        Me.RefreshToken = "revoked";
        RedRequest.ReqRedAsset();
        Wait(() => Find("Canvas/CommonNotice(Clone)"));
        Assert.Equal("登录信息已失效，请重新登录", Text("Canvas/CommonNotice(Clone)/content"));
    }

    [Fact]
    public void ClientLogsFromTheButtonsAndTheNativeSideReachTheServerWithTheCommonFields()
    {
        StartLoggedIn();
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Wait(() => Find("Canvas/RedRobButton"));
        Click("Canvas/RedRobButton");
        Find("NativeBridge").SendMessage("OnClientLog", "{\"event\":\"share\"}");
        Find("NativeBridge").SendMessage("OnClientLog", "{}");
        // Four logs are sent but three arrive: the empty native object adds none.
        Wait(() => Server.Logs.Count == 3);
        var open = Server.Logs.Single(l => (string)l["properties"]["signId"] == "openBtn");
        Assert.Equal("redSurprise", (string)open["properties"]["businessTypeId"]);
        Assert.Equal("1.01.00", (string)open["version"]);
        Assert.Equal(1001, (int)open["appId"]);
        Assert.Equal(Me.UserId, (int)open["userId"]);
        Assert.Single(Server.Logs, l => (string)l["properties"]["signId"] == "RedRobButton");
        Assert.Single(Server.Logs, l => (string)l["properties"]["event"] == "share");

        // Direct sends differ from button logs: Send stamps a startTime, and a SendDIY of another
        // type carries version 1.00.00 and the ip but no userId.
        ClientLog.Send("b1", "w1", "s1", ActionType.Exposure);
        ClientLog.SendDIY(new Hashtable { ["event"] = "open" }, "other");
        Wait(() => Server.Logs.Count == 5);
        Assert.NotNull(Server.Logs.Single(l => (string)l["properties"]["signId"] == "s1")["properties"]["startTime"]);
        var other = Server.Logs.Single(l => (string)l["type"] == "other");
        Assert.Equal("1.00.00", (string)other["version"]);
        Assert.Equal("127.0.0.1", (string)other["ip"]);
        Assert.Null(other["userId"]);
    }
}
