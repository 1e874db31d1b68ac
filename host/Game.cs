// The start of the game: plays Unity's part. It sets up what scenes 0 to 4 hold, loads scene 0, runs
// frames, and turns typed commands into the taps and button clicks they stand for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// LoopSeconds is one full turn and LoopRadius its radius: at half time the angle is π and 1 −
    /// cos π = 2, so TargetFollow rises 40 units above its entry point.
    /// </summary>
    const float LoopRadius = 20, LoopSeconds = 1.5f;

    /// <summary>Every object the scenes made, by name (the last of a name wins).</summary>
    public readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    /// <summary>
    /// Default parent for Make. Scene points it at each new scene's root before build runs, so that
    /// scene's objects sit under that root.
    /// </summary>
    Transform root;

    /// <summary>
    /// Scenes 1 to 4 are only registered here, as builders the scene manager calls when each one
    /// loads; only scene 0, holding a Loader, is loaded directly. The named dictionary is shared
    /// across scenes, and Managers looks up World's MainCamera, so scene 1 must be built before
    /// scene 3. Engine.Run takes seconds, as Wait shows.
    /// </summary>
    public Game()
    {
        Engine.Reset();
        SceneManager.Register(0, () => new GameObject("Loader").AddComponent<Loader>());
        SceneManager.Register(1, () => Scene(World));
        SceneManager.Register(2, () => Scene(Interface));
        SceneManager.Register(3, () => Scene(Managers));
        SceneManager.Register(4, () => Scene(Course));
        SceneManager.LoadScene(0);
        Engine.Run(1);
    }

    /// <summary>Builds a scene under an inactive root, then wakes it, as loading a scene file does.</summary>
    void Scene(Action build)
    {
        GameObject scene = new GameObject("Scene");
        // While the root is inactive, the components that build adds don't wake, so Set and Fill
        // finish every reference before any Awake runs on SetActive(true).
        scene.SetActive(false);
        root = scene.transform;
        build();
        scene.SetActive(true);
    }

    /// <summary>
    /// A later object with the same name replaces the earlier entry in named. A null parent means
    /// the current scene root.
    /// </summary>
    GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent ?? root);
        go.transform.position = position;
        named[name] = go;
        return go;
    }

    /// <summary>
    /// Walks from the runtime type up through its base types, because DeclaredOnly sees only the
    /// fields each type declares itself. When no field has the name, the auto-property's backing
    /// field is tried, so properties with private setters can be written too. Throws
    /// ArgumentException with the field name if nothing in the chain matches.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? t.GetField($"<{field}>k__BackingField", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(field);
    }

    /// <summary>Gives each serialized reference still unset an object of its own under parent.</summary>
    void Fill(object target, Transform parent)
    {
        // Walks only types from the assembly holding UIManager, so base types from other
        // assemblies are skipped. A field is left alone when it is already set, or when it is
        // neither public nor marked SerializeField, so anything Set beforehand survives.
        // Value-type fields box to non-null values and are never filled.
        for (Type t = target.GetType(); t != null && t.Assembly == typeof(UIManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    continue;
                // A backing field such as <crown>k__BackingField becomes crown, the name its new
                // object gets.
                string name = f.Name.Replace("<", "").Replace(">k__BackingField", "");
                // Only four kinds are filled: curves get a straight 0-to-1 ramp, and sprites get
                // an empty sprite named after the field. GameObjects and components get a new
                // child of parent. Other reference fields, such as lists, stay null.
                if (f.FieldType == typeof(AnimationCurve))
                    f.SetValue(target, AnimationCurve.Linear(0, 0, 1, 1));
                else if (f.FieldType == typeof(Sprite))
                    f.SetValue(target, new Sprite { name = name });
                else if (f.FieldType == typeof(GameObject))
                    f.SetValue(target, Make(name, parent));
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Add(Make(name, parent), f.FieldType));
            }
    }

    Component Add(GameObject go, Type type)
    {
        if (type == typeof(Transform))
            return go.transform;
        // The type is known only at run time, so the generic AddComponent is built by reflection.
        // A MonoBehaviour result is filled in turn, so Fill and Add recurse, and each level's
        // objects are made under the component that needs them.
        Component c = (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        if (c is MonoBehaviour)
            Fill(c, go.transform);
        return c;
    }

    T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Every racer gets this tag and a 1×2×1 box at (x, 0, 0), plus an inactive '&lt;name&gt;
    /// crown' child that its crown field is Set to.
    /// </summary>
    GameObject Racer(string name, float x)
    {
        GameObject go = Make(name, null, new Vector3(x, 0, 0));
        go.tag = "CollideGripAndCoin";
        go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        Make(name + " crown", go.transform).SetActive(false);
        return go;
    }

    void World()
    {
        MainCharacter player = Racer("Player", 0).AddComponent<MainCharacter>();
        Set(player, "crown", named["Player crown"]);
        // Crown is Set before Fill, so Fill keeps it and fills only the references still missing.
        Fill(player, player.transform);
        // Three AIs with their own speeds: one takes the ring's boost, one hits the obstacles.
        (float runSpeed, Vector3 jumpVelocity, bool takeBoosts, bool collideWithObstacles)[] ais =
            { (6f, new Vector3(0, 24, 36), true, false), (28f, new Vector3(0, 8, 40), false, true), (35f, new Vector3(0, 22, 45), false, false) };
        // The AIs are named AI 1 to AI 3, all at x 0. runSpeed and jumpVelocity are protected, so
        // they go through Set. With the default 30-unit run-up, AI 1 at speed 6 runs for 5 seconds
        // before jumping.
        for (int i = 0; i < ais.Length; i++)
        {
            GameObject go = Racer("AI " + (i + 1), 0);
            Label("AI " + (i + 1) + " rank", go.transform).gameObject.SetActive(false);
            AI ai = go.AddComponent<AI>();
            Set(ai, "crown", named[go.name + " crown"]);
            Set(ai, "runSpeed", ais[i].runSpeed);
            Set(ai, "jumpVelocity", ais[i].jumpVelocity);
            ai.takeBoosts = ais[i].takeBoosts;
            ai.collideWithObstacles = ais[i].collideWithObstacles;
        }

        GameObject gameplayCamera = Make("Gameplay Camera");
        // The camera is tagged MainCamera, while the follow script sits on a separate object named
        // MainCamera, the name Managers looks up.
        gameplayCamera.tag = "MainCamera";
        Camera cam = gameplayCamera.AddComponent<Camera>();
        MainCamera follow = Make("MainCamera").AddComponent<MainCamera>();
        Set(follow, "target", player.transform);
        Set(follow, "cam", cam);
        Set(follow, "baseTransform", Make("Camera Base", null, new Vector3(0, 6, -16)).transform);
        Set(follow, "zoomTransform", Make("Camera Zoom", null, new Vector3(0, 3, -9)).transform);
        Set(follow, "smoothTime", 0.3f);
        Fill(follow, follow.transform);
        SC_CinematicCamera cinematic = Make("CinematicCamera").AddComponent<SC_CinematicCamera>();
        cinematic.t_target = player.transform;
        cinematic.cam_gameplay = cam;
        Fill(cinematic, cinematic.transform);
    }

    void Interface()
    {
        UIManager ui = Make("UIManager").AddComponent<UIManager>();
        Transform t = ui.transform;
        foreach (string screen in "startScreen endScreen t_HudScreen coin_global_hud parametersScreens PopUpNotationScreen t_placement t_jump t_coins".Split(' '))
            Set(ui, screen, Make(screen, t).transform);
        GameObject doubleCoin = Make("btnDoubleCoin", named["startScreen"].transform);
        Set(ui, "btnDoubleCoin", doubleCoin.AddComponent<Image>());
        doubleCoin.AddComponent<Button>();
        // Add is used rather than AddComponent, so the script's own serialized references get
        // filled under the button.
        Set(ui, "StartDoubleGain", Add<StartScreenDoubleCoinGain>(doubleCoin));
        Set(ui, "txtTimer", Label("txtTimer", doubleCoin.transform, "10:00"));
        Set(ui, "LogoWatchBtn", Make("LogoWatchBtn", doubleCoin.transform).transform);
        GameObject multiply = Make("btnMultiply", named["endScreen"].transform);
        Add<MultiplyCoinEarn>(multiply);
        Set(ui, "btnMultiply", multiply.transform);
        Set(ui, "txt_coinMultiplyBtn", Label("txt_coinMultiplyBtn", multiply.transform));
        Set(ui, "collectButton", Make("collectButton", named["endScreen"].transform).transform);
        Label("collectButton label", named["collectButton"].transform);
        ui.txt_WheelCountStartScreen = Label("txt_WheelCountStartScreen", Make("wheel", named["startScreen"].transform).transform);
        ui.go_recordLine = Make("go_recordLine", t);
        Label("record", ui.go_recordLine.transform);
        ui.go_cur_long_jump = Make("go_cur_long_jump", t);
        Label("current jump", ui.go_cur_long_jump.transform);
        WinLossColors colors = ScriptableObject.CreateInstance<WinLossColors>();
        Fill(colors, t);
        Set(ui, "winLossColors", colors);
        // Fill comes after every Set above, so it creates only the UI references still missing,
        // each as a child of the UIManager.
        Fill(ui, t);
        // Where each screen's elements sit, as the scene lays them out.
        foreach (string group in new[] {
            "startScreen: txt_RaceStartScreen go_removeAdsButton",
            "endScreen: txt_end img_end LogoInstagram LogoFacebook t_share t_placementInitial t_jumpInitial t_coinsInitial t_shareInitial t_placement t_jump t_coins",
            "t_coins: txt_coincollected Img_coincollected",
            "t_HudScreen: txt_currentLevel txt_nextLevel LevelProgression DrapeauProgression StartPos EndPos coin_follow",
            "coin_global_hud: txt_hud_coinsCount Img_hud_coinsCount",
            "parametersScreens: toggleSound toggleVibration go_restorePurchaseButton go_privacyPolicyButton" })
        {
            // Each entry is 'parent: children'; the leading space after the colon is dropped by
            // RemoveEmptyEntries. 't_coins: txt_coincollected Img_coincollected' moves those two
            // under t_coins. Each name must already be in named, or the lookup throws.
            string[] parts = group.Split(':');
            foreach (string child in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                named[child].transform.SetParent(named[parts[0]].transform);
        }
        named["EndPos"].transform.position = new Vector3(100, 0, 0);
        Label("tap", named["_tapToPlay"].transform, "TAP TO PLAY");
        // Hidden objects and their children fail Click's activeInHierarchy test until code shows
        // them.
        foreach (string hidden in "_tapToPlay overlayAlphaColor txt_amount PopUpNotationScreen parametersScreens t_HudScreen".Split(' '))
            named[hidden].SetActive(false);

        // Add fills PlayerRank's txt_rank with a Text child named txt_rank, which Wait reads the
        // rank from.
        Add<PlayerRank>(Make("PlayerRank", named["t_HudScreen"].transform));
        Add<CoinAnimation>(Make("CoinAnimation", named["endScreen"].transform));
        // CoinAnimation's img_coin, made by Fill, starts hidden; FlyToCoinsCount shows it only
        // while it flies.
        named["img_coin"].SetActive(false);
        Add<SC_ShopScreen>(Make("ShopScreen", named["startScreen"].transform));
    }

    void Managers()
    {
        GameManager manager = Make("GameManager").AddComponent<GameManager>();
        Set(manager, "mainCamera", named["MainCamera"].GetComponent<MainCamera>());
        Make("Rankings").AddComponent<Rankings>();
        Make("AdManager").AddComponent<AdManager>();
        Make("AdActionManager").AddComponent<AdActionManager>();
        SC_SoundManager sound = Make("SoundManager").AddComponent<SC_SoundManager>();
        // The clips are Set by hand because Fill leaves list fields null.
        Set(sound, "clips", new List<AudioClip> { new AudioClip { name = "bounce" }, new AudioClip { name = "button" } });
        Fill(sound, sound.transform);
        PatternManager patterns = Make("PatternManager").AddComponent<PatternManager>();
        patterns.patterns = new Patterns();
        // Patterns is a plain object, so it is filled with the PatternManager's transform as
        // parent. Its level Transforms exist only after this call, and each then gets children
        // such as 'easy pattern 2'.
        Fill(patterns.patterns, patterns.transform);
        foreach (Transform level in new[] { patterns.patterns.veryEasy, patterns.patterns.easy, patterns.patterns.medium, patterns.patterns.mediumHard, patterns.patterns.hard })
            for (int i = 1; i <= 3; i++)
                Make(level.name + " pattern " + i, level);
    }

    void Course()
    {
        Make("RunUp", null, new Vector3(0, -0.5f, 15));
        // The end line sits at y −20, z 700, which Racer.Land checks: a landing at z 720 finishes,
        // while one at z 650 dies.
        Make("EndLevel", null, new Vector3(0, -20, 700)).AddComponent<EndLevel>();

        Ring ring = Make("Ring", null, new Vector3(0, 5, 60)).AddComponent<Ring>();
        ring.gameObject.AddComponent<Animator>();
        GameObject ringTrigger = Make("Ring Trigger", ring.transform, ring.transform.position);
        // The ring's trigger is a child box centred on the ring: 10 wide, 14 high and 4 deep.
        Trigger(ringTrigger, new Vector3(10, 14, 4));
        Set(ring, "collider", ringTrigger.AddComponent<Trigger>());

        // A low wall facing the racers: a player who jumps in time passes over it.
        GameObject obstacle = Make("Obstacle", null, new Vector3(0, -10, 56));
        obstacle.transform.rotation = Quaternion.Euler(-90, 0, 0);
        obstacle.AddComponent<Animator>();
        Trigger(obstacle, new Vector3(10, 20, 1));
        Make("Obstacle Mesh", obstacle.transform).AddComponent<MeshRenderer>();
        Set(obstacle.AddComponent<Obstacle>(), "visualObstacles", new List<GameObject> { named["Obstacle Mesh"] });

        // A tall block past the end line that ends the long jump.
        GameObject obstacleLong = Make("ObstacleLong", null, new Vector3(0, 5, 780));
        Trigger(obstacleLong, new Vector3(10, 50, 40));
        obstacleLong.AddComponent<ObstacleLong>();

        GameObject looping = Make("Looping", null, new Vector3(0, 160, 240));
        Trigger(looping, new Vector3(20, 20, 10));
        loopingManager loop = looping.AddComponent<loopingManager>();
        // TargetFollow starts at the loop's position, which PlayLoop takes as the circle's entry
        // point.
        loop.TargetFollow = Make("TargetFollow", looping.transform, looping.transform.position).transform;
        // The loop's animation clip: TargetFollow goes round the curve, then its event detaches the player.
        looping.AddComponent<Animator>().Triggered += trigger =>
        {
            // Only the 'looping' trigger starts the circle, run as a coroutine on the
            // loopingManager so it spans frames.
            if (trigger == "looping")
                loop.StartCoroutine(PlayLoop(loop));
        };

        Make("MovingCoins", null, new Vector3(0, 10, 90)).AddComponent<MovingCoins>();
    }

    static void Trigger(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
    }

    static IEnumerator PlayLoop(loopingManager loop)
    {
        Transform target = loop.TargetFollow;
        Vector3 entry = target.position;
        // Uses scaled time. At t 0.375 the angle is π/2 and the offset is (0, 20, 20); at t 0.75
        // the offset is (0, 40, 0).
        for (float t = 0; t < LoopSeconds; t += Time.deltaTime)
        {
            float angle = 2 * MathF.PI * t / LoopSeconds;
            target.position = entry + new Vector3(0, LoopRadius * (1 - MathF.Cos(angle)), LoopRadius * MathF.Sin(angle));
            yield return null;
        }
        // The last step stops short of a full turn, so the target is put back exactly at the entry
        // before the player is detached.
        target.position = entry;
        loop.detachPlayer();
    }

    /// <summary>Runs one typed command; false once the game should end.</summary>
    public bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only the first two words count; missing words become empty strings.
        string command = words.FirstOrDefault() ?? "", arg = words.Length > 1 ? words[1] : "";
        UIManager ui = UIManager.Instance;
        // A case whose when-guard fails falls to default, so 'wait x' or 'sound maybe' prints
        // Unknown command.
        switch (command)
        {
            case "": break;
            case "quit": return false;
            case "play":
                if (Click("startScreen"))
                {
                    ui.OnClickPlayButtonSound();
                    ui.StartGame();
                }
                break;
            case "tap":
                Engine.Tap();
                Engine.Frame();
                break;
            case "wait" when float.TryParse(arg, out float seconds):
                Wait(seconds);
                break;
            case "collect":
                if (Click("collectButton"))
                    ui.ClickCollect();
                break;
            case "multiply":
                if (Click("btnMultiply"))
                    named["btnMultiply"].GetComponent<MultiplyCoinEarn>().OnClickMultiply();
                // The frame runs even when the click is refused.
                Engine.Frame();
                break;
            case "double":
                if (Click("btnDoubleCoin"))
                    ui.StartDoubleGain.OnClickDoubleCoin();
                Engine.Frame();
                break;
            case "settings" when arg == "open" || arg == "close":
                ui.DisplayParameters(arg == "open");
                break;
            case "sound" when arg == "on" || arg == "off":
                named["toggleSound"].GetComponent<Toggle>().isOn = arg == "on";
                ui.EnableSound(arg == "on");
                break;
            case "vibration" when arg == "on" || arg == "off":
                named["toggleVibration"].GetComponent<Toggle>().isOn = arg == "on";
                ui.EnableVibration(arg == "on");
                break;
            case "rate": ui.OpenRateTheGame(); break;
            case "facebook": ui.OnclickOpenFacebookPage(); break;
            case "instagram": ui.OnclickOpenInstagramPage(); break;
            case "privacy": ui.OnclickShowPrivacySettings(); break;
            case "share": ui.OnClickShare(); break;
            case "screen": Console.Write(Screen()); break;
            default:
                Console.WriteLine("Unknown command: " + line.Trim());
                break;
        }
        return true;
    }

    /// <summary>A button can be clicked only while it shows and is enabled.</summary>
    bool Click(string button)
    {
        // Objects without a Button, such as startScreen or collectButton, count as enabled. A name
        // missing from named throws.
        if (named[button].activeInHierarchy && (named[button].GetComponent<Button>()?.enabled ?? true))
            return true;
        Console.WriteLine(button + " can't be clicked now");
        return false;
    }

    /// <summary>Runs frames; during a race, a line a second tells where the player is.</summary>
    void Wait(float seconds)
    {
        // Runs in steps of at most one second: 'wait 2.5' runs 1, 1 and 0.5. The 0.001 margin
        // keeps float drift from adding a near-empty step. Zero or negative waits run nothing.
        for (float waited = 0; waited < seconds - 0.001f; waited += 1)
        {
            Engine.Run(Math.Min(1, seconds - waited));
            if (AdManager.b_IsInGame)
                Console.WriteLine($"[race] player at {MainCharacter.Instance.transform.position}, {named["txt_rank"].GetComponent<Text>().text}");
        }
    }

    /// <summary>What the screen shows: the active texts by object name, the active images, the active toggles.</summary>
    public string Screen()
    {
        string shown = "";
        // Texts are listed only when enabled; images and toggles are listed whether enabled or
        // not.
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
            shown += $"{text.name}: {text.text}\n";
        foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
            shown += $"{image.name}: image {image.sprite?.name ?? "-"}, fill {image.fillAmount:0.00}, {image.color}\n";
        foreach (Toggle toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
            shown += $"{toggle.name}: {(toggle.isOn ? "on" : "off")}\n";
        return shown;
    }
}
