using System;
using System.IO;
using System.Linq;
using Casual;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the game as the player does, each test on a fresh scene, server and PlayerPrefs.
public abstract class GameTest : IDisposable
{
    protected GameServer Server => Player.Server;
    protected GameServer.User Me => Server.Users.Single(u => u.DeviceId == "test-device");

    protected void Start(bool review = false, string project = "fruitSwipe", int width = 720, int height = 1280, string server = "", Action<string> prefs = null)
    {
        foreach (var t in new[] { typeof(RedData), typeof(RobData), typeof(LoginDataManager), typeof(NativeDataManager) })
            t.GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        RedSurprise.isShowBigRed = false;
        PsNoticeReminders.tipTime = 0;
        var prefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json");
        PlayerPrefs.Open(prefsPath);
        prefs?.Invoke(prefsPath);
        var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json")));
        settings["screen"] = new JArray(width, height);
        settings["prefs"] = prefsPath;
        settings["server"] = server;
        settings["device"]["deviceId"] = "test-device";
        settings["device"]["isInReview"] = review;
        settings["device"]["project"] = project;
        Player.Start(settings);
    }

    /// Starts and waits for the login chain to reach the red-envelope sync.
    protected void StartLoggedIn()
    {
        Start();
        Wait(() => Find("Canvas/UIRedSurprise(Clone)"));
        Frames(10);
    }

    /// Draws the first envelope, then logs the same device in again once the next one is due: that
    /// one is not new, so it opens with its close button and its open button plays the native ad.
    protected void StartSecondLogin()
    {
        StartLoggedIn();
        Server.EnvelopeSeconds = 0;
        Click("Canvas/UIRedSurprise(Clone)/content/bg/openBtn");
        Wait(() => Find("Canvas/UIRedGetReward(Clone)"));
        Start(server: Server.BaseUrl);
        Wait(() => Find("Canvas/UIRedSurprise(Clone)/content/bg/closeBtn"));
    }

    /// Runs frames until the condition holds, then one more so that new objects have started.
    protected static void Wait(Func<bool> condition)
    {
        Assert.True(Engine.Until(condition), "timed out");
        Frames(1);
    }
    protected static void Frames(int n) => Engine.Frames(n);
    protected static GameObject Find(string path) => GameObject.Find(path);

    protected static void Click(string path)
    {
        var go = Find(path);
        Assert.True(go, "no active " + path);
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
        Frames(1);
    }

    protected static bool Shows(string text) => Engine.All(true).Any(g => g.GetComponent<Text>()?.text == text);

    protected static string Text(string path) => Find(path).GetComponent<Text>().text;

    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
        Engine.Reset();
    }
}
