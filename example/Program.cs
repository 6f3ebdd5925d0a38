// Does the engine's part for the game's scripts: builds the objects that the scene would hold (with
// no art), loads them, shows the menus as the Animator's bools say, runs frames and passes the taps
// typed on standard input, one a line, then prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StartApp;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Builds the scene by hand and drives it as a text console. Build must run before anything else,
/// and Load comes next. Then Run takes one line at a time, and Wait plays frames for it. Each
/// handled line ends with ShowMenus, so the menus Screen lists match the Animator's bools at that
/// moment.
/// </summary>
public class Scene {
    // The Animator's bools that show menus[0] to menus[3], and the menus' names.
    public static readonly string[] menuNames = { "StartMenu", "InGame", "GameOver", "ShopMenu" };

    /// <summary>
    /// Set by Build; the other methods reach the menus, Animator, audio sources and prefabs through
    /// it.
    /// </summary>
    public GameManager game;
    /// <summary>
    /// Kept in the order of the heights in Build. Run uses platforms[6] as the pickup platform, and
    /// Screen looks through all of them for pickups.
    /// </summary>
    public Plataform[] platforms;

    public static Scene Build() {
        Scene scene = new Scene();
        GameManager game = scene.game = new GameObject("GameManager").AddComponent<GameManager>();
        game.animUI = new GameObject("Canvas").AddComponent<Animator>();
        // There are five slots. Slots 0 to 3 are the menus that follow the Animator's bools. Slot
        // 4 is set below to the remove-ads button, which ShowMenus and Screen skip because they
        // look at the first four only.
        game.menus = new GameObject[5];
        for (int i = 0; i < 4; i++) {
            game.menus[i] = new GameObject(menuNames[i]);
            game.menus[i].transform.parent = game.animUI.transform;
        }

        GameObject start = game.menus[0];
        Add<Text>(start, "MoneyPanel/MoneyText");
        Add<Text>(start, "RecordsPanel/NormalPanel/NormalText");
        Add<Text>(start, "RecordsPanel/HardPanel/HardText");
        Add<Text>(start, "RecordsPanel/HardcorePanel/HardcoreText");
        foreach (string name in new[] { "NormalDificulty", "HardDificulty", "HardcoreDificulty" }) {
            Add<Mask>(start, "DificultyPanel/" + name);
        }
        foreach (string name in new[] { "NormalGlow", "HardGlow", "HCGlow" }) {
            Add<RawImage>(start, "DificultyPanel/" + name);
        }
        game.menus[4] = Add<Button>(start, "RemoveAdsButton").gameObject;

        GameObject inGame = game.menus[1];
        Add<Image>(inGame, "PowersPanel/TimeFiller");
        // The panel is hidden only after its child is added, so the child still exists. Screen
        // prints the panel as a single "hidden" line and does not descend into it.
        inGame.transform.FindChild("PowersPanel").gameObject.SetActive(false);
        Add<Text>(inGame, "ScorePanel/ScoreText");
        Add<Text>(inGame, "LifePanel/LifeText");
        Add<Button>(inGame, "LeftButton");
        Add<Button>(inGame, "RightButton");

        GameObject gameOver = game.menus[2];
        Add<Text>(gameOver, "StatsPanel/GameOverText");
        Add<Text>(gameOver, "StatsPanel/EndScoreText");
        // The text is set in advance and the object is hidden. Once a script activates it, Screen
        // prints GameOver/StatsPanel/NewRecordText: "New record!".
        Text newRecord = Add<Text>(gameOver, "StatsPanel/NewRecordText");
        newRecord.text = "New record!";
        newRecord.gameObject.SetActive(false);
        Add<Text>(gameOver, "StatsPanel/MoneyPanel/MoneyText");

        GameObject shop = game.menus[3];
        Add<Text>(shop, "MoneyPanel/MoneyText");
        // Makes twelve shop buttons with the same parts. Screen folds each button's parts into the
        // button's own line. ColorImg and Select start disabled, and every price text starts as
        // "200".
        for (int i = 0; i < 12; i++) {
            string button = "ShopItemPanel/Viewport/Content/Button (" + i + ")";
            Add<Button>(shop, button);
            Add<Image>(shop, button + "/HiddenImg");
            Add<Image>(shop, button + "/ColorImg").enabled = false;
            Add<Image>(shop, button + "/Gaveta");
            Add<Text>(shop, button + "/Gaveta/Text").text = "200";
            Add<Image>(shop, button + "/Select").enabled = false;
        }

        // The ball and the score counter start inactive. Load only reaches behaviours on objects
        // active in the hierarchy, so these two get no Awake or Start there.
        game.player = new GameObject("Ball");
        game.player.AddComponent<Ball>();
        game.player.SetActive(false);
        game.scoreCounter = new GameObject("ScoreCounter");
        game.scoreCounter.AddComponent<ScoreCounter>();
        game.scoreCounter.SetActive(false);
        new GameObject("Spawn").AddComponent<Spawn>();
        new GameObject("LeftWall").AddComponent<Walls>();
        new GameObject("RightWall").AddComponent<Walls>();
        new GameObject("Store").AddComponent<IAPButton>();

        // Above the middle of the screen, just below the respawn band, in it (one spiked), and
        // below the screen (one spiked), where pickups spawn.
        float[] heights = { 1f, -6f, -2f, -3f, -4.5f, -9f, -10.5f, -12f, -13.5f };
        scene.platforms = new Plataform[heights.Length];
        for (int i = 0; i < heights.Length; i++) {
            GameObject platform = new GameObject("Platform");
            // The x position cycles through -1, 0 and 1 by index. For example, i = 4 gives 4 % 3 -
            // 1 = 0, so the platform at -4.5 sits in the middle. The spiked ones are i = 2 at (1,
            // -2) and i = 5 at (1, -9).
            platform.transform.position = new Vector3(i % 3 - 1, heights[i], 1.5f);
            platform.transform.localScale = new Vector3(2, 0.5f, 1);
            scene.platforms[i] = platform.AddComponent<Plataform>();
            scene.platforms[i].spiked = i == 2 || i == 5;
        }

        // These are bare named objects. Instantiate names a copy after its source plus "(Clone)",
        // so Screen spots a pickup on a platform by this name prefix.
        game.pickUps = Prefabs("PointPickup", "CoinPickup", "PowerPickup");
        game.fxParticles = Prefabs("DeathFx", "RespawnFx", "GameOverFx", "LifeFx", "CoinFx");
        game.audio = new[] { new GameObject("Sfx").AddComponent<AudioSource>(), new GameObject("Music").AddComponent<AudioSource>() };
        // Each clip is named after its sound, so Screen's "sounds:" line prints these names.
        game.sounds = new[] { "click", "respawn", "death", "coin", "life", "slow" }.Select(n => new AudioClip(n)).ToArray();
        game.musics = new[] { new AudioClip("Music0"), new AudioClip("Music1") };
        return scene;
    }

    // Finds or makes each object on the path below root, and adds a T to the last.
    private static T Add<T>(GameObject root, string path) where T : Component, new() {
        Transform node = root.transform;
        foreach (string name in path.Split('/')) {
            Transform child = node.FindChild(name);
            if (child == null) {
                child = new GameObject(name).transform;
                child.parent = node;
            }
            node = child;
        }
        return node.gameObject.AddComponent<T>();
    }

    private static GameObject[] Prefabs(params string[] names) {
        return names.Select(n => new GameObject(n)).ToArray();
    }

    public void Load() {
        // Awake and Start are sent here and not in Build, so every object must exist by now.
        // ShowMenus then reflects whatever bools the scripts set while starting.
        EngineLoop.Load();
        ShowMenus();
    }

    public void ShowMenus() {
        for (int i = 0; i < 4; i++) {
            // A bool that was never set reads as false, so each menu stays hidden until a script
            // sets its bool.
            game.menus[i].SetActive(game.animUI.GetBool(menuNames[i]));
        }
    }

    // Runs the given seconds of frames at 60 a second.
    public void Wait(float seconds) {
        // Time is rounded to whole frames. For example, "wait 0.5" gives 30 frames of 1/60 s,
        // "wait 0.01" gives 0.6, which rounds to 1 frame, and zero or a negative time runs none.
        double frames = Math.Round(seconds * 60);
        for (int i = 0; i < frames; i++) {
            EngineLoop.Frame(1f / 60);
        }
    }

    // Passes one typed line on to the game; false when the line is not known.
    public bool Run(string line) {
        // Empty entries are dropped, so "  wait   2" still reads as wait and 2. An empty line
        // falls to the default case. "difficulty", "buy" and "wait" need a second word; without
        // one, or with one that is not a number, the parse throws and Main prints an error line.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A pickup on a platform passes that platform as the effect's parent.
        Transform pickupPlatform = platforms[6].transform;
        switch (words.Length > 0 ? words[0] : "") {
            case "start": game.TapStart(); break;
            case "menu": game.MainUI(); break;
            case "difficulty": game.SetDificuldade(int.Parse(words[1])); break;
            case "shop": game.TapShop(0); break;
            case "back": game.TapShop(1); break;
            case "buy": game.PurchaseColor(int.Parse(words[1])); break;
            case "leaderboards": game.ShowLeaderboards(); break;
            case "left": game.MoveButton(-1); break;
            case "right": game.MoveButton(1); break;
            case "release": game.MoveButton(0); break;
            case "point":
                // "point" alone adds one score, and "point 3" calls AddScore three times. The
                // bound is parsed again at each check of the loop.
                for (int i = 0; i < (words.Length > 1 ? int.Parse(words[1]) : 1); i++) {
                    game.AddScore();
                }
                break;
            case "life": game.ExtraLives(1, pickupPlatform); break;
            case "coin": game.AddCoins(1, pickupPlatform); break;
            case "power": game.SlowMo(true); break;
            case "die": game.KillPlayer(); break;
            // The invariant culture makes "wait 0.5" read the same under any machine locale.
            case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            default: return false;
        }
        // Runs only for handled lines, so a menu change made by the game shows in the very next
        // Screen.
        ShowMenus();
        return true;
    }

    // What the player would see and hear since the last call.
    public string Screen() {
        List<string> lines = new List<string>();
        // Take(4) leaves out menus[4], the remove-ads button, which already appears inside the
        // start menu's listing.
        foreach (GameObject menu in game.menus.Take(4).Where(m => m.activeSelf)) {
            lines.Add("menu: " + menu.name);
            Describe(menu.transform, menu.name + "/", lines);
        }
        Transform ball = game.player.transform;
        lines.Add(game.player.activeSelf ? "ball: at " + Show(ball.position) : "ball: hidden");
        if (game.scoreCounter.activeSelf) {
            bool on = game.scoreCounter.GetComponent<ScoreCounter>().enabled;
            lines.Add("score counter: at y " + Show(game.scoreCounter.transform.position.y) + (on ? ", on" : ", off"));
        }
        foreach (Plataform platform in platforms) {
            for (int i = 0; i < platform.transform.childCount; i++) {
                string name = platform.transform.GetChild(i).gameObject.name;
                // Only children whose names start with a pickup prefab's name count, such as
                // "CoinPickup(Clone)". Effect clones such as "CoinFx(Clone)" match no prefix and
                // are left out.
                if (game.pickUps.Any(p => name.StartsWith(p.name))) {
                    lines.Add("pickup: " + name + " on the platform at " + Show(platform.transform.position));
                }
            }
        }
        lines.Add("time scale: " + Show(Time.timeScale));
        AudioSource music = game.audio[1];
        if (music.clip != null) {
            lines.Add("music: " + music.clip.name + (music.isPlaying ? " playing" : " stopped") + ", pitch " + Show(music.pitch));
        }
        // Sounds here and triggers below are cleared once printed, so each Screen shows only what
        // happened since the previous one.
        if (game.audio[0].oneShots.Count > 0) {
            lines.Add("sounds: " + string.Join(", ", game.audio[0].oneShots.Select(c => c.name)));
            game.audio[0].oneShots.Clear();
        }
        if (game.animUI.triggers.Count > 0) {
            lines.Add("animator trigger: " + string.Join(", ", game.animUI.triggers));
            game.animUI.triggers.Clear();
        }
        lines.Add("banner: " + (StartAppWrapper.checkIfBannerExists(StartAppWrapper.BannerPosition.BOTTOM) ? "bottom" : "none"));
        lines.Add("video ads shown: " + Advertisement.shown);
        if (game.GetMovin() != 0) {
            lines.Add("steering: " + game.GetMovin());
        }
        // The trailing newline lets Main print with Console.Write and still start the next echoed
        // line on its own line.
        return string.Join(Environment.NewLine, lines) + Environment.NewLine;
    }

    // A line for each UI element below parent; a button's parts share its line.
    private static void Describe(Transform parent, string path, List<string> lines) {
        // A hidden child gives one line and its subtree is skipped. A button gathers its
        // children's lines with no path prefix and puts them in brackets, for example Button (0):
        // button (HiddenImg: on, ColorImg: off, Gaveta: on, Gaveta/Text: "200", Select: off). Any
        // other element prints its state, if it has one, before its children. A plain panel with
        // no known component prints only its children.
        for (int i = 0; i < parent.childCount; i++) {
            GameObject child = parent.GetChild(i).gameObject;
            string name = path + child.name;
            if (!child.activeSelf) {
                lines.Add(name + ": hidden");
                continue;
            }
            bool button = child.GetComponent<Button>() != null;
            List<string> parts = new List<string>();
            Describe(child.transform, button ? "" : name + "/", parts);
            if (button) {
                lines.Add(name + ": button" + (parts.Count > 0 ? " (" + string.Join(", ", parts) + ")" : ""));
                continue;
            }
            string state = State(child);
            if (state != null) {
                lines.Add(name + ": " + state);
            }
            lines.AddRange(parts);
        }
    }

    /// <summary>
    /// Checks Text, then Image, then Mask, then RawImage, so an object holding more than one is
    /// shown by the first found. An enabled Image at fillAmount 0.5 shows as "on, filled 0.5", and
    /// at 1 it shows as plain "on".
    /// </summary>
    private static string State(GameObject element) {
        Text text = element.GetComponent<Text>();
        Image image = element.GetComponent<Image>();
        Mask mask = element.GetComponent<Mask>();
        RawImage raw = element.GetComponent<RawImage>();
        if (text != null) {
            return text.enabled ? "\"" + text.text + "\"" : "off";
        } else if (image != null) {
            return !image.enabled ? "off" : image.fillAmount < 1 ? "on, filled " + Show(image.fillAmount) : "on";
        } else if (mask != null) {
            return mask.showMaskGraphic ? "shown" : "not shown";
        } else if (raw != null) {
            return "alpha " + Show(raw.alpha);
        }
        return null;
    }

    private static string Show(float value) {
        // Prints up to two decimals with a dot. For example, 0.5 prints "0.5", 1 prints "1" and
        // 0.333 prints "0.33".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static string Show(Vector3 position) {
        // Leaves out z, since every platform here shares the same depth.
        return "(" + Show(position.x) + ", " + Show(position.y) + ")";
    }
}

public static class Program {
    public static void Main() {
        // Build and then Load must run before the first Screen. After that, each input line is
        // echoed with "> " and answered with a fresh screen.
        Scene scene = Scene.Build();
        scene.Load();
        Console.WriteLine("ad SDKs initialised: " + (StartAppWrapper.initialized && Advertisement.isInitialized)
            + "; signed in: " + Social.localUser.authenticated);
        Console.Write(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            try {
                // An unknown line skips the screen through continue. A line whose handling throws
                // falls through the catch and still prints one.
                if (!scene.Run(line)) {
                    Console.WriteLine("unknown line: " + line);
                    continue;
                }
            } catch (Exception e) {
                // As the engine does, the error is logged and the game goes on.
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            Console.Write(scene.Screen());
        }
    }
}
