/*
 * Follows the red envelope flow after login: the sync that opens the big surprise, the mid
 * envelope that flies to the coin, drawing and the reward popup's one extra draw, closing and
 * reopening from the coin, and the coin's capped balance with the amount popup. Balances on the
 * server are in hundredths and shown as yuan. Further tests cover common notices, toasts and their
 * pause handling, the super-award view, the recurring reminder toast and ScaleSuit's scaling.
 */
using Casual;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RedTests : GameTest
{
    const string Surprise = "Canvas/UIRedSurprise(Clone)";
    const string Reward = "Canvas/UIRedGetReward(Clone)";

    [Fact]
    public void ASyncWithAWaitingEnvelopeOpensTheBigSurpriseThenTheMidOneFliesToTheCoin()
    {
        StartLoggedIn();
        // A new envelope opens the big popup without a close button.
        Assert.True(Find(Surprise + "/content/bg"));
        Assert.Null(Find(Surprise + "/content/midRed"));
        Assert.Null(Find(Surprise + "/content/bg/closeBtn"));
        Assert.True(RedData.GetInstance().GetIsHaveRed());

        // Renaming the first popup lets the wait below find only the next clone.
        Find(Surprise).name = "first";
        RedRequest.ReqClearUpRed();
        Wait(() => Find(Surprise));
        Assert.True(Find(Surprise + "/content/midRed"));
        Assert.Null(Find(Surprise + "/content/bg"));
        // The mid envelope flies to the coin and its popup is gone after 2.5 seconds.
        Engine.Seconds(2.5f);
        Assert.Null(Find(Surprise));
    }

    [Fact]
    public void DrawingPaysAndTheRewardPopupOffersOneMoreDraw()
    {
        StartLoggedIn();
        Click(Surprise + "/content/bg/openBtn");
        Wait(() => Find(Reward));
        // The first draw is on a new envelope, so no native ad is played.
        Assert.Empty(Player.Native.Said);
        int first = Me.Balance;
        // A balance of 123 hundredths shows as "1.23元".
        Assert.Equal(first / 100f + "元", Text(Reward + "/redNum"));
        Assert.Equal("当前余额: " + first / 100f + "元", Text(Reward + "/myTotalRedNum"));
        Assert.True(Find(Reward + "/againBtn"));
        Assert.Null(Find(Reward + "/goOnBtn"));

        // The extra draw pays again and swaps the again button for the go-on button.
        Click(Reward + "/againBtn");
        Wait(() => Me.Balance > first && Find(Reward + "/goOnBtn"));
        Assert.Null(Find(Reward + "/againBtn"));
        Assert.Equal("当前余额: " + Me.Balance / 100f + "元", Text(Reward + "/myTotalRedNum"));
        Assert.Equal(Me.Balance / 100f, RedData.GetInstance().GetRedNum());

        Object.Destroy(Find(Reward));
        Frames(1);
        RedData.GetInstance().SetRedNum(1);
    }

    [Fact]
    public void ClosingKeepsTheEnvelopeTheCoinWobblesAndReopensIt()
    {
        StartSecondLogin();
        int before = Me.Balance;
        // The second-login envelope can be closed without drawing: the popup goes, and the coin
        // shows getNow with its icon turned.
        Click(Surprise + "/content/bg/closeBtn");
        Engine.Seconds(0.7f);
        Assert.Null(Find(Surprise));
        Assert.True(Find("Canvas/UIRedCoin/getNow"));
        Assert.NotEqual(0, Find("Canvas/UIRedCoin/icon").transform.localRotation.eulerAngles.z);

        // Clicking the coin reopens the same envelope and resets the coin, and drawing it then
        // pays.
        Click("Canvas/UIRedCoin");
        Assert.True(Find(Surprise + "/content/bg"));
        Assert.Null(Find("Canvas/UIRedCoin/getNow"));
        Assert.Equal(0, Find("Canvas/UIRedCoin/icon").transform.localRotation.eulerAngles.z);
        Click(Surprise + "/content/bg/openBtn");
        Wait(() => Find(Reward));
        Assert.True(Me.Balance > before);
    }

    [Fact]
    public void TheCoinCapsTheBalanceAndTheAmountPopupTellsTheWithdrawRule()
    {
        StartLoggedIn();
        RedData.GetInstance().ClearHaveRed();
        Me.Balance = 150000;
        RedRequest.ReqRedAsset();
        // A balance of 150000 hundredths is 1500 yuan; the coin label stops at 999.99 while the
        // amount popup shows the full 1500.
        Wait(() => Text("Canvas/UIRedCoin/num") == "999.99元");
        Click("Canvas/UIRedCoin");
        Assert.Equal("1500元", Text("Canvas/UIRedAmount(Clone)/bg/redNum"));
        Click("Canvas/UIRedAmount(Clone)/bg/tiXianBtn");
        Assert.Equal("余额满100元可提现", Text("Canvas/CommonNotice(Clone)/content"));
        Click("Canvas/UIRedAmount(Clone)/bg/closeBtn");
        Engine.Seconds(0.5f);
        Assert.Null(Find("Canvas/UIRedAmount(Clone)"));
    }

    [Fact]
    public void NoticesToastsAndTheSuperAwardView()
    {
        Start();
        int called = 0;
        // Between the two notices the callback runs once, and the second, opened with true, has no
        // close button.
        CasualOpenPop.OpenCommonNotice("a", () => called++);
        Click("Canvas/CommonNotice(Clone)/closeBtn");
        CasualOpenPop.OpenCommonNotice("b", () => called++, true);
        Assert.Null(Find("Canvas/CommonNotice(Clone)/closeBtn"));
        Click("Canvas/CommonNotice(Clone)/okBtn");
        Frames(1);
        Assert.Equal(1, called);
        Assert.Null(Find("Canvas/CommonNotice(Clone)"));

        CasualOpenPop.OpenToast("hello");
        // The toast is shown after one second and gone after two.
        Engine.Seconds(1);
        Assert.True(Shows("hello"));
        Engine.Seconds(1);
        Assert.False(Shows("hello"));
        CasualOpenPop.OpenToast("paused");
        Frames(2);
        // While the application is paused the toast stays; it is gone a frame after resuming.
        Engine.Broadcast("OnApplicationPause", true);
        Frames(1);
        Assert.True(Shows("paused"));
        Engine.Broadcast("OnApplicationPause", false);
        Frames(1);
        Assert.False(Shows("paused"));

        Click("Canvas/SuperAward");
        Assert.Equal("大奖赛", Text("Canvas/SpuerAwardView(Clone)/content"));
        Click("Canvas/SpuerAwardView(Clone)/okBtn");
        Assert.Null(Find("Canvas/SpuerAwardView(Clone)"));
    }

    [Fact]
    public void RemindersComeAgainOnceAMinuteHasPassed()
    {
        StartLoggedIn();
        Wait(() => Find("Canvas/CommonToast(Clone)"));
        Assert.Equal("您有一个红包待领取", Text("Canvas/CommonToast(Clone)/content"));
        Engine.Seconds(3);
        Assert.Null(Find("Canvas/CommonToast(Clone)"));
        // Moving the last tip time back 61 seconds lets the next reminder come within a second.
        PsNoticeReminders.tipTime -= 61;
        Engine.Seconds(1);
        Wait(() => Find("Canvas/CommonToast(Clone)"));
    }

    [Theory]
    [InlineData(1080, 1280, false, 1f, 1f)]
    [InlineData(1080, 1280, true, 1.5f, 1f)]
    public void ScaleSuitScalesByTheCanvasReference(float width, float height, bool allScale, float x, float y)
    {
        Start();
        Find("Canvas").GetComponent<CanvasScaler>().referenceResolution = new Vector2(width, height);
        typeof(ScaleSuit).GetField("isAllScale", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(Find("CasualLoading").GetComponent<ScaleSuit>(), allScale);
        Frames(1);
        // With the default 720 x 1280 screen, the expected scales match reference over screen size
        // per axis: 1080 / 720 = 1.5 and 1280 / 1280 = 1; without full scaling both stay 1.
        Assert.Equal(new Vector3(x, y, 1), Find("CasualLoading").transform.localScale);
    }
}
