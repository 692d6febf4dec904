// The game's scenes, built in code as Unity would load them from the build: each holds the objects
// and inspector fields the scripts read, and no more. Art is a blank placeholder (named assets).
// Build order: 0 boot, 1 auth, 2 menu, 3.. one scene per map of the config, then the test scenes.
using System;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each builder creates GameObjects and assigns scripts' public fields directly, so a field a
/// script reads must be set here or it keeps its default.
/// </summary>
public static class Scenes
{
    /// <summary>The maps, in the config's "Map" order (the same as stubs/web's table).</summary>
    public static readonly string[] Maps = { "Canyon", "Arena", "Dust" };

    /// <summary>
    /// The order of AddScene calls fixes the build indices: boot 0, auth 1, menu 2, the maps from 3
    /// in Maps order, then the three test scenes. Adding a map to Maps therefore moves the test
    /// scenes up by one.
    /// </summary>
    public static void Register()
    {
        StandIn.AddScene("boot", Boot);
        StandIn.AddScene("auth", Auth);
        StandIn.AddScene("menu", Menu);
        // Since C# 5, foreach gives each iteration its own m, so each lambda builds the level for
        // its own map and not the last one.
        foreach (string m in Maps) StandIn.AddScene(m, () => Level(m));
        StandIn.AddScene("photontest", () => Add<PhotonTest>(Go("PhotonTest")));
        StandIn.AddScene("checkccus", () => Add<checkCCUs>(Go("checkCCUs")));
        StandIn.AddScene("cloudprefs", () => Add<SmallExample>(Go("SmallExample")));
    }

    // ---- helpers ----
    public static GameObject Go(string name, Transform parent = null, bool active = true, string tag = "Untagged")
    {
        // The tag is set in the initializer before parenting, and the object is deactivated last,
        // once it already sits under its parent.
        var g = new GameObject(name) { tag = tag };
        // worldPositionStays is false, so the new child keeps zero local values and sits at its
        // parent's origin instead of being offset to keep a world pose.
        if (parent != null) g.transform.SetParent(parent, false);
        // Objects created with active false are the panels and screens that scripts show later
        // through SetActive(true), such as the error panels whose listeners are wired below.
        g.SetActive(active);
        return g;
    }
    /// <summary>
    /// The component is returned after init has run, so callers can set fields inline and still
    /// keep the reference; a null init only adds the component.
    /// </summary>
    public static T Add<T>(GameObject g, Action<T> init = null) where T : Component
    {
        T c = g.AddComponent<T>();
        init?.Invoke(c);
        return c;
    }
    /// <summary>
    /// Label, Img and Btn each create their own child object, so every UI element is a separate
    /// GameObject whose name can be found under its parent.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "", bool active = true) => Add<Text>(Go(name, parent, active), t => t.text = text);
    static Image Img(string name, Transform parent, bool active = true) => Add<Image>(Go(name, parent, active));
    static Button Btn(string name, Transform parent, UnityAction click = null)
    {
        var b = Add<Button>(Go(name, parent));
        if (click != null) b.onClick.AddListener(click);
        return b;
    }
    /// <summary>
    /// Assets carry only a name; two assets with the same name are still distinct objects.
    /// </summary>
    static T Asset<T>(string name) where T : Object, new() => new T { name = name };
    /// <summary>
    /// The array keeps the order of the names, so element i is always the i-th name; the sprite
    /// tables below rely on this, since scripts index them by item ID.
    /// </summary>
    static T[] Assets<T>(params string[] names) where T : Object, new() => names.Select(Asset<T>).ToArray();
    /// <summary>
    /// Numbering starts at 1, so Mats("m", 3) gives m1, m2 and m3.
    /// </summary>
    static Material[] Mats(string prefix, int n) => Enumerable.Range(1, n).Select(i => Asset<Material>(prefix + i)).ToArray();
    static GameObject Box(string name, Vector3 pos, Vector3 size, string tag = "Untagged", bool trigger = false, Transform parent = null)
    {
        var g = Go(name, parent, true, tag);
        g.transform.position = pos;
        // The collider size is set around the object's position, so a box at z 60 with depth 1
        // spans z 59.5 to 60.5; only boxes passed trigger true are triggers.
        Add<BoxCollider>(g, b => { b.size = size; b.isTrigger = trigger; });
        return g;
    }

    // ---- 0: boot ----
    static void Boot()
    {
        // The chat canvas carries the chat, map-bundle loader and config parser components
        // together, with chat_panel and loading_panel created hidden under it.
        var canvas = Go("CanvasChat");
        Add<Canvas>(canvas);
        Add<ChatNewGui>(canvas, c => c.chatPanel = Go("chat_panel", canvas.transform, false));
        // loaded_objs gets one slot per map, so loaded_objs[i] lines up with maps_names[i] and
        // with Maps[i].
        Add<MapsUpdater>(canvas, m => { m.local_loadname = ""; m.maps_names = Maps; m.loaded_objs = new AssetBundle[Maps.Length]; });
        Add<LoadBundle>(canvas);
        // configkeys receives the in-code config from DefaultConfig; mapparser is set false.
        Add<ExcelParser>(canvas, e => { e.mapparser = false; e.configkeys = DefaultConfig(); });
        Go("loading_panel", canvas.transform, false);
        Add<chatOn>(Go("chatOn"));
        // The player prefabs are registered while the boot scene builds, before any level scene
        // can instantiate a player.
        Players();
    }

    /// <summary>The inspector's config, used when there is neither a download nor a cache.</summary>
    static System.Collections.Generic.List<ExcelParser.configvals> DefaultConfig()
    {
        // Each config row is a key plus its list of string values; params lets single-value rows
        // be written inline.
        ExcelParser.configvals Key(string k, params string[] v) => new ExcelParser.configvals(k, v.ToList());
        // Per-map rows hold one value per map in Maps order, so Arena's entries are board_arena,
        // version "1", 15 Bunny Points and Min time 3. Versions, JoySens and TitleConstraints hold
        // a single value each.
        return new System.Collections.Generic.List<ExcelParser.configvals>
        {
            Key("Map", Maps), Key("Map id", "board_canyon", "board_arena", "board_dust"), Key("MapVersions", "1", "1", "1"),
            Key("Bunny Points", "10", "15", "20"), Key("Min time", "3", "3", "3"), Key("Versions", "1"), Key("JoySens", "1"), Key("TitleConstraints", "bad"),
        };
    }

    // ---- 1: auth ----
    static void Auth()
    {
        // The auth scene holds only these two managers, each on its own object.
        Add<authManager>(Go("authManager"));
        Add<ACManager>(Go("ACManager"));
    }

    // ---- 2: menu ----
    public static Sprite[] KnifeSprites = Assets<Sprite>("Default", "Metallic", "Nightmare", "Frost", "Acid", "Bloody", "Wealth", "Flash", "Motley", "Cosmic",
        "Artifact", "Bayonet", "Blaze", "Space", "Butterfly", "Gold", "Rainbow", "Karambit", "Ochre", "Arctic",
        "Glock", "Aquatic", "USP", "Magmatic", "AK-47", "Darkness", "M4A1", "Flamy", "AWP", "Hypnosis");
    /// <summary>
    /// Glove IDs run from 0 "Default gloves" to 10 "Bandit", matching the IDs in the gloves cost
    /// row of Inventory; knife IDs are positions in KnifeSprites, 0 to 29.
    /// </summary>
    public static Sprite[] GloveSprites = Assets<Sprite>("Default gloves", "Golden", "Latex", "Harmony", "Leather", "Emerald", "Pinky", "Blood", "Fireball", "Versicolor", "Bandit");

    static void Menu()
    {
        var canvas = Go("menuCanvas");
        Add<Canvas>(canvas);
        Transform c = canvas.transform;
        // The camera carries the MainCamera tag, which is the tag Unity's Camera.main looks for.
        var cam = Go("Main Camera", null, true, "MainCamera");
        Add<Camera>(cam);

        // menuManager, maps and statistics
        var mm = Add<menuManager>(Go("menuManager"));
        // map_names holds the same array as Maps, so menu map indices match scene order.
        mm.map_names = Maps;
        Transform mpList = Go("mp_maps", c).transform;
        // These multiplayer entries get count and name labels, and the same array is reused as map
        // family 1 below.
        mm.mp_mapsobjs = Maps.Select(m => MapEntry(m, mpList, true)).ToArray();
        // Each map gets one record label, starting as "-.--", in Maps order.
        mm.stat_records = Maps.Select(m => Label("stat_" + m, c, "-.--")).ToArray();
        // stat_types and stat_panels are index-aligned: toggle 0 starts on and panel 0 active,
        // toggle 1 off and panel 1 hidden.
        mm.stat_types = new[] { Add<Toggle>(Go("stat_type_maps", c), t => t.isOn = true), Add<Toggle>(Go("stat_type_all", c)) };
        mm.stat_panels = new[] { Go("stat_panel_maps", c), Go("stat_panel_all", c, false) };
        Transform settings = Go("settings", c).transform;
        // Each listener passes the toggle itself to setToggle rather than the new bool, so the
        // manager receives the object named after the setting.
        mm.settings_toggles = new[] { "showHands", "showFPS", "enableSound", "enableSpeed", "enableVibro", "useSwipe", "useGyro", "useButtons", "useJoystick", "enableChat", "enableAutoR", "enableSoundSp1", "useGPGS" }
            .Select(n => { var t = Add<Toggle>(Go(n, settings)); t.onValueChanged.AddListener(v => mm.setToggle(t)); return t; }).ToArray();
        // The sliders get maxima of 10, 120 and 90 and Unity's default minimum of 0; as with the
        // toggles, the listener passes the slider, not its value.
        mm.settings_sliders = new[] { ("sensitivity", 10f), ("fieldofview", 120f), ("cameratilt", 90f) }
            .Select(p => { var s = Add<Slider>(Go(p.Item1, settings), x => x.maxValue = p.Item2); s.onValueChanged.AddListener(v => mm.setSlider(s)); return s; }).ToArray();

        var modes = Add<modeManager>(Go("modeManager"));

        // The shop's points label starts at "0"; its success and not-enough panels start hidden.
        var shop = Add<shopManager>(Go("shopManager"), s =>
        {
            s.bpoints_text = Label("bpoints_text", c, "0");
            s.success_panel = Go("success_panel", c, false);
            s.notenough_panel = Go("notenough_panel", c, false);
        });
        var shopPanel = Go("shop_panel", c, false);
        Add<MetricaEventController>(shopPanel, m => m.myEvent = "Menu/Open/Shop");
        // The coin gets eight positions stepping 10 left along x, from 0 down to -70 at i 7, and
        // targets the shop's points label.
        Add<CoinMoving>(Go("coin", c), m => { m.movtype = CoinMoving.mtype.coiner; m.target_text = shop.bpoints_text; m.positions = Enumerable.Range(0, 8).Select(i => new Vector3(-10 * i, 0, 0)).ToArray(); });

        var ranks = Add<RanksManager>(Go("RanksManager"), r =>
        {
            r._rankUI = Img("rank_image", c);
            // Twelve rank sprites rank0 to rank11; the same names are built again for the player
            // prefab in Players.
            r.ranks_img = Assets<Sprite>(Enumerable.Range(0, 12).Select(i => "rank" + i).ToArray());
            r.rang_crucials = new[] { 0, 2, 4, 6 };
            r.rang_text = Label("rank_text", c);
        });

        // The inventory is filled before the case manager below, whose init stores both inv and
        // shop.
        var inv = Add<invManager>(Go("invManager"));
        Inventory(inv, c, shop);

        var cases = Add<CaseManager>(Go("CaseManager"), m =>
        {
            // Each of the four case slots is a Toggle with an Image on the same object.
            m.cases_slots = Enumerable.Range(0, 4).Select(i => { var t = Add<Toggle>(Go("case_slot" + i, c)); Add<Image>(t.gameObject); return t; }).ToArray();
            m.knivesCase_text = Label("knivesCase_text", c); m.eliteknivesCase_text = Label("eliteknivesCase_text", c);
            m.glovesCase_text = Label("glovesCase_text", c); m.eliteglovesCase_text = Label("eliteglovesCase_text", c);
            m.openCase_btn = Btn("openCase_btn", c); m.openCase_btn2 = Btn("openCase_btn2", c);
            m.parent_panel = Go("case_parent", c);
            // opencase_panel is a prefab from CasePanel, not an object placed in the scene.
            m.opencase_panel = CasePanel();
            m.inv_manager = inv; m.shop_manager = shop;
            var drop = Go("finalDrop", c).transform;
            // finalDrop holds an icon under a frame child and a name label directly under it.
            Img("icon", Go("frame", drop).transform); Label("name", drop);
            m.finalDrop = drop;
            m.dropPan = Go("dropPan", c, false);
        });

        // The wheel panel is likewise a prefab from WheelPanel, with the shop manager and a parent
        // panel set.
        var wheel = Add<roulleteManager>(Go("roulleteManager"), r => { r.shop_manager = shop; r.parent_panel = Go("wheel_parent", c); r.wheelOpen_panel = WheelPanel(); });

        Add<CharacterManager>(Go("CharacterManager"), m => Characters(m, c, ranks));

        var search = Add<mapsearchHandler>(Go("mapsearchHandler"));
        // The multiplayer manager's fields are filled in over the following lines, after the maps
        // controller has been given a reference to it.
        var mp = Add<multiplayerManager>(Go("multiplayerManager"));
        // the race create panel (shown by the create filter): name, title, password, and the maps to create it on
        var create = Go("race_createpanel", c, false);
        mp.race_createname = Add<InputField>(Go("race_createname", create.transform));
        mp.race_createtitle = Add<InputField>(Go("race_createtitle", create.transform));
        mp.race_createpass = Add<InputField>(Go("race_createpass", create.transform));
        Transform spList = Go("sp_maps", c).transform, raceList = Go("race_maps", create.transform).transform, viewList = Go("view_maps", c).transform;
        // Four map families in Maps order: 0 single-player entries whose button calls playMap, 1
        // the multiplayer entries above, 2 race-create entries whose button calls race_create, 3
        // view entries with no button. Each lambda captures its own m from the Select parameter.
        var families = new[] { Maps.Select(m => { var e = MapEntry(m, spList, false); Add<Button>(e).onClick.AddListener(() => mm.playMap(m)); return e; }).ToArray(), mm.mp_mapsobjs,
            Maps.Select(m => { var e = MapEntry(m, raceList, false); Add<Button>(e).onClick.AddListener(() => mp.race_create(m)); return e; }).ToArray(), Maps.Select(m => MapEntry(m, viewList, false)).ToArray() };
        // The map search works on family 0, the single-player entries.
        search.maps_panel = families[0];

        var mvc = Add<MapsVersionController>(Go("MapsVersionController"), v =>
        {
            v.startloadingpan = Go("startloadingpan", c);
            v.LoadProgUI = Label("LoadProgUI", c, "0%");
            v.LoadProgSlider = Add<Slider>(Go("LoadProgSlider", c), s => s.maxValue = 100);
            // MF wraps each family under the name "family" plus its index, so MF[2] holds the
            // race-create entries; every entry has a child named "icon".
            v.MF = families.Select((f, i) => new MapsVersionController.MapsFamilies { name = "family" + i, iconname = "icon", map_objs = f }).ToArray();
            v.MP = mm; v.MultiManag = mp;
            // The error event is created here because a new component's UnityEvent field would
            // otherwise be null; its listener shows the hidden download_error panel that the
            // closure captures.
            v.error_func = new UnityEvent();
            var err = Go("download_error", c, false);
            v.error_func.AddListener(() => err.SetActive(true));
        });
        mp._mmanager = mm;
        // Two separate events each show their own hidden panel: the first error_nointernet, the
        // second error_notsignedin.
        mp.error_func = new UnityEvent(); mp.error_func2 = new UnityEvent();
        var noInternet = Go("error_nointernet", c, false); var noSignIn = Go("error_notsignedin", c, false);
        mp.error_func.AddListener(() => noInternet.SetActive(true));
        mp.error_func2.AddListener(() => noSignIn.SetActive(true));
        mp.loading_panel = Go("mp_loading", c, false);
        // Each room slot's spectatorConnect is pointed at the room_map child, which Find can only
        // locate because the labels are created first in the same lambda.
        mp.multiplayer_slot = StandIn.Prefab("room_slot", g =>
        {
            Label("room_name", g.transform); Label("room_play", g.transform); Label("room_map", g.transform); Img("Image", g.transform);
            Add<spectatorConnect>(g, s => s.map_name = g.transform.Find("room_map").gameObject);
        });
        mp.race_panel = Go("race_panel", c);
        Go("race_header", mp.race_panel.transform);
        // A race slot fills every raceblock field from its own children, and a click anywhere on
        // the slot calls selectRace.
        mp.race_slot = StandIn.Prefab("race_slot", g => Add<raceblock>(g, b =>
        {
            b.room_name = Label("room_name", g.transform); b.room_nameshown = Label("room_nameshown", g.transform);
            b.roommap = Label("roommap", g.transform); b.roommapshown = Label("roommapshown", g.transform);
            b.player_count = Label("player_count", g.transform);
            b.notloaded = Go("notloaded", g.transform); b.password = Go("password", g.transform);
            Label("password_text", b.password.transform); b.icon = Img("icon", g.transform);
            Add<Button>(g).onClick.AddListener(b.selectRace);
        }));
        mp.race_joinwin = Go("race_joinwin", c, false);
        var join = mp.race_joinwin;
        // Clicking the join window itself closes it, while its race_joinbtn child calls race_join.
        Add<Button>(join).onClick.AddListener(() => join.SetActive(false));
        Btn("race_joinbtn", join.transform, mp.race_join);
        mp.race_notrooms = Go("race_notrooms", c, false);
        mp.race_joinwinname = Add<InputField>(Go("race_joinwinname", c));
        // The room-slot list starts empty; content_slot is where room slots go.
        mp.mp_slots = new GameObject[0];
        mp.content_slot = Go("room_list", c).transform;
        mp.mapsearch_h = search; mp.MVC = mvc;
        // Map icons are named icon_ plus the map and kept in Maps order, so MPMap_sprites[i]
        // belongs to Maps[i].
        mp.MPMap_sprites = Assets<Sprite>(Maps.Select(m => "icon_" + m).ToArray());
        mp.pl_online = Label("pl_online", c);
        // race_toggles are Images; only the third also gets a Toggle.
        mp.race_toggles = new[] { Img("race_open", c), Img("race_private", c), Img("race_create", c) };
        var createFilter = Add<Toggle>(mp.race_toggles[2].gameObject);
        // The create filter's one bool drives two listeners: race_createactive on the manager, and
        // showing or hiding the create panel with the same value.
        createFilter.onValueChanged.AddListener(mp.race_createactive);
        createFilter.onValueChanged.AddListener(create.SetActive);

        // curVersion is 1, and the config's Versions row also holds "1"; the update message starts
        // hidden.
        Add<UpdatesCheker>(Go("UpdatesCheker"), u => { u.curVersion = 1; u.message = Go("update_message", c, false); u.messageconection = Label("messageconection", c); });
        // The remove-ads button starts visible and the restore button hidden.
        Add<NoAdsHandler>(Go("NoAdsHandler"), n => { n.removeads_btn1 = Go("removeads_btn", c); n.restore_btn1 = Go("restore_btn", c, false); });
        var platform = Add<platformManager>(Go("platformManager"), p => { p.using_text = Label("using_text", c); p.descr_text = Label("descr_text", c); p.error1_text = Label("error1_text", c); p.error2_text = Label("error2_text", c); });
        // The cloud save manager gets references to every other menu manager created above, so
        // this builder must come after all of them.
        Add<cloudsaveManager>(Go("cloudsaveManager"), s =>
        {
            s._panel = Go("cloud_panel", c, false); s._progr = Label("cloud_progress", c);
            s.url = "https://saves.example/goproj/savegame.php"; s.secretKey = "goproj"; s.defaultValue = "0";
            s._invManager = inv; s._caseManager = cases; s._roulleteManager = wheel; s._shopManager = shop;
            s._multiplayerManager = mp; s._platformManager = platform; s._modeManager = modes; s._ranksManager = ranks;
        });
        // The sync progress pair mirrors the map loader's: a percent label starting at "0%" and a
        // slider up to 100, plus an error event that shows a hidden sync_error panel.
        Add<Sunchronization>(Go("Sunchronization", c), s =>
        {
            s.SyncValueText = Label("SyncValueText", c, "0%");
            s.SyncValueSlider = Add<Slider>(Go("SyncValueSlider", c), x => x.maxValue = 100);
            s.errorfunc = new UnityEvent();
            var err = Go("sync_error", c, false);
            s.errorfunc.AddListener(() => err.SetActive(true));
        });
        Add<TimerController>(Go("TimerController"));
        MenuUi(c);
    }

    /// <summary>
    /// Every entry has notloaded and icon children; multiplayer entries also get a count label
    /// starting at "0" and a name label holding the map name.
    /// </summary>
    static GameObject MapEntry(string map, Transform parent, bool multiplayer)
    {
        var e = Go(map, parent);
        Go("notloaded", e.transform);
        Img("icon", e.transform);
        if (multiplayer) { Label("multiplayer_count", e.transform, "0"); Label("multiplayer_name", e.transform, map); }
        return e;
    }

    static void Inventory(invManager inv, Transform c, shopManager shop)
    {
        // Five rarity colours by tier 0 to 4, the same values CasePanel gives colors_stars.
        inv.item_colors = new[] { Color.white, new Color(0, 0, 1), new Color(0.5f, 0, 1), new Color(1, 0, 1), new Color(1, 0, 0) };
        // IndexClass[k] lists comma-separated item IDs for tier k and costs[k] that tier's price.
        // Knife 5, Bloody, sits in "4,5,6", tier 2, costing 25; elite tier 0 is an empty string
        // and the last row has empty arrays.
        inv.ClassCostValues = new[]
        {
            new invManager.ClassCosts { name = "knives", IndexClass = new[] { "0", "1,2,3", "4,5,6", "7,8,9", "10" }, costs = new[] { "0", "10", "25", "50", "100" } },
            new invManager.ClassCosts { name = "elite", IndexClass = new[] { "", "11,12,13,20,21,22", "14,15,23,24", "16,17,18,25,26,27", "19,28,29" }, costs = new[] { "0", "30", "60", "120", "250" } },
            new invManager.ClassCosts { name = "gloves", IndexClass = new[] { "0", "1,2,3", "4,5", "6,7,8", "9,10" }, costs = new[] { "0", "20", "40", "80", "160" } },
            new invManager.ClassCosts { name = "unused", IndexClass = new string[0], costs = new string[0] },
        };
        // Inventory images are the shared sprite tables, so item IDs index them directly.
        inv.knives_image = KnifeSprites; inv.gloves_image = GloveSprites;
        Transform kp = Go("knives_slots", c).transform, gp = Go("gloves_slots", c).transform;
        // Fifty slots are built for each list, more than the 30 knife and 11 glove IDs.
        inv.knives_slots = new Toggle[50]; inv.knives_images = new Image[50]; inv.knives_checks = new GameObject[50];
        inv.gloves_slots = new Toggle[50]; inv.gloves_images = new Image[50]; inv.gloves_checks = new GameObject[50];
        for (int i = 0; i < 50; i++)
        {
            // A for loop shares i across iterations, so each listener captures its own copy in
            // slot; without it every slot would report 50.
            int slot = i;
            inv.knives_slots[i] = Add<Toggle>(Go("knife_slot" + i, kp));
            // Only a change to true selects a slot, so turning a toggle off calls nothing.
            inv.knives_slots[i].onValueChanged.AddListener(v => { if (v) inv.selectSlot_knives(slot); });
            // Every slot gets ItemStar, ItemName, a background image and a check child, under the
            // same names for knives and gloves.
            Img("ItemStar", inv.knives_slots[i].transform); Label("ItemName", inv.knives_slots[i].transform);
            inv.knives_images[i] = Img("BackgroundItem", inv.knives_slots[i].transform);
            inv.knives_checks[i] = Go("check", inv.knives_slots[i].transform);
            inv.gloves_slots[i] = Add<Toggle>(Go("glove_slot" + i, gp));
            inv.gloves_slots[i].onValueChanged.AddListener(v => { if (v) inv.selectSlot_gloves(slot); });
            Img("ItemStar", inv.gloves_slots[i].transform); Label("ItemName", inv.gloves_slots[i].transform);
            inv.gloves_images[i] = Img("BackgroundGloves", inv.gloves_slots[i].transform);
            inv.gloves_checks[i] = Go("check", inv.gloves_slots[i].transform);
        }
        // Four case previews, each with three items holding an icon, a star and a text.
        inv.cases = Enumerable.Range(0, 4).Select(i =>
        {
            var t = Go("case_preview" + i, c).transform;
            for (int j = 0; j < 3; j++) { var e = Go("item" + j, t).transform; Img("CasePrevIcon", e); Img("CasePrevStar", e); Label("CasePrevText", e); }
            return t;
        }).ToArray();
        inv.cost_texts = Enumerable.Range(0, 4).Select(i => Label("cost_text" + i, c)).ToArray();
        // The sell buttons call the inventory's sell methods; the equip buttons get no listener
        // here.
        inv.equipitem_btn = Btn("equipitem_btn", c); inv.sellitem_btn = Btn("sellitem_btn", c, inv.SellItem);
        inv.equipitem_btnGloves = Btn("equipitem_btnGloves", c); inv.sellitem_btnGloves = Btn("sellitem_btnGloves", c, inv.SellItemGloves);
        inv._shM = shop;
    }

    /// <summary>The prize strip: prizes in one row of 100-unit cells, 10 apart; the centre line at x 0.</summary>
    static GameObject CasePanel()
    {
        // names[case][tier]: tier 0 is three point-prize sprite names, tiers 1 to 4 the item names
        // of increasing rarity. For example, case 2 holds gloves, with red tier Versicolor and
        // Bandit.
        string[][][] names =
        {
            new[] { new[] { "5", "10", "20" }, new[] { "Metallic", "Nightmare", "Frost" }, new[] { "Acid", "Bloody", "Wealth" }, new[] { "Flash", "Motley", "Cosmic" }, new[] { "Artifact" } },
            new[] { new[] { "10", "35", "50" }, new[] { "Artifact", "Bayonet", "Blaze" }, new[] { "Space", "Butterfly" }, new[] { "Gold", "Rainbow", "Karambit" }, new[] { "Ochre", "Arctic" } },
            new[] { new[] { "10", "35", "50" }, new[] { "Golden", "Latex", "Harmony" }, new[] { "Leather", "Emerald" }, new[] { "Pinky", "Blood", "Fireball" }, new[] { "Versicolor", "Bandit" } },
            new[] { new[] { "10", "35", "50" }, new[] { "Glock", "Aquatic", "USP" }, new[] { "Magmatic", "AK-47" }, new[] { "Darkness", "M4A1", "Flamy" }, new[] { "AWP", "Hypnosis" } },
        };
        // Tags are indexed by prize tier, so only tiers 3 and 4 carry the Yellow and Red tags.
        string[] tags = { "Untagged", "Untagged", "Untagged", "Yellow", "Red" };
        // Each prize is a prefab whose 100 by 100 2D collider matches the strip's cell size below.
        GameObject[] prizes = Enumerable.Range(0, 5).Select(i => StandIn.Prefab("prize" + i, g =>
        {
            g.tag = tags[i];
            Add<BoxCollider2D>(g, b => b.size = new Vector2(100, 100));
            Img("icon", g.transform); Img("star", g.transform); Label("name", g.transform);
        })).ToArray();
        return StandIn.Prefab("opencase_panel", g =>
        {
            var cs = Add<CaseScript>(g);
            cs.colors_stars = new[] { Color.white, new Color(0, 0, 1), new Color(0.5f, 0, 1), new Color(1, 0, 1), new Color(1, 0, 0) };
            cs.prefabs = prizes;
            // These arrays are index-aligned with prizes and found by child name, so they depend
            // on the icon, star and name children made in the prize lambda.
            cs.prefabsImages = prizes.Select(p => p.transform.Find("icon").GetComponent<Image>()).ToArray();
            cs.prefabsStars = prizes.Select(p => p.transform.Find("star").GetComponent<Image>()).ToArray();
            cs.prefabsNames = prizes.Select(p => p.transform.Find("name").GetComponent<Text>()).ToArray();
            cs.prefabsRects = prizes.Select(p => (RectTransform)p.transform.Find("icon")).ToArray();
            // One WSprites per case, built from that case's five name groups in tier order.
            cs.ws = names.Select(n => new WSprites { pointsW = Assets<Sprite>(n[0]), blueW = Assets<Sprite>(n[1]), purpleW = Assets<Sprite>(n[2]), pinkW = Assets<Sprite>(n[3]), redW = Assets<Sprite>(n[4]) }).ToArray();
            cs.sp = Go("strip", g.transform);
            // Cells are 100 wide with 10 spacing, 110 per step, so the starting x of -11000 equals
            // 100 cells.
            cs.sp.transform.localPosition = new Vector3(-11000, 0, 0);
            // A fixed row count of 1 keeps every prize in a single horizontal row.
            Add<GridLayoutGroup>(cs.sp, l => { l.cellSize = new Vector2(100, 100); l.spacing = new Vector2(10, 0); l.constraint = GridLayoutGroup.Constraint.FixedRowCount; l.constraintCount = 1; });
            Add<ScrollScript>(cs.sp, s => s.cs = cs);
            cs.center_line = Go("center_line", g.transform);
            cs.scrollSpeed = -2000;
            cs.openCase_btn = Btn("open_btn", g.transform, cs.caseBttn);
        });
    }

    /// <summary>The daily wheel: ten segments "roulette (1)".."roulette (10)" at radius 150, the arrow on top.</summary>
    static GameObject WheelPanel() => StandIn.Prefab("wheel_panel", g =>
    {
        // The spin and back buttons call the wheel script's own startSpin and closeSpin.
        var rs = Add<RouletteScript>(g);
        rs.spin_btn = Btn("spin_btn", g.transform, rs.startSpin);
        rs.back_btn = Btn("back_btn", g.transform, rs.closeSpin);
        rs.spin_waitTime = Label("spin_waitTime", g.transform);
        rs.wheel_tr = (RectTransform)Go("wheel", g.transform).transform;
        rs.center_arrow = Go("arrow", g.transform);
        // The arrow sits at y 150, the same radius as the segments, directly above the centre.
        rs.center_arrow.transform.localPosition = new Vector3(0, 150, 0);
        rs.meshcols = Enumerable.Range(1, 10).Select(i =>
        {
            var seg = Go("roulette (" + i + ")", rs.wheel_tr);
            // Each segment advances π/5, 36 degrees: segment 1 at a 0 lands at (0, 150) under the
            // arrow, segment 2 at about (88.2, 121.4), and ten steps close the full circle
            // clockwise.
            double a = (i - 1) * Math.PI / 5;
            seg.transform.localPosition = new Vector3((float)(150 * Math.Sin(a)), (float)(150 * Math.Cos(a)), 0);
            // Each segment's collider sits on an 80 by 80 child named col, and that collider is
            // what ends up in meshcols.
            var col = Go("col", seg.transform);
            ((RectTransform)col.transform).sizeDelta = new Vector2(80, 80);
            return Add<BoxCollider2D>(col);
        }).ToArray();
    });

    static void Characters(CharacterManager m, Transform c, RanksManager ranks)
    {
        // Glove textures are named tex_ plus the glove sprite name, keeping glove ID order.
        m.gloves_texs = Assets<Texture>(GloveSprites.Select(s => "tex_" + s.name).ToArray());
        m.RM = ranks;
        // The three states step down by index: alpha 1, 0.7, 0.4 and scale 1.2, 1.1, 1.0 for
        // selected, unlocked and locked.
        m.Parametrs = new[] { "selected", "unlocked", "locked" }.Select((n, i) => new CharacterManager.ParametrsContainer { name = n, sprite = Asset<Sprite>(n), color = new Color(1, 1, 1, 1 - 0.3f * i), scaling = Vector3.one * (1.2f - 0.1f * i) }).ToArray();
        m.controllerRect = (RectTransform)Go("char_view", c).transform;
        m.controllerRect.sizeDelta = new Vector2(600, 300);
        m.controllerRect2 = (RectTransform)Go("char_content", m.controllerRect).transform;
        // A single row of 200 by 300 cells, 10 apart, matching each block's sizeDelta.
        Add<GridLayoutGroup>(m.controllerRect2.gameObject, l => { l.cellSize = new Vector2(200, 300); l.spacing = new Vector2(10, 0); l.constraint = GridLayoutGroup.Constraint.FixedRowCount; l.constraintCount = 1; });
        // All five arrays are index-aligned with Characters, one entry per character block.
        m.blocksObjs = new RectTransform[4]; m.rawImages = new RawImage[4]; m.rangsImages = new Image[4]; m.lightingUIs = new Image[4]; m.equip_buttons = new Button[4];
        m.Characters = new CharacterManager.CharacterContainer[4];
        for (int i = 0; i < 4; i++)
        {
            // n copies the loop index so each equip button switches to its own character.
            int n = i;
            var block = Go("char_block" + i, m.controllerRect2);
            m.blocksObjs[i] = (RectTransform)block.transform;
            ((RectTransform)block.transform).sizeDelta = new Vector2(200, 300);
            m.rawImages[i] = Add<RawImage>(Go("view", block.transform));
            m.rangsImages[i] = Img("rank", block.transform);
            m.lightingUIs[i] = Img("light", block.transform);
            m.equip_buttons[i] = Btn("equip", block.transform, () => m.SwitchCharacter(n));
            // Holders sit at the scene root outside the canvas, and each model starts hidden.
            var holder = Go("holder" + i);
            var model = Go("model" + i, holder.transform, false);
            // Each glove renderer carries two materials, body first and gloves second.
            var gloves = Add<SkinnedMeshRenderer>(Go("gloves", model.transform), r => r.sharedMaterials = new[] { Asset<Material>("body" + n), Asset<Material>("gloves" + n) });
            m.Characters[i] = new CharacterManager.CharacterContainer { name = "char" + i, mesh_model = model, glovesmesh = gloves, rotate_speed = 30 };
        }
        m.renderTextures = Assets<RenderTexture>("rt0", "rt1", "rt2");
        // Three render slots at x 0, 10 and 20, one per render texture.
        m.meshes = Enumerable.Range(0, 3).Select(i => { var t = Go("render_slot" + i).transform; t.position = new Vector3(10 * i, 0, 0); return t; }).ToArray();
    }

    static void MenuUi(Transform c)
    {
        var ui = Add<UIUpgrader>(Go("UIUpgrader", c));
        // The upgrader is marked as the main controller, with swipe speed 5 and minimum swipe 100.
        ui.maincontroller = true;
        ui.SwipeSpeed = 5; ui.minswipe = 100;
        var title = Label("title", c, "Title"); title.fontSize = 40;
        ui.FontsFromTargets = new[] { new UIUpgrader.FontsFromTarg { name = "titles", mainTarget = title, targets = new[] { Label("subtitle", c) }, scaling = new[] { 0.5f } } };
        var area = (RectTransform)Go("grid_area", c).transform; area.sizeDelta = new Vector2(400, 100);
        // The grid is constrained to 3 by 1 with 10 spacing inside a 400 by 100 area.
        ui.ResizeGrids = new[] { new UIUpgrader.GridConatiner { name = "grid", cotrlollerTarget = area, targetGrid = Add<GridLayoutGroup>(Go("grid", c), g => g.constraint = GridLayoutGroup.Constraint.FixedColumnCount), constraints = new Vector2(3, 1), spacing = new Vector2(10, 10), GridsizeAxis = UIUpgrader.gridsizeaxis.all, AutoSpacing = UIUpgrader.autosp.none, startpadding = new RectOffset() } };
        var tg = new[] { Add<Toggle>(Go("tab0", c), t => t.isOn = true), Add<Toggle>(Go("tab1", c)) };
        // Each tab toggle also carries the Image used as its graphic, index-aligned with toggles.
        ui.TogGroups = new[] { new UIUpgrader.ToggleGroupConatiner { name = "tabs", toggles = tg, graffics = tg.Select(t => Add<Image>(t.gameObject)).ToArray() } };
        ui.DefaultScreen = (RectTransform)Go("main_screen", c).transform;
        var shopScreen = Go("shop_screen", c, false);
        Go("back", shopScreen.transform);
        // The back button swipes from the last screen back to DefaultScreen and is also registered
        // as the escape target.
        var back = Btn("back_btn", shopScreen.transform, () => ui.SwipeFromLast(ui.DefaultScreen));
        ui.EscapeEvents = new[] { new UIUpgrader.EscapeEventConatiner { name = "back", target_button = back } };
        ui.BlockEscapeOBjects = new[] { Go("blocker", c, false) };
        ui.onfinishanim = new UnityEvent();
        var sender = Add<EveneSender>(Go("EveneSender", c), e => { e.UIU = ui; e.mainevent = new UnityEvent(); });
        var finished = Go("slide_finished", c, false);
        // Each time mainevent fires, slide_finished flips between shown and hidden.
        sender.mainevent.AddListener(() => finished.SetActive(!finished.activeSelf));
        Add<fistmerightround>(Go("spinner", c));
        Add<LookAt>(Go("billboard"));
        Add<CodeStage.AntiCheat.Examples.ActRotatorExample>(Go("rotator"));
    }

    // ---- 3..: levels ----
    static void Level(string map)
    {
        // A level has two canvases, a game canvas and a view canvas, holding labels with the same
        // names, so lookups by name depend on which canvas they start from.
        var game = Go("gameCanvas");
        Add<Canvas>(game);
        Transform g = game.transform;
        Go("respSplash", g); Go("hitSplash", g);
        Label("hostViewers", g); Label("hostVList", g);
        Label("SecondsText", g, "0 s"); Label("SpeedText", g);
        var view = Go("viewCanvas");
        Transform v = view.transform;
        Go("loading_panel", v);
        Label("hostViewers", v); Label("hostVList", v); Label("SecondsText", v); Label("SpeedText", v);

        var gm = Add<gameManager>(Go("gameManager"));
        // The spawn point is at (0, 1, 0), one unit above the floor's top.
        gm.player = Go("spawn");
        gm.player.transform.position = new Vector3(0, 1, 0);
        var race = Go("raceController");
        Add<PhotonView>(race);
        // The race object carries a PhotonView alongside the race controller, with empty player
        // and spectator strings and animatespeed 1.
        var rc = Add<raceController>(race, r => { r.curplayers = ""; r.curspectators = ""; r.animatespeed = 1; });

        var ob = Add<obmanka>(Go("obmanka"));
        ob.countFPS = Go("countFPS", g, false);
        // The fps view sits under countFPS, which starts hidden and gains an Image as its
        // background.
        Add<fpsView>(Go("fps", Add<Image>(ob.countFPS).transform), f => { f.fpsText = Label("fps_text", ob.countFPS.transform); f.pauseChanged = Asset<Sprite>("fps_bg"); });
        ob.startText = Go("startText", g);
        ob.blackScreen = Go("blackScreen", g, false);
        ob.deadScreen = Go("deadScreen", g, false);
        ob.pauseScreen = Go("pauseScreen", g, false);
        ob.finishScreen = Go("finishScreen", g, false);
        // The respawn button lives on the dead screen and calls playerRespawn.
        ob.respButton = Btn("respButton", ob.deadScreen.transform, ob.playerRespawn);
        ob.yourtimeUI = Label("yourtime", ob.finishScreen.transform);
        ob.besttimeUI = Label("besttime", ob.finishScreen.transform);
        ob.rewardUI = Label("reward", ob.finishScreen.transform);
        // One array is shared by obmanka and raceController, so both write the same race labels.
        ob.raceUIs = RaceTexts(g);
        rc.raceUIs = ob.raceUIs;
        ob.useButtons_panel = Go("buttons_panel", g, false);
        ob.useJoystick_panel = Go("joystick_panel", g, false);
        ob.loading_panel = Go("level_loading", g, false);
        ob.slash_btn = Go("slash_btn", g); ob.chMode_btn = Go("chMode_btn", g);
        ob.wrUI = Label("wr", g, "WR: -.--");
        ob.cheatInf = new UnityEvent();
        var cheat = Go("cheat_info", g, false);
        ob.cheatInf.AddListener(() => cheat.SetActive(true));
        gm.startText = ob.startText; gm.deadScreen = ob.deadScreen;
        // Three sliders with maximum 50; each listener passes the slider itself to its setter.
        foreach (var (n, set) in new (string, Action<Slider>)[] { ("surfcoef", ob.SetSurfcoef), ("gravity", ob.SetGravity), ("sensivity", ob.SetSensivity) })
        {
            var sl = Add<Slider>(Go(n + "_slider", g), x => x.maxValue = 50);
            Label("label", sl.transform);
            sl.onValueChanged.AddListener(x => set(sl));
        }

        // obmanka2 gets its own race texts and buttons on the view canvas, separate from the game
        // canvas set.
        Add<obmanka2>(Go("obmanka2"), o => { o.chMode_btn = Go("chMode_btn2", v); o.raseUIs = RaceTexts(v); o.deactivateobjs = new[] { Go("view_buttons", v) }; });
        // The level's MapsUpdater load name is bhop_ plus the map, for example bhop_Canyon.
        Add<MapsUpdater>(Go("MapsUpdater"), m => m.local_loadname = "bhop_" + map);

        // course along +z: floor, checkpoint at 10, finish at 60; side boxes for the deadly wall,
        // teleport, lift, praise sound and a surf ramp
        Box("floor", new Vector3(0, -0.5f, 40), new Vector3(200, 1, 200));
        // Checkpoints are triggers with respawn IDs 0 at z 10 and 1 at z 30, both 100 wide.
        Add<respawnTrigger>(Box("checkpoint1", new Vector3(0, 1, 10), new Vector3(100, 2, 1), trigger: true), r => r.respawnID = 0);
        Add<respawnTrigger>(Box("checkpoint2", new Vector3(0, 1, 30), new Vector3(100, 2, 1), trigger: true), r => r.respawnID = 1);
        // The finish is a solid box, not a trigger, tagged Finish and spanning y 0 to 4 at z 60.
        Box("finish", new Vector3(0, 2, 60), new Vector3(100, 4, 1), "Finish");
        // The deadly wall stands at x -30 and covers z 15 to 25.
        Box("deadly", new Vector3(-30, 2, 20), new Vector3(1, 4, 10), "Deadly");
        var dest = Go("tp_dest"); dest.transform.position = new Vector3(0, 1, 25);
        // Touching the teleport wall at x 30 targets tp_dest at (0, 1, 25).
        Add<tpHandler>(Box("teleport", new Vector3(30, 2, 20), new Vector3(1, 4, 10), "Teleport"), t => t.dest_point = dest.transform);
        // The lift is a 4 by 4 trigger near the start with boost 12.
        Add<liftTrigger>(Box("lift", new Vector3(20, 1, 5), new Vector3(4, 2, 4), trigger: true), l => l.boost = 12);
        var snd = Box("praise", new Vector3(0, 1, 20), new Vector3(100, 2, 1), trigger: true);
        // The praise trigger is flagged impressive and given a named clip.
        Add<soundTrigger>(snd, s => { s.audio_source = snd.GetComponent<AudioSource>(); s.isImpressive = true; s.audio_Impressive = Asset<AudioClip>("impressive"); });
        // The surf ramp and its wall both carry the SurfPlanka tag.
        Box("surf", new Vector3(-15, 0.5f, 5), new Vector3(6, 1, 6), "SurfPlanka");
        Box("surf_wall", new Vector3(-21, 7, 5), new Vector3(2, 10, 12), "SurfPlanka");
    }

    /// <summary>raceUIs: [0] countdown and [1] message, each in a layout variant of a LayoutElement; [2] count; [3] list; [4] hint.</summary>
    static Text[] RaceTexts(Transform canvas)
    {
        // The raceInfo object has a LayoutElement; its two layout children start hidden.
        var info = Go("raceInfo", canvas);
        Add<LayoutElement>(info);
        var msg = Go("msgLayout", info.transform, false); var count = Go("countLayout", info.transform, false);
        // Countdown and message labels start hidden under their layouts, race_players starts
        // hidden on the canvas, and the list and hint labels start visible.
        return new[] { Label("race_countdown", count.transform, "", false), Label("race_message", msg.transform, "", false), Label("race_players", canvas, "", false), Label("race_list", canvas), Label("race_hint", canvas) };
    }

    // ---- player prefabs (PhotonNetwork.Instantiate) ----
    static void Players()
    {
        // Prefabs are stored in PhotonNetwork.PrefabCache under the names later passed to
        // PhotonNetwork.Instantiate.
        PhotonNetwork.PrefabCache["FPSControllerBhop"] = StandIn.Prefab("FPSControllerBhop", p =>
        {
            p.tag = "Player";
            Add<PhotonView>(p);
            var cc = Add<CharacterController>(p);
            Add<CapsuleCollider>(p);
            // A kinematic rigidbody without gravity is not moved by physics, so the player moves
            // only by code.
            var rb = Add<Rigidbody>(p, r => { r.isKinematic = true; r.useGravity = false; });
            var b = Add<BHopController>(p);
            b.player = cc; b.player2 = rb;
            b.RPC_Handler = Add<RPCHandler>(p, r => { r.playersList = new string[0]; r.playersViews = new PhotonView[0]; });
            b.admob_manager = Add<AdMobManager>(p);
            b.audio_source = Add<AudioSource>(p);
            b.footsteps_def = Asset<AudioClip>("footsteps");
            // The view child sits 0.8 above the player's origin and is tagged MainCamera; all
            // cameras and the listener start disabled.
            var fpc = Go("FirstPersonCharacter", p.transform, true, "MainCamera");
            fpc.transform.localPosition = new Vector3(0, 0.8f, 0);
            // main_cam and playa_cam hold the same camera.
            b.main_cam = b.playa_cam = Add<Camera>(fpc, x => x.enabled = false);
            b.playa_cam2 = Add<Camera>(Go("cam2", fpc.transform), x => x.enabled = false);
            b.playa_audio = Add<AudioListener>(fpc, a => a.enabled = false);
            b.player_body = Go("body", p.transform);
            b.pl_anim = Add<Animator>(b.player_body);
            b.txt_nickname = Add<TextMesh>(Go("nickname", p.transform));
            b._rankUI = Add<SpriteRenderer>(Go("rank", p.transform));
            b.ranks_img = Assets<Sprite>(Enumerable.Range(0, 12).Select(i => "rank" + i).ToArray());
            Hands(b, fpc.transform);
        });
        // The spectator prefab's camera and listener also start disabled.
        PhotonNetwork.PrefabCache["FPSControllerSpectator"] = StandIn.Prefab("FPSControllerSpectator", p =>
        {
            Add<PhotonView>(p);
            var s = Add<BHopSpectator>(p);
            s.sp_Camera = Add<Camera>(p, x => x.enabled = false);
            s.sp_Audio = Add<AudioListener>(p, a => a.enabled = false);
            s.spectator_Camera = Add<SpectatorCamera>(p);
            s.admob_Manager = Add<AdMobManager>(p);
        });
    }

    /// <summary>The hands: one weapon group per knife-ID range, each with its renderers and animator entries.</summary>
    static void Hands(BHopController b, Transform cam)
    {
        b.hands = Go("hands", cam);
        Transform h = b.hands.transform;
        // R gives a renderer mats materials named after it, so R("knife_vis", parent, 3) has
        // knife_vis_mat0 to knife_vis_mat2.
        SkinnedMeshRenderer R(string n, Transform parent, int mats) => Add<SkinnedMeshRenderer>(Go(n, parent), r => r.sharedMaterials = Enumerable.Range(0, mats).Select(i => Asset<Material>(n + "_mat" + i)).ToArray());
        // Every weapon group starts hidden under the hands object.
        b.handsKnife = Go("handsKnife", h, false); b.knife_vis = R("knife_vis", b.handsKnife.transform, 3);
        b.handsBayonet = Go("handsBayonet", h, false); b.bayonet1_vis = R("bayonet1_vis", b.handsBayonet.transform, 1); b.bayonet2_vis = R("bayonet2_vis", b.handsBayonet.transform, 2);
        b.handsButterfly = Go("handsButterfly", h, false); b.butterfly_vis = R("butterfly_vis", b.handsButterfly.transform, 3);
        b.handsKarambit = Go("handsKarambit", h, false); b.karambit_vis = R("karambit_vis", b.handsKarambit.transform, 3);
        b.handsGlock18 = Go("handsGlock18", h, false); b.glock18_vis1 = R("glock18_vis1", b.handsGlock18.transform, 1); b.glock18_vis2 = R("glock18_vis2", b.handsGlock18.transform, 2);
        b.handsUSP = Go("handsUSP", h, false); b.usp_vis1 = R("usp_vis1", b.handsUSP.transform, 1); b.usp_vis2 = R("usp_vis2", b.handsUSP.transform, 2);
        b.handsAK47 = Go("handsAK47", h, false); b.ak47_vis1 = R("ak47_vis1", b.handsAK47.transform, 1); b.ak47_vis2 = R("ak47_vis2", b.handsAK47.transform, 2);
        Add<MeshRenderer>(Go("mag", b.ak47_vis1.transform));
        b.handsM4A1 = Go("handsM4A1", h, false); b.m4a1_vis1 = R("m4a1_vis1", b.handsM4A1.transform, 1); b.m4a1_vis2 = R("m4a1_vis2", b.handsM4A1.transform, 2);
        b.handsAWP = Go("handsAWP", h, false); b.awp_vis1 = R("awp_vis1", b.handsAWP.transform, 2); b.awp_vis2 = R("awp_vis2", b.handsAWP.transform, 2);
        // Knife and glove materials follow the sprite tables, so knife_Default is material 0 and
        // IDs index both alike.
        b.knife_invset = KnifeSprites.Select(s => Asset<Material>("knife_" + s.name)).ToArray();
        b.gloves_invset = GloveSprites.Select(s => Asset<Material>("gloves_" + s.name)).ToArray();
        b.character_textures = Assets<Texture>("char0", "char1", "char2", "char3");
        // The nine weapon names, spelled as given, name each container and its child objects.
        string[] weapons = { "Knife", "Bayonet", "Butterfly", "Karambit", "Glok", "USP", "AK47", "M4A1", "AWP" };
        // Four animation controllers, one per character, each with nine weapon containers and its
        // own transforms.
        b.AnimControls = Enumerable.Range(0, 4).Select(i =>
        {
            var a = Go("character" + i, h);
            return Add<AnimationControlling>(a, ac =>
            {
                ac.knife_materials = b.knife_invset;
                // Each controller builds a fresh glove texture array, while all four share
                // knife_invset.
                ac.gloves_textures = Assets<Texture>(GloveSprites.Select(s => "tex_" + s.name).ToArray());
                ac.main_renderer = R("arms", a.transform, 2);
                ac.myAnim = Add<Animator>(a);
                ac.MainAnimators = weapons.Select(w =>
                {
                    var wo = Go(w, a.transform);
                    return new AnimationControlling.AnimatiomContainer
                    {
                        name = w, weapon_object = wo, weapon_rederers = new Renderer[] { R(w + "_mesh", wo.transform, 1) },
                        idle_transform = Go(w + "_idle", a.transform).transform, run_transform = Go(w + "_run", a.transform).transform,
                        jump_transform = Go(w + "_jump", a.transform).transform, death_transform = Go(w + "_death", a.transform).transform,
                        animController = Asset<RuntimeAnimatorController>(w + "_anim"),
                    };
                }).ToArray();
            });
        }).ToArray();
    }
}
