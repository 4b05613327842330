// The game's scene, built in code as the scene file would hold it: the title, settings, tutorial and in-game UI,
// the managers, the camera, the lobby and the map, and the prefabs (kept under an inactive holder, out of play).
// Objects that a script's serialized field reads are named after that field; buttons after the method they call.
using System;
using System.Linq;
using System.Reflection;
using Dig_Dirvers;
using Fusion;
using Fusion.Addons.Physics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// Build gives this layer index the name Ground, and puts every map tile and every solid wall
    /// or floor on it.
    /// </summary>
    public const int GroundLayer = 6;
    /// <summary>
    /// Bounds of the dig area in world units. Build lays tiles from x 6.5 up to 30.5 (25 columns)
    /// and from y 0 down to -3 (4 rows), and Show frames its text map with the same three values.
    /// </summary>
    public const float MapLeft = 5.5f, MapRight = 31.5f, MapDepth = 5;

    /// <summary>
    /// The parent is set without keeping world position, so x and y are local to it: a chest's
    /// TeamScore_TMP child sits at the chest's own position. The object is switched on or off only
    /// after it has been placed.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

    /// <summary>
    /// Each text gets its own child object, named after the text. Passing enabled false keeps the
    /// text out of Show, which prints only texts that are enabled and not empty.
    /// </summary>
    static TMP_Text Text(string name, GameObject parent, string text = "", bool enabled = true)
    {
        var t = Add<TMP_Text>(Obj(name, parent));
        t.text = text;
        t.enabled = enabled;
        return t;
    }

    /// <summary>
    /// Program's click NAME finds an enabled Button on an object with this name and invokes this
    /// listener. With active false, the button is hidden along with its object.
    /// </summary>
    static GameObject Button(string name, GameObject parent, UnityAction call, bool active = true)
    {
        var g = Obj(name, parent, active);
        Add<Button>(g).onClick.AddListener(call);
        return g;
    }

    /// <summary>
    /// A trigger box reports overlaps but does not block. Chests, lobby zones, the store, coins and
    /// shots use triggers; tiles, walls and the player get solid boxes.
    /// </summary>
    static BoxCollider2D Box(GameObject g, float width, float height, bool trigger = false)
    {
        var box = Add<BoxCollider2D>(g);
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    // What the inspector sets on a script's private serialized field.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>
    /// An empty asset that carries only a name, such as BGM0. Show prints the current music clip by
    /// this name.
    /// </summary>
    static T Blank<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    /// <summary>
    /// Registers the prefab under its object name and returns a reference that holds only that
    /// name. A second prefab with the same name would replace the first in the table.
    /// </summary>
    static NetworkPrefabRef Prefab(GameObject prefab)
    {
        NetworkPrefabTable.Prefabs[prefab.name] = prefab;
        return new NetworkPrefabRef(prefab.name);
    }

    public static void Build()
    {
        LayerMask.names.SetValue("Ground", GroundLayer);
        // Holder for the prefab templates. Because it is inactive, everything built under it stays
        // out of play.
        var prefabs = Obj("Prefabs", active: false);

        // Named after TitleMenu's _networkRunnerPrefab field, which receives the NetworkRunner
        // below. ProvideInput is on, and the InputManager sits on the same object.
        var runner = Obj("_networkRunnerPrefab", prefabs);
        Add<NetworkRunner>(runner).ProvideInput = true;
        Add<InputManager>(runner);

        // Managers and UI
        var audio = Obj("AudioManager");
        Add<AudioSource>(audio);
        Add<AudioListener>(audio);
        var audioManager = Add<AudioManager>(audio);
        audioManager.backGroundMusics = Enumerable.Range(0, 3).Select(i => Blank<AudioClip>("BGM" + i)).ToArray();
        audioManager.player_SFX = Enumerable.Range(0, 16).Select(i => Blank<AudioClip>("SFX" + i)).ToArray();
        audioManager.audioSource_PlayerList = new();

        var canvas = Obj("Canvas");
        var ui = Add<UIManager>(canvas);
        var title = Obj("TitleMenu");
        var titleMenu = Add<TitleMenu>(title);
        var tutorial = Add<TutorialMenu>(Obj("TutorialMenu"));

        var titlePanel = Obj("TitlePanel", canvas);
        // Set writes private serialized fields by reflection. Public fields, such as _nickName
        // below, are assigned directly.
        Set(titleMenu, "TitlePanel", titlePanel);
        Set(titleMenu, "_networkRunnerPrefab", runner.GetComponent<NetworkRunner>());
        Text("Title", titlePanel, "Dig Drivers");
        titleMenu._nickName = Add<TMP_InputField>(Obj("_nickName", titlePanel));
        Set(titleMenu, "_roomName", Add<TMP_InputField>(Obj("_roomName", titlePanel)));
        Set(titleMenu, "_statusText", Text("_statusText", titlePanel));
        Button("StartGame_HostMode", titlePanel, titleMenu.StartGame_HostMode);
        Button("StartGame_ClientMode", titlePanel, titleMenu.StartGame_ClientMode);
        Button("ExitGame", titlePanel, titleMenu.ExitGame);
        Button("OnTutorialPanel", titlePanel, tutorial.OnTutorialPanel);

        tutorial.TutorialPanel = Obj("TutorialPanel", canvas, false);
        string[] pages = { "땅을 파서 보석을 모으세요.", "상대 팀을 쏘고 상점에서 능력을 사세요.", "돈을 팀 상자에 넣으면 점수가 됩니다." };
        // Makes Page1 to Page3 under the tutorial panel, all inactive. Here the text array only
        // supplies the count; its strings are filled in below.
        tutorial.Pages = pages.Select((text, i) => Obj("Page" + (i + 1), tutorial.TutorialPanel, false)).ToArray();
        for (int i = 0; i < pages.Length; i++)
        {
            // A for loop shares one variable across its iterations, so without this copy every
            // lambda would see the final value, 3.
            int page = i;
            Text("PageText", tutorial.Pages[i], pages[i]);
            // The first page gets no previous button and the last gets no next button. For three
            // pages: Page1 has NextPage1, which calls NextPage(1); Page2 has PrevPage1, which
            // calls PrevPage(1), and NextPage2, which calls NextPage(2); Page3 has PrevPage2,
            // which calls PrevPage(2).
            if (i > 0) Button("PrevPage" + i, tutorial.Pages[i], () => tutorial.PrevPage(page));
            if (i < pages.Length - 1) Button("NextPage" + (i + 1), tutorial.Pages[i], () => tutorial.NextPage(page + 1));
        }
        Button("CloseTutorialPanel", tutorial.TutorialPanel, tutorial.CloseTutorialPanel);

        ui.WaitingPanel = Obj("WaitingPanel", canvas, false);
        Text("WaitingText", ui.WaitingPanel, "Waiting...");
        ui.WarningPanel = Obj("WarningPanel", canvas, false);
        ui.WarningComment_TMP = Text("WarningComment_TMP", ui.WarningPanel);

        ui.SettingPanel = Obj("SettingPanel", canvas, false);
        // Makes four buttons, SetResolution0 to SetResolution3, each passing its own captured
        // option, 0 to 3.
        for (int i = 0; i < 4; i++)
        {
            int option = i;
            Button("SetResolution" + i, ui.SettingPanel, () => ui.SetResolution(option));
        }
        Button("BackTitle", ui.SettingPanel, ui.BackTitle);
        // This button shares the name ExitGame with the title panel's button. Find takes the first
        // enabled match that the object search returns.
        Button("ExitGame", ui.SettingPanel, ui.ExitGame);
        Button("SoundPanelOnOff", ui.SettingPanel, audioManager.SoundPanelOnOff);
        audioManager.SoundPanel = Obj("SoundPanel", ui.SettingPanel, false);
        audioManager.BGM_Slider = Add<Slider>(Obj("BGM_Slider", audioManager.SoundPanel));
        audioManager.playeSFX_Slider = Add<Slider>(Obj("playeSFX_Slider", audioManager.SoundPanel));
        // The SFX slider is set to 1 first, and that value is then given to the music slider, so
        // both start at full.
        audioManager.BGM_Slider.value = audioManager.playeSFX_Slider.value = 1;
        Button("SoundMute", audioManager.SoundPanel, ui.SoundMute);

        ui.InGamePanel = Obj("InGamePanel", canvas, false);
        ui.GameStart_Obj = Obj("GameStart_Obj", ui.InGamePanel, false);
        // Added directly rather than through the Button helper, so this button gets no listener
        // here.
        ui.GameStart_Btn = Add<Button>(Obj("GameStart_Btn", ui.GameStart_Obj));
        ui.GameTimer = Text("GameTimer", ui.InGamePanel, "05:00");
        ui.RoomName_TMP = Text("RoomName_TMP", ui.InGamePanel);
        // The field holds the text's GameObject, not the text component, and that object starts
        // switched off.
        ui.Comment_TMP = Text("Comment_TMP", ui.InGamePanel, "게임 시작!").gameObject;
        ui.Comment_TMP.SetActive(false);
        ui.ChatSystem = Obj("ChatSystem", ui.InGamePanel);
        ui.Chat_InputField = Add<TMP_InputField>(Obj("Chat_InputField", ui.ChatSystem));
        // While this component is disabled, Program's Find skips it, so the type command cannot
        // reach this field and Show does not list it.
        ui.Chat_InputField.enabled = false;
        ui.Chat_Body = Text("Chat_Body", ui.ChatSystem);
        ui.ChatOnOffToggle = Add<Toggle>(Obj("ChatOnOffToggle", ui.InGamePanel));
        // This canvas-level StoreSystem is a separate object from the StoreSystem panel built
        // inside each player prefab.
        ui.StoreSystem = Obj("StoreSystem", canvas, false);

        ui.EndGamePanel = Obj("EndGamePanel", canvas, false);
        ui.WinnerTeam_TMP = Text("WinnerTeam_TMP", ui.EndGamePanel);
        ui.ScoreComment_TMP = Text("ScoreComment_TMP", ui.EndGamePanel);
        ui.ReStartBtn = Button("ReStartBtn", ui.EndGamePanel, ui.BackTitle);

        // Parallel arrays of six entries: index i gives one skill's name, its explanation and,
        // below, a blank sprite named after that name.
        ui.Skill_Names = new[] { "표창", "굴착 강화", "회피 강화", "대포", "탱크", "복권" };
        ui.Skill_Explanations = new[]
        {
            "빠르게 도는 표창을 던집니다.", "굴착력, 공격력, 체력이 오릅니다.", "회피 중 속도가 빨라집니다.",
            "땅을 뚫는 큰 탄을 쏩니다.", "체력이 1000 오릅니다.", "2900원을 받습니다."
        };
        ui.Skill_imgs = ui.Skill_Names.Select(n => Blank<Sprite>(n)).ToArray();

        var camera = Obj("Main Camera");
        camera.tag = "MainCamera";
        Add<Camera>(camera);
        Add<Follow_Camera>(camera);

        // Network objects of the scene: the game logic with its chests, and the map
        var logic = Obj("GameLogic");
        Add<NetworkObject>(logic);
        var gameLogic = Add<GameLogic>(logic);
        Set(gameLogic, "playerPrefab", Prefab(BuildPlayer(prefabs)));
        // Red chest at x 8.5, blue chest at 28.5, both at y 1.5. A box 2 high there spans y 0.5 to
        // 2.5, so it rests on the top tile row, which spans -0.5 to 0.5. TeamBool is true only for
        // red.
        foreach (var (name, red, x) in new[] { ("Red_Chest", true, 8.5f), ("Blue_Chest", false, 28.5f) })
        {
            var chest = Obj(name, x: x, y: 1.5f);
            chest.tag = "Chest";
            Box(chest, 1, 2, true);
            Add<NetworkObject>(chest);
            var networkChest = Add<NetworkChest>(chest);
            networkChest.TeamBool = red;
            networkChest.TeamScore_TMP = Text("TeamScore_TMP", chest, "0");
            networkChest.isRobbed_TMP = Text("isRobbed_TMP", chest);
            // GameLogic's Red_Chest and Blue_Chest fields receive the chest objects of the same
            // name.
            Set(gameLogic, name, chest);
        }

        var lobby = Obj("Lobby");
        // The lobby lies far left of the map. Its floor spans x -40.5 to -22.5 and y 0.5 to 1.5,
        // and its walls at x -40 and -23 rise from 0.5 to 5.5.
        Solid("LobbyFloor", lobby, -31.5f, 1, 18, 1);
        Solid("LobbyWall", lobby, -40, 3, 1, 5);
        Solid("LobbyWall", lobby, -23, 3, 1, 5);
        foreach (var (zone, x) in new[] { ("Red", -36f), ("Blue", -27f) })
        {
            // Each 2-by-2 trigger at y 2.5 spans 1.5 to 3.5, so it stands on the floor's top at
            // 1.5.
            var z = Obj(zone, lobby, x: x, y: 2.5f);
            z.tag = zone;
            Box(z, 2, 2, true);
        }

        var map = Obj("Map");
        Sprite plain = Blank<Sprite>("Ground"), redJewel = Blank<Sprite>("RedJewel"), yellowJewel = Blank<Sprite>("YellowJewel");
        // x runs from 6.5 while below 31.5, giving 25 columns. y runs 0, -1, -2, -3 while above
        // -4, giving 100 tiles in all.
        for (float x = MapLeft + 1; x < MapRight; x++)
        {
            for (int y = 0; y > -MapDepth + 1; y--)
            {
                var tile = Obj("Tile", map, x: x, y: y);
                tile.tag = "Ground";
                tile.layer = GroundLayer;
                Box(tile, 1, 1);
                Add<NetworkObject>(tile);
                var renderer = Add<SpriteRenderer>(tile);
                renderer.sprite = plain;
                var networkTile = Add<NetworkTile>(tile);
                // Jewel sprites go in the order red, then yellow. Show prints Jewel_id 0 as R and
                // 1 as Y.
                Set(networkTile, "jewels", new[] { redJewel, yellowJewel });
                Set(networkTile, "spriteRenderer", renderer);
            }
        }
        // Each side wall is 1 wide and 10 high, centred at y -1, so it spans y -6 to 4. The left
        // wall covers x 5 to 6 and the right wall x 31 to 32, flush against the first column (6 to
        // 7) and the last (30 to 31).
        Solid("ProhibitedGround", map, MapLeft, -1, 1, 2 * MapDepth);
        Solid("ProhibitedGround", map, MapRight, -1, 1, 2 * MapDepth);
        // The floor is centred at x 18.5 and is 25 wide, so it spans x 6 to 31. At y -4 it spans
        // -4.5 to -3.5, just under the lowest tile row.
        Solid("ProhibitedGround", map, (MapLeft + MapRight) / 2, -MapDepth + 1, MapRight - MapLeft - 1, 1);
        var store = Obj("Store", x: 18.5f, y: 1.5f);
        store.tag = "Store";
        Box(store, 3, 2, true);
    }

    /// <summary>
    /// Walls and floors that are not tiles. They are tagged ProhibitedGround, which Show draws as
    /// X, and share the Ground layer with the tiles.
    /// </summary>
    static void Solid(string name, GameObject parent, float x, float y, float width, float height)
    {
        var g = Obj(name, parent, x: x, y: y);
        g.tag = "ProhibitedGround";
        g.layer = GroundLayer;
        Box(g, width, height);
    }

    static GameObject BuildPlayer(GameObject prefabs)
    {
        // Shots and the coin are built first so the player's fields can hold their registered
        // references. The values are the edges of square boxes: 0.3, 1 and 0.4.
        var bullet = BuildShot(prefabs, "BulletPrefab", 0.3f);
        var bigBullet = BuildShot(prefabs, "BigBulletPrefab", 1);
        var star = BuildShot(prefabs, "ThrowingStarsPrefab", 0.4f);
        var coin = Obj("Coin", prefabs);
        coin.tag = "Coin";
        Box(coin, 0.5f, 0.5f, true);
        Add<NetworkObject>(coin);
        Add<NetworkCoins>(coin);

        var g = Obj("Player", prefabs);
        g.tag = "Player";
        Obj("CameraTarget", g);
        Add<NetworkObject>(g);
        // The player's body keeps default gravity, unlike the shots. Its 0.8 box fits into a
        // dug-out cell 1 unit wide.
        Add<Rigidbody2D>(g);
        Box(g, 0.8f, 0.8f);
        var player = Add<Player_Host_Custom>(g);
        var store = Add<SkillStoreSystem>(g);
        Add<ChatSystem>(g);
        // NetworkRigidbody2D goes on the same object as the Rigidbody2D it reads.
        Set(player, "RB_Network", Add<NetworkRigidbody2D>(g));
        Set(player, "animator", Add<Animator>(g));
        Set(player, "SR", Add<SpriteRenderer>(g));
        player.audioSource_Player = Add<AudioSource>(g);
        player.DiggingParticleEffect = Add<ParticleSystem>(Obj("DiggingParticleEffect", g));
        player.BloodingParticleEffect = Add<ParticleSystem>(Obj("BloodingParticleEffect", g));
        Set(player, "PlayerName_TMP", Text("PlayerName_TMP", g));
        Set(player, "PlayerHp_TMP", Text("PlayerHp_TMP", g));
        Set(player, "PlayerCoins_TMP", Text("PlayerCoins_TMP", g));
        Set(player, "PlayerDeadTimer_TMP", Text("PlayerDeadTimer_TMP", g, enabled: false));
        Set(player, "SkillStoreSystem", store);
        Set(player, "BulletPrefab", Prefab(bullet));
        Set(player, "BigBulletPrefab", Prefab(bigBullet));
        Set(player, "ThrowingStarsPrefab", Prefab(star));
        Set(player, "Coin", Prefab(coin));

        var skills = Obj("SkillSystem", g);
        Set(player, "SkillSystem", skills);
        Set(player, "Shot_Cooldown_img", Add<Image>(Obj("Shot_Cooldown_img", skills)));
        Set(player, "Dodge_Cooldown_img", Add<Image>(Obj("Dodge_Cooldown_img", skills)));
        Set(player, "ShotCoolTimer_TMP", Text("ShotCoolTimer_TMP", skills));
        Set(player, "DodgeCoolTimer_TMP", Text("DodgeCoolTimer_TMP", skills));

        // One inactive panel serves both as the SkillStoreSystem's StoreSystem and as the player's
        // private StoreSystem field.
        var panel = store.StoreSystem = Obj("StoreSystem", g, false);
        Set(player, "StoreSystem", panel);
        Button("OnOffStorePanel", panel, store.OnOffStorePanel);
        // The five purchase buttons are inactive themselves, so activating the panel alone still
        // leaves them hidden.
        store.Speed_Btn = Button("Speed_Btn", panel, store.SetSpeedStat, false);
        store.Hp_Btn = Button("Hp_Btn", panel, store.SetHpStat, false);
        store.Attack_Btn = Button("Attack_Btn", panel, store.SetAttackStat, false);
        store.Reroll_Btn = Button("Reroll_Btn", panel, store.RerollRandomSkill, false);
        store.RandomSkillBuy_Btn = Button("RandomSkillBuy_Btn", panel, store.BuyRandomSkill, false);
        store.Speed_Status_TMP = Text("Speed_Status_TMP", panel);
        store.Speed_Price_TMP = Text("Speed_Price_TMP", panel, "100");
        store.Hp_Status_TMP = Text("Hp_Status_TMP", panel);
        store.Hp_Price_TMP = Text("Hp_Price_TMP", panel, "100");
        store.Attack_Status_TMP = Text("Attack_Status_TMP", panel);
        store.Attack_Price_TMP = Text("Attack_Price_TMP", panel, "100");
        store.Cash_In_Hand_TMP = Text("Cash_In_Hand_TMP", panel);
        store.Refresh_Count_TMP = Text("Refresh_Count_TMP", panel);
        store.Skill_Name = Text("Skill_Name", panel);
        store.Skill_Explanation = Text("Skill_Explanation", panel);
        store.Skill_img = Add<Image>(Obj("Skill_img", panel));
        return g;
    }

    /// <summary>
    /// Every shot is tagged Bullet, has a square trigger of the given edge, and has a body with
    /// gravity scale 0, so nothing pulls it down.
    /// </summary>
    static GameObject BuildShot(GameObject prefabs, string name, float size)
    {
        var g = Obj(name, prefabs);
        g.tag = "Bullet";
        Box(g, size, size, true);
        Add<NetworkObject>(g);
        Add<Rigidbody2D>(g).gravityScale = 0;
        Add<NetworkBullet>(g);
        return g;
    }
}
