/*
 * UI tests for the rob feature, driven through the GameTest helpers. Each test calls OpenRobPanel
 * first. It then sets chances on Server or Me before the click that triggers a roll, and compares
 * on-screen text against Me, the player's state on the server. Money on the server is kept in
 * hundredths, and the display divides it by 100.
 */
using System.Linq;
using Casual;
using UnityEngine;
using Xunit;

public class RobTests : GameTest
{
    /// <summary>
    /// Path prefix of the rob panel; every row, button and label path below is built from it.
    /// </summary>
    const string Main = "Canvas/RedRobMain(Clone)";

    /// Logs in, takes the first envelope so the balance is positive, and opens the rob panel.
    void OpenRobPanel(int width = 720, int height = 1280, double robbedChance = 0)
    {
        Start(width: width, height: height);
        Wait(() => Find("Canvas/UIRedSurprise(Clone)"));
        // RobbedChance is set before the clicks that reach the panel, and the robbed-notice test
        // relies on this to see its notice once the panel is up.
        Server.RobbedChance = robbedChance;
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Wait(() => Find("Canvas/UIRedGetReward(Clone)"));
        Click("Canvas/UIRedGetReward(Clone)/closeBtn");
        Assert.True(Find("Canvas/RedRobButton"));
        Click("Canvas/RedRobButton");
        // Waiting for robInfo4 means all five rows, indices 0 to 4, exist before any test reads
        // them.
        Wait(() => Find(Main + "/robScrollView/robView/robInfo4"));
    }

    [Fact]
    public void TheRobButtonOpensThePanelWithTheServersTargetsChancesAndBanner()
    {
        // A 1080x2340 screen counts as tall and gets a banner, while the default 720x1280 in
        // ABannerIsLoadedOnlyOnATallScreen gets none.
        OpenRobPanel(1080, 2340);
        Assert.Equal(Me.Targets.Select(t => t.Name), Enumerable.Range(0, 5).Select(i => Text(Main + "/robScrollView/robView/robInfo" + i + "/name")));
        // Balance is in hundredths, so a balance of 250 must read "+2.5元".
        Assert.Equal("+" + Me.Targets[0].Balance / 100f + "元", Text(Main + "/robScrollView/robView/robInfo0/redNum"));
        Assert.Equal("今日剩余抢夺次数：3", Text(Main + "/robTimes"));
        Assert.True(Find(Main + "/addBtn"));
        Assert.Contains(Player.Native.Said, s => s.StartsWith("banner shown"));

        Click(Main + "/addBtn");
        // Taking the ad adds three chances, so the count goes from 3 to 6. The timer must read
        // 10:00 or 09:5x, which allows a few seconds to pass before the check.
        Engine.Until(() => Find(Main + "/imgTime/adTime") && Text(Main + "/imgTime/adTime") != "");
        Assert.Equal("今日剩余抢夺次数：6", Text(Main + "/robTimes"));
        Assert.Null(Find(Main + "/addBtn"));
        Assert.Matches("^(10:00|09:5\\d)$", Text(Main + "/imgTime/adTime"));

        var before = Me.Targets;
        Click(Main + "/robScrollView/changeBtn");
        // A refresh replaces the Targets reference, so the reference comparison detects a new
        // list.
        Wait(() => Me.Targets != before && Text(Main + "/robScrollView/robView/robInfo0/name") == Me.Targets[0].Name);

        Click(Main + "/closeBtn");
        Assert.Equal("banner hidden", Player.Native.Said.Last());
    }

    [Fact]
    public void OpeningMoreThanADayAfterTheLastOpenAsksForANewList()
    {
        OpenRobPanel();
        Click(Main + "/closeBtn");
        var before = Me.Targets;
        // Moving the stored update time back two days makes the next open count as more than a day
        // later.
        PlayerPrefs.SetString("CasualRobUpdateTime", System.DateTime.Now.AddDays(-2).ToString());
        Click("Canvas/RedRobButton");
        Wait(() => Me.Targets != before && Find(Main));
        // Two frames let the rows repaint before the last row's name is checked.
        Frames(2);
        Assert.Equal(Me.Targets[4].Name, Text(Main + "/robScrollView/robView/robInfo4/name"));
    }

    [Fact]
    public void ABannerIsLoadedOnlyOnATallScreen()
    {
        OpenRobPanel();
        Assert.DoesNotContain(Player.Native.Said, s => s.StartsWith("banner shown"));
    }

    [Theory]
    [InlineData(1.0, "RobResultSuccess", "successText")]
    [InlineData(0.0, "RobResultFail", "failText")]
    public void RobbingARowShowsTheArrowThenTheResultAndTheRowsStatus(double chance, string result, string status)
    {
        OpenRobPanel();
        // A chance of 1.0 always succeeds and 0.0 always fails, so each case is deterministic.
        Server.RobSuccessChance = chance;
        var target = Me.Targets[0];
        int targetBalance = target.Balance, mine = Me.Balance;
        Click(Main + "/robScrollView/robView/robInfo0/robBtn");
        Wait(() => Find("Canvas/RobPop(Clone)"));
        Assert.Equal("用户" + target.UserId, Text("Canvas/RobPop(Clone)/name1"));
        Assert.Equal("用户" + Me.UserId, Text("Canvas/RobPop(Clone)/name2"));

        Click("Canvas/RobPop(Clone)/stopBtn");
        Assert.True(Find(Main + "/robScrollView/robView/robInfo0/" + status));
        Assert.Null(Find(Main + "/robScrollView/robView/robInfo0/robBtn"));
        // After 1.1 seconds the pop has closed and the result window is open.
        Engine.Seconds(1.1f);
        Assert.Null(Find("Canvas/RobPop(Clone)"));
        Assert.True(Find("Canvas/" + result + "(Clone)"));
        // The stolen amount is the drop in the target's balance, for example 500 to 470 gives 30.
        // My local balance must then be (mine + 30) / 100.
        int amount = targetBalance - target.Balance;
        Assert.Equal(chance > 0, amount > 0);
        Assert.Equal((mine + amount) / 100f, RedData.GetInstance().GetRedNum());
        if (chance > 0) Assert.Equal("+" + amount / 100f + "元", Text("Canvas/RobResultSuccess(Clone)/redNumTxt"));
    }

    [Fact]
    public void ARefusedRobLeavesItsRowAsItWas()
    {
        OpenRobPanel();
        // With zero chances the rob is refused, and the ad brings the count back to 3.
        Me.Chance = 0;
        Click(Main + "/robScrollView/robView/robInfo3/robBtn");
        Wait(() => Shows("今日抢夺次数已用完"));
        Click(Main + "/addBtn");
        Wait(() => Me.Chance == 3);
        Click(Main + "/robScrollView/robView/robInfo4/robBtn");
        Wait(() => Find("Canvas/RobPop(Clone)"));
        Click("Canvas/RobPop(Clone)/stopBtn");
        // Only the row that was robbed loses its button; row 3, whose rob was refused, keeps it.
        Assert.Null(Find(Main + "/robScrollView/robView/robInfo4/robBtn"));
        Assert.True(Find(Main + "/robScrollView/robView/robInfo3/robBtn"));
    }

    [Fact]
    public void MyHistoryListsMyRobs()
    {
        OpenRobPanel();
        Server.RobSuccessChance = 1;
        Click(Main + "/robScrollView/robView/robInfo0/robBtn");
        Wait(() => Find("Canvas/RobPop(Clone)"));
        // The history opens while the pop is still shown.
        Click(Main + "/robRecordBtn");
        Wait(() => Find("Canvas/RedRobRecord(Clone)"));
        Assert.Equal("抢夺成功总次数：1", Text("Canvas/RedRobRecord(Clone)/robTimes"));
        Assert.Null(Find("Canvas/RedRobRecord(Clone)/NoRecordTips"));
        var row = "Canvas/RedRobRecord(Clone)/scrollView/content/RobRecordInfo0/";
        Assert.Equal(Me.Targets[0].Name, Text(row + "name"));
        Assert.Equal("+" + Me.Robs[0].Amount / 100f + "元", Text(row + "redNum"));
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", Text(row + "time"));
    }

    [Fact]
    public void BeingRobbedShowsTheNoticeAndTheRobbedHistoryOffersRevenge()
    {
        OpenRobPanel(robbedChance: 1);
        Wait(() => Find("Canvas/CommonNotice(Clone)"));
        var robbed = Me.Robbed.Single();
        Assert.Equal("您在红包抢夺中被" + robbed.Other.Name + "抢走了" + robbed.Amount / 100f + "元", Text("Canvas/CommonNotice(Clone)/content"));
        // The local balance is updated asynchronously, so the test waits until it matches the
        // server's balance.
        Wait(() => RedData.GetInstance().GetRedNum() == Me.Balance / 100f);

        Click(Main + "/recordBtn");
        Wait(() => Find(Main + "/recordScrollView/recordView/robedInfo0"));
        var row = Main + "/recordScrollView/recordView/robedInfo0/";
        Assert.Equal(robbed.Other.Name, Text(row + "name"));
        Assert.Equal("-" + robbed.Amount / 100f + "元", Text(row + "redNum"));
        Server.RobSuccessChance = 1;
        Click(row + "robBtn");
        Wait(() => Find("Canvas/RobPop(Clone)"));
        Click("Canvas/RobPop(Clone)/stopBtn");
        Assert.True(Find(row + "successText"));
        // A successful revenge sets RevengeStatus on the robbed record to 1.
        Assert.Equal(1, robbed.RevengeStatus);
    }
}
