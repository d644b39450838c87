// The start program, in place of the engine's player and the native app: reads the settings, starts
// the game-server stand-in on loopback unless a server address is given, builds the one scene the
// code expects, hands in the native stand-in, points Request at the server, starts the guest login
// and runs frames, taking typed commands (see Program.Help).
using System;
using System.IO;
using System.Linq;
using Casual;
using FruitSwipeMatch3Kit;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public static GameServer Server;
    public static NativeStub Native;

    /// Starts the game as the app would; the settings are those of player.json.
    public static void Start(JObject settings)
    {
        Engine.Reset();
        // The size is assigned here, which Unity's Screen does not allow: there Screen.width and
        // Screen.height are read-only.
        Screen.width = (int)settings["screen"][0];
        Screen.height = (int)settings["screen"][1];
        // Unity's PlayerPrefs has no Open call; this stub lets the settings choose the store.
        PlayerPrefs.Open((string)settings["prefs"]);
        string server = (string)settings["server"];
        if (string.IsNullOrEmpty(server))
        {
            Server?.Stop();
            Server = new GameServer((int?)settings["tokenSeconds"] ?? 7200);
            Server.Start();
            server = Server.BaseUrl;
        }
        Native = new NativeStub();
        BuildScene(server);
        Native.HandOver((JObject)settings["device"]);
        VisitorLogin.ReqVisitorLogin();
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// Adds a component and sets its serialized fields by name.
    static T Add<T>(GameObject go, params (string name, object value)[] fields) where T : Component => (T)Add(go, typeof(T), fields);

    static Component Add(GameObject go, Type type, params (string name, object value)[] fields)
    {
        var c = go.AddComponent(type);
        foreach (var (name, value) in fields) Set(c, name, value);
        return c;
    }

    static void Set(object c, string name, object value)
    {
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        var t = c.GetType();
        while (t.GetField(name, flags) == null) t = t.BaseType;
        t.GetField(name, flags).SetValue(c, value);
    }

    static GameObject Label(string name, GameObject parent, string text, float x = 0, float y = 0)
    {
        var go = Obj(name, parent, x, y);
        go.AddComponent<Text>().text = text;
        return go;
    }

    /// <summary>
    /// Unity's UnityEvent has no AddPersistent; there a persistent listener naming a target and a
    /// method is set up in the editor, and code can only add runtime listeners with AddListener.
    /// </summary>
    static void Bind(GameObject button, GameObject target, string method) =>
        (button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick.AddPersistent(target, method);

    /// The scene of the game: the side game's canvas and bridges, and the game screen.
    static void BuildScene(string server)
    {
        var canvas = Obj("Canvas");
        Add<CanvasScaler>(canvas, ("referenceResolution", new Vector2(720, 1280)));

        var robButton = Obj("RedRobButton", canvas, 290, 420);
        robButton.AddComponent<UIRedRobButton>();
        Add<ClientLog>(robButton, ("businessTypeId", "redRob"), ("windowId", "Canvas"), ("signId", "RedRobButton"));
        Bind(robButton, robButton, "OpenRedRobMain");
        Bind(robButton, robButton, "Send");

        var coin = Obj("UIRedCoin", canvas, -260, -560);
        var coinIcon = Obj("icon", coin);
        coinIcon.AddComponent<Image>();
        Add<RedCoin>(coin, ("redCoinIcon", coinIcon), ("redCoinNum", Label("num", coin, "", 0, -40)), ("redGetNow", Label("getNow", coin, "领取", 0, 40)));
        Bind(coin, coin, "OnClickRedCoin");

        var superAward = Obj("SuperAward", canvas, 290, 300);
        superAward.AddComponent<SuperAward>();
        Bind(superAward, superAward, "openSuperAward");

        Obj("CasualLoading").AddComponent<ScaleSuit>();
        Obj("NativeBridge").AddComponent<NativeBridge>().Interact = Native;
        Obj("Request").AddComponent<Request>().baseUrl = server;
        Obj("DebugBridge").AddComponent<DebugBridge>();
        Obj("psnotice").AddComponent<psnotice>();

        Obj("Main Camera", null, 0, 0).AddComponent<Camera>();
        Obj("ParticlePools").AddComponent<ParticlePools>();
        Obj("Board");

        var moves = Obj("MovesCanvas");
        var banner = Obj("MovesLeftBanner", moves, 0, 560);
        Obj("AmountLabel", banner).AddComponent<TextMeshProUGUI>();
        Add<MovesCanvas>(moves, ("MovesLeftBanner", banner));

        var powerupCanvas = Obj("PowerupCanvas");
        var powerPanel = Obj("PowerPanel", powerupCanvas);
        var canvasComponent = Add<PowerupCanvas>(powerupCanvas, ("powerPanel", powerPanel.AddComponent<Button>()));
        Bind(powerPanel, powerupCanvas, "setHide");
        powerupCanvas.SetActive(false);

        var bottomBar = Obj("BottomBarCanvas");
        var widget = Obj("BuyPowerupsWidget", bottomBar, 0, -560);
        var gameScreen = Obj("GameScreen").AddComponent<GameScreen>();
        var buttons = Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>().Select(type =>
        {
            var b = Obj(type.ToString(), widget, -240 + 160 * (int)type, 0);
            var amount = Obj("Amount", b, 0, -50).AddComponent<TextMeshProUGUI>();
            var button = Add<PowerupButton>(b, ("powerupType", type), ("icon", b.AddComponent<Image>()), ("amountText", amount), ("powerupCanvas", canvasComponent));
            Bind(b, b, "OnPressed");
            return button;
        }).ToList();
        var widgetComponent = Add<BuyPowerupsWidget>(widget, ("gameScreen", gameScreen), ("boosterSprites", buttons.Select(b => new Sprite()).ToList()), ("buttons", buttons));
        // Unity's Resources class has no ComponentType call.
        Add(bottomBar, Resources.ComponentType("BottomBarCanvas"), ("Background", Obj("Background", bottomBar, 0, -600)), ("BuyPowerupsWidget", widget), ("UIRedCoin", coin));
        Set(gameScreen, "buyPowerupsWidget", widgetComponent);

        var top = Obj("TopBackgroundCanvas");
        Add<TopBackgroundCanvas>(top, ("Background", Obj("Background", top, 0, 500)), ("Girl", Obj("Girl", top, -250, 480)), ("GoalBackground", Obj("GoalBackground", top, 150, 480)));
        var goals = Obj("GoalsCanvas");
        Add<GoalsCanvas>(goals, ("GoalsWidget", Obj("GoalsWidget", goals, 150, 480)));
        var score = Obj("ScoreCanvas");
        Label("Score", score, "0", 0, 600);
        score.AddComponent<ScoreCanvas>();
    }
}

/// Stand-in for the native app and its ad and banner SDK: hands over the device data, "plays" a
/// rewarded video by calling back as the native side does, and prints the banner it would show.
public class NativeStub : Interact
{
    public readonly System.Collections.Generic.List<string> Said = new System.Collections.Generic.List<string>();

    void Say(string line)
    {
        Said.Add(line);
        Console.WriteLine("[native] " + line);
    }

    public void HandOver(JObject device) => GameObject.Find("NativeBridge").SendMessage("OnDeviceData", device.ToString());

    public void PlayVideoAd(string json)
    {
        Say("video ad " + json);
        foreach (var result in new[] { "videoClosed", "getReward" })
            GameObject.Find("NativeBridge").SendMessage("OnVideoAdCallback", new JObject { ["errorCode"] = "0", ["data"] = result }.ToString());
    }

    public void LoadBannerAd(string tid, string xpos, string ypos, string width, string height) =>
        Say($"banner shown tid={tid} x={xpos} y={ypos} w={width} h={height}");

    public void CloseBannerAd() => Say("banner hidden");
}
