using System.Collections.Generic;
using System.Reflection;
using Casual;
using UnityEngine;
using Xunit;

public class NativeTests : GameTest
{
    /// Takes the native calls without answering them.
    class SilentNative : Interact
    {
        /// <summary>
        /// Each PlayVideoAd call appends its JSON, so the count tells how many ad requests reached
        /// native.
        /// </summary>
        public readonly List<string> Videos = new List<string>();
        public void PlayVideoAd(string json) => Videos.Add(json);
        public void LoadBannerAd(string tid, string xpos, string ypos, string width, string height) { }
        public void CloseBannerAd() { }
    }

    [Fact]
    public void ReviewModeHidesTheRedFeaturesAndTheAdButtonSimulatesTheAd()
    {
        Start(review: true);
        // In review mode there is no surprise popup to wait for, so the test waits on the login
        // result instead.
        Wait(() => LoginDataManager.GetInstance().getUserId() != "");
        Frames(10);
        Assert.Null(Find("Canvas/UIRedCoin"));
        Assert.Null(Find("Canvas/RedRobButton"));
        Assert.Null(Find("Canvas/SuperAward"));
        Assert.Null(Find("Canvas/UIRedSurprise(Clone)"));

        // The surprise popup can still be opened directly even with red features hidden.
        PopBridge.OpenRedPop(true);
        Frames(20);
        // onAdClose is private; the listener hides the button's parent when the simulated ad
        // closes.
        var ad = Find("Canvas/UIRedSurprise(Clone)/content/bg/openBtn").GetComponent<AdVideoButton>();
        ((UnityEngine.Events.UnityEvent)typeof(AdVideoButton).GetField("onAdClose", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ad))
            .AddListener(() => ad.transform.parent.gameObject.SetActive(false));
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Wait(() => Find("Canvas/UIRedGetReward(Clone)"));
        // The simulated ad never calls native, yet the draw still pays.
        Assert.Empty(Player.Native.Said);
        Assert.True(Me.Balance > 0);
    }

    [Fact]
    public void APressReachesTheNativeAdAndItsRewardDrawsTheEnvelope()
    {
        StartSecondLogin();
        int before = Me.Balance;
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Wait(() => Find("Canvas/UIRedGetReward(Clone)"));
        // The native ad request carries spot id "0".
        Assert.Contains(Player.Native.Said, s => s.StartsWith("video ad") && s.Contains("\"spotId\":\"0\""));
        Assert.True(Me.Balance > before);
        Frames(5);
        Assert.Null(Find("Canvas/UIRedSurprise(Clone)"));
    }

    [Fact]
    public void APlayFailAnswerRunsTheFailPathAndShowsTheToast()
    {
        StartSecondLogin();
        var native = new SilentNative();
        NativeBridge.GetObj().Interact = native;
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Assert.Single(native.Videos);
        // A playFail answer shows the load-failure toast and no reward.
        Find("NativeBridge").SendMessage("OnVideoAdCallback", "{\"errorCode\":\"0\",\"data\":\"playFail\"}");
        Frames(5);
        Assert.True(Shows("视频加载失败！"));
        Assert.Null(Find("Canvas/UIRedGetReward(Clone)"));

        // The button is turned off and on and a second passes before it is pressed again, and that
        // press reaches native a second time.
        var open = Find("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        open.SetActive(false);
        Frames(1);
        open.SetActive(true);
        Engine.Seconds(1);
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Assert.Equal(2, native.Videos.Count);
    }

    [Theory]
    [InlineData("fruitSwipe", true)]
    [InlineData("other", false)]
    public void TheDebugCallbackOpensTheDebugViewOnlyInFruitSwipe(string project, bool opens)
    {
        Start(project: project);
        Find("DebugBridge").SendMessage("OnDebugCallback");
        Frames(1);
        // The debug view opens under DebugBridge only for the fruitSwipe project.
        Assert.Equal(opens, (bool)Find("DebugBridge/FruitSwipeDebug(Clone)"));
    }
}
