/*
 * Covers the lobby, spectating and racing against a PhotonNetwork whose rooms, remote players and
 * sent RPCs the tests set up and read directly. AddRoom and AddRemotePlayer fill it,
 * InstantiateRemote spawns another player's prefab, photonView.Run delivers an incoming RPC, and
 * remoteRpcs records what the local client sent out. Every room has a "map" and a "val" property.
 * Race rooms start with "gorace_", and their map value packs the map name, the title and an
 * optional "private" marker with a password after a colon. Lobby() connects from the menu before a
 * mode is chosen and a map played.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : GameTest
{
    /// <summary>
    /// "val" is the current Photon time as a string, so calls made at different times give
    /// different values. The countdown fact depends on this to notice a restart.
    /// </summary>
    static Hashtable Map(string map) => new Hashtable { { "map", map }, { "val", PhotonNetwork.time.ToString() } };

    /// <summary>The menu, connected to the lobby.</summary>
    static void Lobby()
    {
        Assert.True(Host.ToMenu());
        Find<multiplayerManager>().multiplayerEnter();
        // Requires both the lobby connection and the menu scene before the caller goes on.
        Assert.True(StandIn.Until(() => PhotonNetwork.insideLobby && Host.InMenu(), 300));
    }

    [Fact]
    public void J14_lobby_counts_sorts_lists_and_filters_race_rooms()
    {
        Assert.True(Host.ToMenu());
        // Two plain rooms and two race rooms: "Arena:Fun run" is an open race titled "Fun run",
        // and "Dust:Secretprivate:1234" is private with password 1234.
        PhotonNetwork.AddRoom("Dust_speed", Map("Dust"), "a", "b", "c");
        PhotonNetwork.AddRoom("Arena_speed", Map("Arena"), "d");
        PhotonNetwork.AddRoom("gorace_bad guys", Map("Arena:Fun run"), "e");
        PhotonNetwork.AddRoom("gorace_locked", Map("Dust:Secretprivate:1234"), "f", "g");
        var mp = Find<multiplayerManager>();
        mp.multiplayerEnter();
        Assert.True(StandIn.Until(() => PhotonNetwork.insideLobby && Host.InMenu(), 300));
        // Maps are ordered by player count. Dust shows 3, from Dust_speed alone, so players in
        // race rooms are not counted.
        Assert.Equal(new[] { "Dust", "Arena", "Canyon" }, Enumerable.Range(0, 3).Select(i => GameObject.Find("mp_maps").transform.GetChild(i).name));
        Assert.Equal("3", Label("mp_maps/Dust/multiplayer_count").text);

        mp.multiplayerRefresh();
        // One room entry is listed for each of the four rooms added.
        Assert.Equal(4, GameObject.Find("room_list").transform.childCount);
        var slot = GameObject.Find("room_list/Dust_speed").transform;
        // Each entry shows its players out of 100 and an icon named after its map.
        Assert.Equal(("3/100", "icon_Dust"), (slot.Find("room_play").GetComponent<Text>().text, slot.Find("Image").GetComponent<Image>().sprite.name));
        slot.GetComponent<spectatorConnect>().setTargetConnect();
        // Choosing an entry stores its room and map for spectating.
        Assert.Equal(("Dust_speed", "Dust"), (Globals.MP_SpectatorViewRoom, Globals.MP_SpectatorViewMap));

        var race = GameObject.Find("race_panel").transform;
        var open = race.GetChild(1).GetComponent<raceblock>();
        // The room name "bad guys" is shown masked as "*** guys". The title is the text after the
        // colon in the map value.
        Assert.Equal(("*** guys", "Fun run", "Players: 1"), (open.room_nameshown.text, open.roommapshown.text, open.player_count.text));
        Assert.True(open.notloaded.activeSelf);
        // Besides child 0, only the open race is listed; the private one stays hidden until the
        // private filter is on.
        Assert.Equal(2, race.childCount);
        // A race room added later appears after one frame, without a refresh.
        PhotonNetwork.AddRoom("gorace_late", Map("Canyon:Late"), "h");
        StandIn.Frame();
        Assert.Equal("Late", race.GetChild(2).GetComponent<raceblock>().roommapshown.text);
        mp.race_privatective(true);
        var locked = race.GetChild(1).GetComponent<raceblock>();
        // With the private filter on, "Secretprivate:1234" splits into the title "Secret" and the
        // password "1234".
        Assert.Equal(("locked", "Secret", "1234"), (locked.room_nameshown.text, locked.roommapshown.text, locked.password.GetComponentInChildren<Text>().text));
        // Create mode hides the race blocks, but not through the "no rooms" notice.
        mp.race_createactive(true);
        Assert.False(race.GetChild(1).gameObject.activeSelf);
        Assert.False(GameObject.Find("race_notrooms"));
        mp.race_createactive(false);

        mp.race_joinwin.SetActive(true);
        mp.race_joinwinname.text = "locked";
        // The join window stays open while its named room still exists. Once the room is gone, the
        // next refresh closes it and shows the "no rooms" notice.
        mp.race_privatective(true);
        Assert.True(mp.race_joinwin.activeSelf);
        PhotonNetwork.cloud.RemoveAll(r => r.Name == "gorace_locked");
        mp.race_privatective(true);
        Assert.False(mp.race_joinwin.activeSelf);
        Assert.True(GameObject.Find("race_notrooms"));

        mp.multiplayerExit();
        StandIn.Frame();
        // Leaving multiplayer disconnects after one frame.
        Assert.False(PhotonNetwork.connected);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J14_connect_is_refused_offline_unsigned_or_unreachable()
    {
        // Three refusals: no web shows the no-internet error, Google Play Games turned off shows
        // the not-signed-in error without connecting, and an unreachable server shows the
        // no-internet error one frame later.
        Web(false);
        Assert.True(Host.ToMenu());
        Find<multiplayerManager>().multiplayerEnter();
        Assert.True(GameObject.Find("error_nointernet"));
        Web(true);
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("useGPGS", 0)));
        Find<multiplayerManager>().multiplayerEnter();
        Assert.True(GameObject.Find("error_notsignedin"));
        Assert.False(PhotonNetwork.connected);
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("useGPGS", 1)));
        PhotonNetwork.unreachable = true;
        Find<multiplayerManager>().multiplayerEnter();
        StandIn.Frame();
        Assert.True(GameObject.Find("error_nointernet"));
    }

    [Fact]
    public void J15_viewer_spawns_targets_the_host_and_follows_it()
    {
        Lobby();
        Find<modeManager>().setMode_MP_Spectator();
        // The viewer role is set directly so that playing the map spawns a spectator rather than a
        // player.
        Globals.isMP_SpectatorHost = false;
        Globals.isMP_SpectatorView = true;
        PhotonNetwork.AddRoom("Canyon", Map("Canyon"), "host1");
        Find<menuManager>().playMap("Canyon");
        Assert.True(StandIn.Until(() => Host.In("Canyon") && PhotonNetwork.room != null, 300));
        var host = PhotonNetwork.playerList.Single(p => p.NickName == "host1");
        // The host's player object is spawned at z = 5 to serve as the spectator's target.
        var hostObj = PhotonNetwork.InstantiateRemote(host, "FPSControllerBhop", new Vector3(0, 1, 5), Quaternion.identity);
        Assert.True(StandIn.Until(() => GameObject.Find("spectator_local"), 120));
        StandIn.Frames(2);
        var sp = GameObject.Find("spectator_local").GetComponent<BHopSpectator>();
        Assert.Equal(hostObj.transform, sp.target);
        // The spectator sends RPC_Connect to the host, with its own view id as the second
        // argument.
        Assert.Contains(PhotonNetwork.remoteRpcs, r => r.method == "RPC_Connect" && r.target == host.ToString() && (int)r.args[1] == sp.photonView.viewID);
        // While spectating, the view canvas replaces the game canvas.
        Assert.True(GameObject.Find("viewCanvas"));
        Assert.False(GameObject.Find("gameCanvas"));

        // Incoming RPCs drive the view UI: speed is shown to two decimals, and a timer started at
        // 3 reads 4 a second later.
        sp.photonView.Run("RPC_SyncSpeed", 12.5f);
        Assert.StartsWith("Speed: 12.50", Label("viewCanvas/SpeedText").text);
        sp.photonView.Run("RPC_TimeStart", 3f);
        StandIn.Seconds(1);
        Assert.Equal(4, float.Parse(Label("viewCanvas/SecondsText").text.TrimEnd('s', ' ')), 0);
        sp.photonView.Run("RPC_PListSync", 2, new[] { "me", "other" });
        // The list sync writes each name followed by a newline.
        Assert.Equal("me\nother\n", Label("viewCanvas/hostVList").text);

        Vector3 cam = sp.sp_Camera.transform.position;
        StandIn.Seconds(1.2f);
        // Over 1.2 s, the camera moves closer to the target than where it started.
        Assert.True(Vector3.Distance(sp.sp_Camera.transform.position, hostObj.transform.position) < Vector3.Distance(cam, hostObj.transform.position));
        // Changing the view turns on the target's first-person camera, hides its body and places
        // the camera at it.
        Find<obmanka2>().changeView();
        StandIn.Frame();
        Assert.True(hostObj.transform.Find("FirstPersonCharacter").gameObject.activeSelf);
        Assert.False(hostObj.transform.Find("body").gameObject.activeSelf);
        Assert.Equal(hostObj.transform.Find("FirstPersonCharacter").position, sp.sp_Camera.transform.position);
        var host2 = PhotonNetwork.AddRemotePlayer("host2");
        PhotonNetwork.InstantiateRemote(host2, "FPSControllerBhop", new Vector3(0, 1, 9), Quaternion.identity);
        StandIn.Frame();
        // Moving on to a second host restores the old target's third-person body and turns off its
        // first-person camera.
        Find<obmanka2>().nextTarget();
        StandIn.Frame();
        Assert.NotEqual(hostObj.transform, sp.target);
        Assert.False(hostObj.transform.Find("FirstPersonCharacter").gameObject.activeSelf);
        Assert.True(hostObj.transform.Find("body").gameObject.activeSelf);
        PhotonNetwork.RemoveRemotePlayer(host2);

        // changeMode turns the viewer into a player in the same room, which now counts 2 with the
        // host, and marks this client as a host.
        Find<obmanka2>().changeMode();
        Assert.True(StandIn.Until(() => GameObject.Find("playa_local"), 300));
        Assert.Equal("Canyon", PhotonNetwork.room.Name);
        Assert.Equal(2, PhotonNetwork.room.PlayerCount);
        Assert.True(Globals.isMP_SpectatorHost);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J15_host_counts_its_viewers_and_syncs_them()
    {
        Lobby();
        Find<modeManager>().setMode_MP_Spectator();
        var me = Host.Play("Canyon");
        Assert.NotNull(me);
        var viewer = PhotonNetwork.AddRemotePlayer("watcher");
        var spectator = PhotonNetwork.InstantiateRemote(viewer, "FPSControllerSpectator", Vector3.zero, Quaternion.identity);
        StandIn.Frame();
        // An incoming connect with a name and a view id adds that viewer to the count and the
        // list, and answers with a list sync.
        me.photonView.Run("RPC_Connect", "watcher", spectator.GetComponent<PhotonView>().viewID);
        Assert.Equal("Spectators: 1", Label("gameCanvas/hostViewers").text);
        Assert.Equal("watcher\n", Label("gameCanvas/hostVList").text);
        Assert.Contains(PhotonNetwork.remoteRpcs, r => r.method == "RPC_PListSync" && r.target == viewer.ToString());
        Host.Touch();
        StandIn.Frames(5);
        // Once play starts, the host sends speed updates to the viewer within five frames.
        Assert.Contains(PhotonNetwork.remoteRpcs, r => r.method == "RPC_SyncSpeed" && r.target == viewer.ToString());

        PhotonNetwork.RemoveRemotePlayer(viewer);
        StandIn.Frame();
        // After the viewer leaves, the count drops to 0 and nothing further is addressed to it.
        Assert.Equal("Spectators: 0", Label("gameCanvas/hostViewers").text);
        PhotonNetwork.remoteRpcs.Clear();
        StandIn.Frames(5);
        Assert.DoesNotContain(PhotonNetwork.remoteRpcs, r => r.target == viewer.ToString());

        // changeMode takes the host over to the spectator side.
        Find<obmanka>().changeMode();
        Assert.True(StandIn.Until(() => GameObject.Find("spectator_local"), 300));
        Assert.True(Globals.isMP_SpectatorView);
    }

    [Fact]
    public void J16_race_created_counts_down_waits_for_two_and_the_finisher_wins()
    {
        Lobby();
        Find<modeManager>().setMode_MP_RaceBhop();
        GameObject.Find("race_create").GetComponent<Toggle>().isOn = true;
        var mp = Find<multiplayerManager>();
        mp.race_createname.text = "fun";
        mp.race_createtitle.text = "Fun";
        var me = Host.Play("Canyon", "race_createpanel/race_maps");
        Assert.NotNull(me);
        // The create name becomes the room "gorace_fun", and its map value is the map name, a
        // colon and the title.
        Assert.Equal("Canyon:Fun", PhotonNetwork.cloud.Single(r => r.Name == "gorace_fun").CustomProperties["map"]);
        var rc = Find<raceController>();
        Host.Touch();
        // The race countdown starts at 30.
        Assert.Equal("Race starts in: 30", rc.raceUIs[0].text);
        me.transform.position = new Vector3(0, 1, 57);
        // Reaching the finish before the start only shows "Wait for start!".
        Assert.True(StandIn.Until(() => rc.raceUIs[1].text == "Wait for start!", 120));
        StandIn.Seconds(31);
        // Past the countdown, racebegan is set.
        Assert.True(rc.racebegan);
        Assert.StartsWith("Race starts in: 2", rc.raceUIs[0].text);

        var rival = PhotonNetwork.AddRemotePlayer("rival");
        PhotonNetwork.InstantiateRemote(rival, "FPSControllerBhop", new Vector3(5, 1, 0), Quaternion.identity);
        var watcher = PhotonNetwork.AddRemotePlayer("watcher");
        PhotonNetwork.InstantiateRemote(watcher, "FPSControllerSpectator", Vector3.zero, Quaternion.identity);
        PhotonNetwork.InstantiateRemote(PhotonNetwork.AddRemotePlayer("fan"), "FPSControllerSpectator", Vector3.zero, Quaternion.identity);
        StandIn.Seconds(2);
        // The player count includes spectators. The list marks the local player with "(you)" and
        // spectators with "(spectator)".
        Assert.Equal("Players: 4", rc.raceUIs[2].text);
        Assert.Equal("tester (you)\nrival\nwatcher (spectator)\nfan (spectator)\n", rc.raceUIs[3].text);
        PhotonNetwork.RemoveRemotePlayer(watcher);
        StandIn.Seconds(2);
        // A spectator who leaves drops off the list within two seconds.
        Assert.Equal("tester (you)\nrival\nfan (spectator)\n", rc.raceUIs[3].text);
        Assert.True(StandIn.Until(() => !rc.racebegan, 2000));
        // When the race ends, timeScale is left at 1.
        Assert.Equal(1, Time.timeScale);

        me.transform.position = new Vector3(0, 1, 57);
        // Jumping straight to the finish is rejected as "Unreal time, try again!".
        Assert.True(StandIn.Until(() => rc.raceUIs[1].text == "Unreal time, try again!", 120));
        StandIn.Seconds(3);
        Assert.True(Host.Strafe(() => rc.raceUIs[1].text.StartsWith("You win")));
        // A valid win pays 20 points, and racebegan is set again afterwards.
        Assert.EndsWith("You earned: 20 BP", rc.raceUIs[1].text);
        Assert.Equal(20, (int)Globals.points);
        Assert.True(rc.racebegan);

        Assert.True(StandIn.Until(() => !rc.racebegan, 2000));
        PhotonNetwork.room.SetCustomProperties(Map("Canyon:Fun"));
        // An incoming RaceFinish shows the winner's name and time.
        rc.photonView.Run("RaceFinish", "rival", "9.5 s");
        StandIn.Seconds(0.2f);
        Assert.Equal("rival wins!!!\nTime: 9.5 s", rc.raceUIs[1].text);
        Assert.True(rc.racebegan);
    }

    [Fact]
    public void J16_J17_a_race_another_client_opened_is_joined_from_its_block()
    {
        Lobby();
        Find<modeManager>().setMode_MP_RaceSpeed();
        PhotonNetwork.AddRoom("gorace_sprint", Map("Dust:Sprintprivate:42"), "opener");
        var mp = Find<multiplayerManager>();
        // The private filter lists "Sprintprivate:42" as a private race with password 42.
        mp.race_privatective(true);
        GameObject.Find("race_panel").transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
        // Clicking the block fills the join window with the room name without its "gorace_"
        // prefix.
        Assert.Equal("sprint", mp.race_joinwinname.text);
        GameObject.Find("race_joinwin/race_joinbtn").GetComponent<Button>().onClick.Invoke();
        Assert.True(StandIn.Until(() => Host.In("Dust") && GameObject.Find("playa_local"), 600));
        // Joining loads Dust into "gorace_sprint" together with its opener.
        Assert.Equal(("gorace_sprint", 2), (PhotonNetwork.room.Name, PhotonNetwork.room.PlayerCount));
        // In race mode, chat uses the race app id and a channel named after the room.
        Assert.Equal(("CHAT_APP_ID_RACE", "gorace_sprint"), (Find<ChatNewGui>().chatClient.AppId, Find<ChatNewGui>().chatClient.PublicChannels.Single()));

        // left alone, the countdown restarts and the room keeps its title and password
        PhotonNetwork.RemoveRemotePlayer(PhotonNetwork.playerList.Single(p => p.NickName == "opener"));
        object val = PhotonNetwork.room.CustomProperties["val"];
        // Waits for the "val" property to change while the map value, with its title and password,
        // stays the same.
        Assert.True(StandIn.Until(() => !Equals(PhotonNetwork.room.CustomProperties["val"], val), 2400));
        Assert.Equal("Dust:Sprintprivate:42", PhotonNetwork.room.CustomProperties["map"]);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J25_photon_test_scenes()
    {
        Host.Boot();
        PhotonNetwork.AddRoom("bhop_open", Map("Canyon"), "x", "y");
        StandIn.LoadScene("checkccus");
        StandIn.Frames(3);
        // The checkccus scene logs a countdown of "3", "2", "1", and then the open room's name
        // with its player count.
        Assert.Equal(new[] { "3", "2", "1" }, StandIn.log.SkipWhile(l => l != "3").Take(3));
        Assert.Single(StandIn.log, "bhop_open - 2");

        StandIn.LoadScene("photontest");
        StandIn.Frames(3);
        // photontest joins an existing open room.
        Assert.Equal("bhop_open", PhotonNetwork.room.Name);
        Assert.Contains("Joined Room", StandIn.log);

        PhotonNetwork.LeaveRoom();
        // With the only room closed, photontest instead creates a room named with the
        // "bhop_vallanex_" prefix for 32 players.
        PhotonNetwork.cloud.Single().IsOpen = false;
        StandIn.LoadScene("photontest");
        StandIn.Frames(3);
        Assert.StartsWith("bhop_vallanex_", PhotonNetwork.room.Name);
        Assert.Equal(32, PhotonNetwork.room.MaxPlayers);
    }
}
