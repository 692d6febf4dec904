/*
 * Plays the Canyon level through the GameTest helpers. Each fact builds the level, sometimes
 * seeding PlayerPrefs first, and starts play with a touch. It then moves the player directly, or
 * lets frames run until a global flag such as Globals.Finish or Globals.Dead changes. Results are
 * read back from PlayerPrefs, Globals, UI labels and objects found by type, so every check depends
 * on the scene keeping those in step. Several facts end by requiring that Unexpected() is empty,
 * so nothing unexpected was reported during the run.
 */
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Facts are grouped by prefix: J11 covers level play, J12 surfing, J13 skins and remote copies,
/// and J17 chat.
/// </summary>
public class LevelTests : GameTest
{
    /// <summary>Faces the player along the direction (degrees of yaw) from a spot, and lets it run.</summary>
    static void Put(BHopController p, float x, float z, float yaw)
    {
        // Only x and z vary. Height is fixed at 1, which is also the start height the jump check
        // measures its peak against.
        p.transform.position = new Vector3(x, 1, z);
        // Only yaw is set. For example, -90 faces the player along negative x, and 90 along
        // positive x.
        p.transform.rotation = Quaternion.Euler(0, yaw, 0);
    }

    [Fact]
    public void J11_play_to_the_finish_records_and_rewards()
    {
        BHopController p = Level();
        // The start prompt stays up until the first touch and is gone after it.
        Assert.True(Go("startText"));
        Host.Touch();
        Assert.False(Go("startText"));
        // Strafe must report success once Globals.Finish holds. That is, the level is finished by
        // steering, not by moving the player directly.
        Assert.True(Host.Strafe(() => Globals.Finish));
        var ob = Find<obmanka>();
        // The best time is stored in seconds under "Canyon_sp". Requiring more than 3 keeps a run
        // that is too fast out, because such a run records 0.
        float best = PlayerPrefs.GetFloat("Canyon_sp");
        Assert.True(best > 3);
        // The label is the float's default string plus " s"; for example, 12.34 shows "12.34 s".
        Assert.Equal(best + " s", ob.besttimeUI.text);
        Assert.Equal(Label("gameCanvas/SecondsText").text, ob.yourtimeUI.text);
        // A first valid finish pays 10 points and raises the saved rank to 1.
        Assert.Equal("10", ob.rewardUI.text);
        Assert.Equal(10, (int)Globals.points);
        Assert.Equal(1, PlayerPrefs.GetInt("rank"));
        Assert.True(Go("finishScreen"));

        // The leaderboard holds milliseconds: 12.345 s is 12345, checked within ±10 to allow for
        // rounding.
        LeaderboardScoreData_Check((long)(best * 1000));

        ob.gameNext();
        // Waiting for a different obmanka instance shows the scene really reloaded, not just that
        // Canyon is still open.
        Assert.True(StandIn.Until(() => Host.In("Canyon") && Find<obmanka>() != ob, 300));
        // The reload must not pay the reward or raise the rank a second time.
        Assert.Equal((10, 1), ((int)Globals.points, PlayerPrefs.GetInt("rank")));
        Assert.Empty(Unexpected());
    }

    /// <summary>
    /// Reads back the player's score on "board_canyon" and checks that it is within 10 of the
    /// expected milliseconds.
    /// </summary>
    static void LeaderboardScoreData_Check(long expected)
    {
        GooglePlayGames.BasicApi.LeaderboardScoreData data = null;
        // The callback only stores the result. The frame after it gives the callback its chance to
        // run before data is read; if it never ran, data stays null and the next line throws.
        PlayGamesPlatform.Instance.LoadScores("board_canyon", default, 1, default, default, d => data = d);
        StandIn.Frame();
        Assert.True(data.Valid);
        Assert.InRange(data.PlayerScore.value, expected - 10, expected + 10);
    }

    [Fact]
    public void J11_controls_turn_build_speed_jump_and_reset_a_speed_hack()
    {
        // The setup lambda runs before the level loads, so both prefs are in place when the
        // controller starts.
        BHopController p = Level(() => { PlayerPrefs.SetInt("enableSpeed", 1); PlayerPrefs.SetInt("enableSound", 1); });
        Host.Touch();
        float top = 0;
        // Tracks the peak height over 60 frames after the touch. Starting from y = 1, a range of
        // 1.5–2.5 means a jump of 0.5–1.5 units.
        for (int i = 0; i < 60; i++) { StandIn.Frame(); top = System.Math.Max(top, p.transform.position.y); }
        Assert.InRange(top, 1.5f, 2.5f);
        Assert.Contains(p.footsteps_def, p.audio_source.played);
        // Starting speed is 4, formatted to two decimals.
        Assert.Equal("Speed: 4.00", Label("gameCanvas/SpeedText").text);
        float yaw = p.transform.eulerAngles.y;
        // Holding A for half a second both turns the view and builds speed, as the checks below
        // require.
        Input.Press(KeyCode.A);
        StandIn.Seconds(0.5f);
        Input.Release(KeyCode.A);
        StandIn.Frame();
        Assert.InRange(p.speed, 7, 8.5f);
        // Adding 360 and taking the remainder measures the leftward turn in [0, 360): yaw 10
        // turning to 280 gives 90.
        Assert.InRange((yaw - p.transform.eulerAngles.y + 360) % 360, 80, 100);
        Assert.EndsWith(" s", Label("gameCanvas/SecondsText").text);
        // The timer has been counting since the touch, through the 60 frames and the half second
        // of turning.
        Assert.True(Globals.Time > 0.9f);

        // A sudden jump of 20 is undone within 0.2 s: speed returns exactly to defSpeed.
        p.speed += 20;
        StandIn.Seconds(0.2f);
        Assert.Equal(p.defSpeed, p.speed);
    }

    [Fact]
    public void J11_checkpoint_death_and_respawn_at_the_checkpoint()
    {
        // With auto respawn off, a death stays on the dead screen until the button is pressed.
        BHopController p = Level(() => PlayerPrefs.SetInt("enableAutoR", 0));
        Host.Touch();
        // Crossing z = 11 must register checkpoint 1.
        Assert.True(StandIn.Until(() => p.transform.position.z > 11, 600));
        var gm = Find<gameManager>();
        Assert.Equal(1, gm.lastrespID);
        // This spot and heading lead to a death; the auto-respawn fact reuses it.
        Put(p, -27, 15, -90);
        Assert.True(StandIn.Until(() => Globals.Dead, 300));
        Assert.True(Go("deadScreen"));
        // The chat panel is shown together with the dead screen.
        Assert.True(Go("CanvasChat/chat_panel"));
        Assert.Equal(1, p.curdies);

        // Pressing the respawn button clears the death flag, hides the dead screen and returns the
        // player to the checkpoint.
        Go("deadScreen/respButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(Globals.Dead);
        Assert.False(Go("deadScreen"));
        // Checked to one decimal place: the checkpoint sits at z = 10.
        Assert.Equal(10, p.transform.position.z, 1);
    }

    [Fact]
    public void J11_auto_respawn_and_the_ninth_death_ad_unless_no_ads()
    {
        BHopController p = Level(() => PlayerPrefs.SetInt("enableAutoR", 1));
        Host.Touch();
        // The pref seeded before loading shows up in Globals.AutoR.
        Assert.True(Globals.AutoR);
        Put(p, -27, 15, -90);
        Assert.True(StandIn.Until(() => Globals.Dead, 300));
        // Two frames are enough for auto respawn. Since no checkpoint was passed, the player is
        // back near the start (z < 1).
        StandIn.Frames(2);
        Assert.False(Globals.Dead);
        Assert.True(p.transform.position.z < 1);

        // With the counter at 8, the next death is the ninth. It shows one interstitial and resets
        // the counter to 0.
        Globals.adCount = 8;
        Put(p, -27, 15, -90);
        Assert.True(StandIn.Until(() => InterstitialAd.shown == 1, 300));
        Assert.Equal(0, Globals.adCount);

        // With noAds set, the same death only raises the counter to 9 and no second ad appears.
        // playerRespawn first clears the previous death.
        Globals.adCount = 8;
        Globals.noAds = true;
        Find<obmanka>().playerRespawn();
        Put(p, -27, 15, -90);
        Assert.True(StandIn.Until(() => Globals.Dead, 300));
        Assert.Equal(1, InterstitialAd.shown);
        Assert.Equal(9, Globals.adCount);
    }

    [Fact]
    public void J11_a_finish_at_or_under_min_time_earns_nothing()
    {
        BHopController p = Level();
        Host.Touch();
        // This point is at the finish, so the run ends almost at once, at or under the minimum
        // time.
        Put(p, 0, 57, 0);
        Assert.True(StandIn.Until(() => Globals.Finish, 120));
        var ob = Find<obmanka>();
        Assert.Equal("0", ob.rewardUI.text);
        // A run that is too fast shows cheat_info and records nothing: no points, no rank and no
        // best time.
        Assert.True(Go("cheat_info"));
        Assert.Equal(0, (int)Globals.points);
        Assert.Equal(0, PlayerPrefs.GetInt("rank"));
        Assert.Equal(0, PlayerPrefs.GetFloat("Canyon_sp"));
    }

    [Fact]
    public void J11_teleport_lift_and_praise_sound()
    {
        // This pref enables the praise sound checked below.
        BHopController p = Level(() => PlayerPrefs.SetInt("enableSoundSp1", 1));
        Host.Touch();
        Put(p, 27, 20, 90);
        // Starting at x = 27 and facing +x, the player must be moved past z = 24.5 and to x < 5
        // within the limit.
        Assert.True(StandIn.Until(() => p.transform.position.z > 24.5f && p.transform.position.x < 5, 120));

        Put(p, 0, 18, 0);
        StandIn.Seconds(0.6f);
        // Exactly one praise clip plays.
        Assert.Single(GameObject.Find("praise").GetComponent<AudioSource>().played);

        p.transform.position = new Vector3(20, 1, 2);
        // Vertical velocity is zeroed so that the rise above 5.3 can only come from the lift at
        // this spot.
        p.velocity.y = 0;
        Assert.True(StandIn.Until(() => p.velocity.y > 5.3f, 120));
    }

    [Fact]
    public void J11_pause_restart_exit_and_next_map()
    {
        BHopController p = Level();
        Host.Touch();
        var ob = Find<obmanka>();
        ob.PauseOn();
        Assert.True(Globals.Paused);
        // Pausing drops timeScale to almost 0; PauseOff must restore it to exactly 1.
        Assert.True(Time.timeScale < 0.001f);
        ob.PauseOff();
        Assert.Equal(1, Time.timeScale);
        StandIn.Seconds(1);
        // After a second of play, restart resets both the position (z = 0) and the timer to 0.
        ob.gameRestart();
        Assert.Equal(0, p.transform.position.z, 1);
        Assert.Equal(0, Globals.Time, 1);

        // With this saved value, gameNext moves on to Dust instead of reloading Canyon as in the
        // finish fact.
        PlayerPrefs.SetString("CurMapVersions", "2~0~3");
        ob.gameNext();
        Assert.True(StandIn.Until(() => Host.In("Dust"), 300));
        StandIn.Frames(30);
        Find<obmanka>().gameExit();
        Assert.True(StandIn.Until(Host.InMenu, 300));
        // Exiting to the menu must leave no Photon room joined.
        Assert.Null(PhotonNetwork.room);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J12_surf_ramp_switches_to_the_rigidbody_and_downhill_adds_speed()
    {
        Assert.True(Host.ToMenu());
        // Surf mode has to be chosen in the menu before playing, so Host.Play is used here instead
        // of Level.
        Find<modeManager>().setMode_Surf();
        BHopController p = Host.Play("Canyon");
        Host.Touch();
        var ob = Find<obmanka>();
        Put(p, -18.8f, 5, -11.5f);
        // Put only sets the heading here. The position is then replaced with a point above the
        // ramp so the player drops onto it.
        p.transform.position = new Vector3(-19.3f, 8, 2);
        Assert.True(StandIn.Until(() => p.issurfing, 120));
        // While surfing, the player component is disabled and the player2 rigidbody turns
        // non-kinematic. Both switch back once surfing stops.
        Assert.False(p.player.enabled);
        Assert.False(p.player2.isKinematic);
        // Holding the touch for 0.3 s on the ramp builds surfspeed above 0.
        ob.AddTouch();
        StandIn.Seconds(0.3f);
        Assert.True(p.surfspeed > 0);
        ob.DropTouch();
        Assert.True(StandIn.Until(() => p.player.enabled, 300));
        Assert.True(p.player2.isKinematic);

        var slider = Go("gameCanvas/surfcoef_slider").GetComponent<Slider>();
        // Each slider writes straight into its controller field and rewrites its label, for
        // example "SurfCoef: 12.5".
        slider.value = 12.5f;
        Assert.Equal(12.5f, p.surfcoef);
        Assert.Equal("SurfCoef: 12.5", slider.GetComponentInChildren<Text>().text);
        Go("gameCanvas/gravity_slider").GetComponent<Slider>().value = 30;
        Assert.Equal(30, p.surfgravity);
        Go("gameCanvas/sensivity_slider").GetComponent<Slider>().value = 2;
        Assert.Equal(2, p.sensitivitysurf);
        Assert.Equal("Sensivity: 2", Label("gameCanvas/sensivity_slider/label").text);
    }

    [Fact]
    public void J13_equipped_skins_show_in_hands_and_reach_remote_copies()
    {
        BHopController p = Level(() =>
        {
            // Seeds hands shown, character 1, knife item 12 and gloves 3 before the level starts.
            PlayerPrefs.SetInt("showHands", 1);
            PlayerPrefs.SetInt("SelectedCharacterId", 1);
            PlayerPrefs.SetInt("curr_invID", 12);
            PlayerPrefs.SetInt("curr_invIDGloves", 3);
        });
        var groups = new[] { p.handsKnife, p.handsBayonet, p.handsButterfly, p.handsKarambit, p.handsGlock18, p.handsUSP, p.handsAK47, p.handsM4A1, p.handsAWP };
        // Of all the hand groups, only the bayonet group is active, so item 12 equips the bayonet.
        Assert.Equal(new[] { p.handsBayonet }, groups.Where(g => g.activeSelf));
        Assert.Same(p.AnimControls[1], p.AnimCont);
        // The material comes from knife_invset[11] for item 12, which is one below the item
        // number.
        Assert.Same(p.knife_invset[11], p.bayonet1_vis.materials[0]);
        Assert.Equal("gloves_Latex", p.bayonet2_vis.materials[0].name);
        // The texture is chosen by the selected character index, here 1.
        Assert.Same(p.character_textures[1], p.bayonet2_vis.materials[1].mainTexture);
        var ac = p.AnimCont;
        Assert.True(ac.MainAnimators.Single(a => a.name == "Bayonet").weapon_object.activeSelf);
        Assert.Equal("Bayonet_anim", ac.myAnim.runtimeAnimatorController.name);
        Assert.Equal("tex_Latex", ac.main_renderer.materials[1].mainTexture.name);
        // SetAnimation sets the named bool and clears the previous one: after "death", "run" is
        // false.
        ac.SetAnimation("run");
        Assert.True(ac.myAnim.GetBool("run"));
        ac.SetAnimation("death");
        Assert.True(ac.myAnim.GetBool("death") && !ac.myAnim.GetBool("run"));

        var other = PhotonNetwork.AddRemotePlayer("rival");
        var copy = PhotonNetwork.InstantiateRemote(other, "FPSControllerBhop", Vector3.zero, Quaternion.identity).GetComponent<BHopController>();
        StandIn.Frame();
        // Only the second RPC argument changes here. Item 1 shows the knife group, 21 the Glock
        // group and 29 the AWP group, and changedWeapon names each in turn.
        foreach (var (knife, group) in new[] { (1, copy.handsKnife), (21, copy.handsGlock18), (29, copy.handsAWP) })
        {
            copy.photonView.Run("RPC_SyncSkins", 2, knife, 5, false);
            Assert.True(group.activeSelf);
            Assert.Equal("Knife Glok AWP".Split()[knife == 1 ? 0 : knife == 21 ? 1 : 2], copy.AnimCont.changedWeapon);
        }
        // Neither call moves changedWeapon away from AWP, and afterwards the copy uses
        // AnimControls[2].
        copy.photonView.Run("RPC_SyncSkins", 9, 1, 5, false);
        copy.photonView.Run("RPC_SyncSkins", 0, 12, 99, false);
        Assert.Same(copy.AnimControls[2], copy.AnimCont);
        Assert.Equal("AWP", copy.AnimCont.changedWeapon);
        // Rank 45 maps to the "rank2" sprite, the same border that getRang(45) = 2 gives in the
        // menu facts.
        copy.photonView.Run("RPC_SyncRank", 45);
        Assert.Equal("rank2", copy._rankUI.sprite.name);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J17_chat_follows_the_level()
    {
        BHopController p = Level();
        var chat = Find<ChatNewGui>();
        // In bhop mode, chat connects with its bhop app id, subscribes to a channel named after
        // the map, and uses the player id "tester".
        Assert.Equal("CHAT_APP_ID_BHOP", chat.chatClient.AppId);
        Assert.Equal(new[] { "Canyon" }, chat.chatClient.PublicChannels);
        Assert.Equal("tester", chat.chatClient.UserId);
        var ob = Find<obmanka>();
        // The chat panel is visible only while paused; restarting from pause hides it, and exiting
        // drops the chat client.
        ob.PauseOn();
        Assert.True(chat.chatPanel.activeSelf);
        ob.PauseOff();
        Assert.False(chat.chatPanel.activeSelf);
        ob.PauseOn();
        ob.gameRestart();
        Assert.False(chat.chatPanel.activeSelf);
        ob.gameExit();
        Assert.Null(chat.chatClient);
    }

    [Fact]
    public void J17_speedrun_uses_its_app_id_and_chat_off_still_starts()
    {
        Assert.True(Host.ToMenu());
        Find<modeManager>().setMode_Speedrun();
        Host.Play("Canyon");
        // Speedrun mode connects chat with its own app id.
        Assert.Equal("CHAT_APP_ID_SPEEDRUN", Find<ChatNewGui>().chatClient.AppId);
        Find<obmanka>().gameExit();
        Assert.True(StandIn.Until(Host.InMenu, 300));

        // With chat disabled, an offline level still starts, but no chat client is created and no
        // loading panel is shown.
        PlayerPrefs.SetInt("enableChat", 0);
        Find<modeManager>().setMode_Offline();
        Assert.NotNull(Host.Play("Canyon"));
        Assert.Null(Find<ChatNewGui>().chatClient);
        Assert.False(Go("CanvasChat/loading_panel"));
        Assert.Empty(Unexpected());
    }
}
