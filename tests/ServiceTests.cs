/*
 * The tests start the game through Host, either at the menu or in a level, and then call the
 * service components they find in the scene. They advance frames or wait, and then assert on
 * PlayerPrefs, UI labels, logs and recorded events. They cover cloud save and load, cloud prefs,
 * score sync, interstitials and the no-ads buttons, analytics events, the UI upgrader, some small
 * display helpers and the saved-tick timer. Starting prefs are set in the callback given to
 * Host.ToMenu or Level. Open-ended waits go through StandIn.Until with a bound, and the test
 * asserts that the result is true.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Host, Find, Label, Level, Web, WebCopy and Unexpected all come from GameTest, and every test
/// here relies on them to start the game and reach objects.
/// </summary>
public class ServiceTests : GameTest
{
    [Fact]
    public void J18_cloud_save_then_load_restores_the_keys()
    {
        // The menu is reached with 300 points and rank 7 stored, which the save below must carry
        // to the cloud.
        Assert.True(Host.ToMenu(() => { PlayerPrefs.SetInt("bpoints", 300); PlayerPrefs.SetInt("rank", 7); }));
        var cloud = Find<cloudsaveManager>();
        cloud.Save();
        // Save shows cloud_panel at once. The panel vanishing within the bound marks the end of
        // the upload, after which the progress label reads 14/14.
        Assert.True(GameObject.Find("cloud_panel"));
        Assert.True(StandIn.Until(() => !GameObject.Find("cloud_panel"), 120));
        Assert.Equal("14/14", cloud._progr.text);

        // Points, rank and inventory are all changed so that every saved key differs from the
        // cloud copy. shopManager.Start is rerun so the label shows 0 before the load.
        Globals.spendPoints(300);
        PlayerPrefs.SetInt("rank", 0);
        Find<invManager>().AddItem(5);
        Find<shopManager>().Start();
        Assert.Equal("0", Label("bpoints_text").text);
        cloud.Load();
        Assert.True(StandIn.Until(() => !GameObject.Find("cloud_panel"), 300));
        // After the load the three prefs read 300, 7 and 1, the label shows 300 again, and the
        // first two knife slots are 1 and 0.
        Assert.Equal((300, 7, 1), (PlayerPrefs.GetInt("bpoints"), PlayerPrefs.GetInt("rank"), PlayerPrefs.GetInt("invKnives_count")));
        Assert.Equal("300", Label("bpoints_text").text);
        Assert.Equal(new[] { 1, 0 }, Find<invManager>().knives_slotsID.Take(2));
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J18_nothing_is_sent_unsigned_and_a_wrong_password_is_refused()
    {
        // A new user name per run keeps this test's cloud data apart from earlier runs.
        Environment.SetEnvironmentVariable("PLAYGAMES_USER", "saver-" + Guid.NewGuid());
        // The save runs with useGPGS 0. The signed-in load that follows leaves 0 points rather
        // than 40 or 5, so the unsigned save stored nothing.
        Assert.True(Host.ToMenu(() => { PlayerPrefs.SetInt("useGPGS", 0); PlayerPrefs.SetInt("bpoints", 40); }));
        Find<cloudsaveManager>().Save();
        StandIn.Seconds(1);
        Assert.True(Host.ToMenu(() => { PlayerPrefs.SetInt("useGPGS", 1); PlayerPrefs.SetInt("bpoints", 5); }));
        Find<cloudsaveManager>().Load();
        StandIn.Seconds(2);
        Assert.Equal(0, PlayerPrefs.GetInt("bpoints"));

        Find<cloudsaveManager>().Save();
        StandIn.Seconds(1);
        // Changing PLAYGAMES_ID after a signed save gives the next load another identity. The
        // points set to 9 stay 9, so that load changes nothing locally.
        Environment.SetEnvironmentVariable("PLAYGAMES_ID", "someone-else");
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("bpoints", 9)));
        Find<cloudsaveManager>().Load();
        StandIn.Seconds(2);
        Assert.Equal(9, PlayerPrefs.GetInt("bpoints"));
    }

    [Fact]
    public void J19_cloud_prefs_example_update_set_save_delete()
    {
        // Three frames after the scene loads, the example has logged its update and read TestKey1
        // as 2.
        Host.Boot();
        StandIn.LoadScene("cloudprefs");
        StandIn.Frames(3);
        Assert.Contains("Update Ready", StandIn.log);
        Assert.Contains("Get me 'TestKey1' value: 2", StandIn.log);
        // The three values are written with the cloud flag true and only pushed by Save(true).
        StandIn.Frame();
        CloudPrefs.PlayerPrefs.SetInt("Score", 1234, true);
        CloudPrefs.PlayerPrefs.SetFloat("Ratio", 0.25f, true);
        CloudPrefs.PlayerPrefs.Save(true);
        StandIn.Frame();

        // a restart of the same install: one example, the values read back as numbers
        Host.Boot();
        StandIn.LoadScene("cloudprefs");
        StandIn.Frames(3);
        Assert.Single(StandIn.log, "Update Ready");
        Assert.Contains("TestKey1 exist on the cloud?: True", StandIn.log);
        Assert.Equal((1234, 0.25f), (CloudPrefs.PlayerPrefs.GetInt("Score", true), CloudPrefs.PlayerPrefs.GetFloat("Ratio", true)));

        CloudPrefs.PlayerPrefs.UpdateFromCloud();
        StandIn.Frame();
        // TestKey10 is present in the cloud store after UpdateFromCloud. HasKey without the flag
        // reports false for it.
        Assert.True(CloudPrefs.PlayerPrefs.HasKey("TestKey10", true));
        Assert.False(CloudPrefs.PlayerPrefs.HasKey("TestKey10"));

        CloudPrefs.PlayerPrefs.SetFloat("Ratio", 0.5f, true);
        CloudPrefs.PlayerPrefs.SetString("Name", "bunny", true);
        CloudPrefs.PlayerPrefs.Save(true);
        CloudPrefs.PlayerPrefs.UpdateFromCloud();
        StandIn.Frame();
        Assert.Equal("bunny", CloudPrefs.PlayerPrefs.GetString("Name", true));
        // A cloud delete reaches the store only after Save(true). The next UpdateFromCloud shows
        // Ratio gone while Name stays.
        CloudPrefs.PlayerPrefs.DeleteKey("Ratio", true);
        CloudPrefs.PlayerPrefs.Save(true);
        StandIn.Frame();
        CloudPrefs.PlayerPrefs.UpdateFromCloud();
        StandIn.Frame();
        Assert.False(CloudPrefs.PlayerPrefs.HasKey("Ratio", true));
        Assert.True(CloudPrefs.PlayerPrefs.HasKey("Name", true));

        // DeleteAll(true) followed by Save clears every cloud key, Name included.
        CloudPrefs.PlayerPrefs.DeleteAll(true);
        CloudPrefs.PlayerPrefs.Save(true);
        StandIn.Frame();
        CloudPrefs.PlayerPrefs.UpdateFromCloud();
        StandIn.Frame();
        Assert.False(CloudPrefs.PlayerPrefs.HasKey("Name", true));

        // a fresh install (no saved prefs) has a store of its own
        CloudPrefs.PlayerPrefs.SetInt("Kept", 1, true);
        CloudPrefs.PlayerPrefs.Save(true);
        StandIn.Frame();
        // Emptying UNITY_PREFS_FILE before Boot is what makes the fresh install, so Kept, saved by
        // the old install, is not visible afterwards.
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", "");
        Host.Boot();
        CloudPrefs.PlayerPrefs.UpdateFromCloud();
        StandIn.Frame();
        Assert.False(CloudPrefs.PlayerPrefs.HasKey("Kept", true));

        string error = null;
        // The listener is attached before the web goes off so the message can be caught. With
        // Web(false), an update reports the host-resolution message.
        CloudPrefs.PlayerPrefs.connectionError.AddListener(e => error = e);
        StandIn.Frame();
        Web(false);
        CloudPrefs.PlayerPrefs.UpdateFromCloud();
        StandIn.Frame();
        Assert.Equal("Cannot resolve destination host", error);
    }

    [Fact]
    public void J20_record_sync_stores_each_maps_score_and_resumes()
    {
        Assert.True(Host.ToMenu());
        // Scores are stored divided by 1000: 12340 on canyon becomes Canyon_sp 12.34, and 33000 on
        // dust becomes 33.
        Social.ReportScore(12340, "board_canyon", null);
        Social.ReportScore(20500, "board_arena", null);
        Social.ReportScore(33000, "board_dust", null);
        var sync = Find<Sunchronization>();
        sync.Sync();
        StandIn.Frame();
        Assert.Equal(12.34f, PlayerPrefs.GetFloat("Canyon_sp"), 3);
        // One frame in, one of three maps is done, shown as 33%.
        Assert.Equal("33%", sync.SyncValueText.text);
        // AutoDistruct stops the sync midway: the object turns inactive and Dust_sp is never
        // written.
        sync.AutoDistruct();
        StandIn.Frames(2);
        Assert.False(sync.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("Dust_sp"));

        // On resume Canyon_sp stays absent while Dust_sp becomes 33, so the maps already handled
        // are not fetched again. At the end the text is back at 0% and the empty canyon stat reads
        // -.--.
        PlayerPrefs.DeleteKey("Canyon_sp");
        sync.gameObject.SetActive(true);
        sync.Sync();
        StandIn.Frames(4);
        Assert.False(PlayerPrefs.HasKey("Canyon_sp"));
        Assert.Equal(33f, PlayerPrefs.GetFloat("Dust_sp"));
        Assert.False(sync.gameObject.activeSelf);
        Assert.Equal("0%", sync.SyncValueText.text);
        Assert.Equal("33 s", Label("stat_Dust").text);
        Assert.Equal("-.--", Label("stat_Canyon").text);

        // with 23 maps each map is 4.35 %: the sync still reaches the end
        string web = WebCopy(text => text.Replace("//parametrs", string.Concat(Enumerable.Range(4, 20).Select(i => "Map" + i + ":board_" + i + ":1:10:3\n")) + "//parametrs"));
        Assert.True(Host.ToMenu());
        sync = Find<Sunchronization>();
        sync.Sync();
        Assert.True(StandIn.Until(() => !sync.gameObject.activeSelf, 120));
        Assert.Equal("0%", sync.SyncValueText.text);
        System.IO.Directory.Delete(web, true);
    }

    [Fact]
    public void J20_sync_offline_or_unsigned_calls_the_error()
    {
        // With useGPGS 0, Sync shows sync_error and the Sunchronization object is no longer found.
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("useGPGS", 0)));
        Find<Sunchronization>().Sync();
        Assert.True(GameObject.Find("sync_error"));
        Assert.False(Find<Sunchronization>());
    }

    [Fact]
    public void J21_ads_only_for_the_local_player_and_the_no_ads_buttons()
    {
        // A copy of the player prefab is spawned for the remote rival. Its GameOver shows no
        // interstitial, the local one shows one, and with noAds set the count stays at 1.
        BHopController p = Level();
        var other = PhotonNetwork.AddRemotePlayer("rival");
        var copy = PhotonNetwork.InstantiateRemote(other, "FPSControllerBhop", Vector3.zero, Quaternion.identity);
        StandIn.Frame();
        copy.GetComponent<AdMobManager>().GameOver();
        Assert.Equal(0, InterstitialAd.shown);
        p.admob_manager.GameOver();
        Assert.Equal(1, InterstitialAd.shown);
        Globals.noAds = true;
        p.admob_manager.GameOver();
        Assert.Equal(1, InterstitialAd.shown);

        Assert.True(Host.ToMenu());
        Assert.True(GameObject.Find("removeads_btn"));
        // Returning to the menu leaves noAds false again, even though the level set it.
        Assert.False(Globals.noAds);
        // The 450 ms sleep plus a frame let the handler's delayed update run. Success swaps
        // removeads_btn for restore_btn, and failure turns noAds off and brings removeads_btn
        // back.
        Find<NoAdsHandler>().subscribeSuccess();
        System.Threading.Thread.Sleep(450);
        StandIn.Frame();
        Assert.True(Globals.noAds);
        Assert.True(GameObject.Find("restore_btn"));
        Assert.False(GameObject.Find("removeads_btn"));
        Find<NoAdsHandler>().subscribeFailed();
        System.Threading.Thread.Sleep(450);
        StandIn.Frame();
        Assert.False(Globals.noAds);
        Assert.True(GameObject.Find("removeads_btn"));
    }

    [Fact]
    public void J22_analytics_events_and_on_enable()
    {
        Assert.True(Host.ToMenu());
        // Events are counted first, so index before is the event caused by opening shop_panel.
        int before = AppMetrica.Instance.events.Count;
        GameObject.Find("menuCanvas").transform.Find("shop_panel").gameObject.SetActive(true);
        var e = AppMetrica.Instance.events[before];
        Assert.Equal(("Menu", "Shop"), (e.name, e.parameters["Open"]));
        // The path is split on '/', and the third part is stored under the second as key:
        // Level/Finish/12 gives Finish = 12. A two-part path throws IndexOutOfRangeException.
        MetricaEventController.SendEventStat("Level/Finish/12");
        Assert.Equal("12", AppMetrica.Instance.events.Last().parameters["Finish"]);
        Assert.Throws<IndexOutOfRangeException>(() => MetricaEventController.SendEventStat("only/two"));
    }

    [Fact]
    public void J23_ui_upgrader_fonts_grids_back_key_slides_and_toggles()
    {
        Assert.True(Host.ToMenu());
        var ui = Find<UIUpgrader>();
        // In every mode three cells and two gaps fill 400: 3 × 126.67 + 2 × 10, then 3 × 100 + 2 ×
        // 50, then 3 × 93.33 + 2 × 60. Vertical mode restores the first layout.
        Assert.Equal(20, Label("menuCanvas/subtitle").fontSize);
        var grid = ui.ResizeGrids[0].targetGrid;
        Assert.Equal(380 / 3f, grid.cellSize.x, 2);
        Assert.Equal(100, grid.cellSize.y);
        Assert.Equal(10, grid.spacing.x);
        Assert.Equal(3, grid.constraintCount);
        ui.ResizeGrids[0].AutoSpacing = UIUpgrader.autosp.horizontal;
        StandIn.Frame();
        Assert.Equal(100, grid.cellSize.x, 2);
        Assert.Equal(50, grid.spacing.x, 2);
        ui.ResizeGrids[0].AutoSpacing = UIUpgrader.autosp.auto;
        StandIn.Frame();
        Assert.Equal(280 / 3f, grid.cellSize.x, 2);
        Assert.Equal(60, grid.spacing.x, 2);
        ui.ResizeGrids[0].AutoSpacing = UIUpgrader.autosp.vertical;
        StandIn.Frame();
        Assert.Equal(380 / 3f, grid.cellSize.x, 2);

        // SwipeFromLast hides the shop's back button until Escape has slid main_screen away and
        // slide_finished appears.
        Find<EveneSender>().UpdateEv();
        var shop = (RectTransform)GameObject.Find("menuCanvas").transform.Find("shop_screen");
        ui.SwipeFromLast(shop);
        Assert.False(shop.Find("back").gameObject.activeSelf);
        Input.Press(KeyCode.Escape);
        StandIn.Frame();
        Input.Release(KeyCode.Escape);
        Assert.True(StandIn.Until(() => !GameObject.Find("main_screen"), 300));
        Assert.True(shop.Find("back").gameObject.activeSelf);
        Assert.True(GameObject.Find("slide_finished"));

        // While blocker is active, Escape only sets NextScreen to shop. Once blocker is off,
        // Escape slides shop out, makes it LastScreen and leaves it inactive.
        GameObject.Find("menuCanvas").transform.Find("blocker").gameObject.SetActive(true);
        Input.Press(KeyCode.Escape);
        StandIn.Frame();
        Input.Release(KeyCode.Escape);
        Assert.Equal(shop, ui.NextScreen);
        GameObject.Find("blocker").SetActive(false);
        Input.Press(KeyCode.Escape);
        StandIn.Frame();
        Assert.Equal(shop, ui.LastScreen);
        Assert.True(StandIn.Until(() => !shop.gameObject.activeSelf, 300));
        Assert.True(GameObject.Find("slide_finished"));

        // With toggle 1 on, both graphics have alpha 0. Turning toggle 0 off raises graphic 0 to
        // alpha 255.
        ui.TogGroups[0].toggles[1].isOn = true;
        ui.ToggleGroupUpdate(0);
        Assert.Equal(new[] { 0f, 0f }, ui.TogGroups[0].graffics.Select(g => g.color.a));
        ui.TogGroups[0].toggles[0].isOn = false;
        ui.ToggleGroupUpdate(0);
        Assert.Equal(255f, ui.TogGroups[0].graffics[0].color.a);

        // After SliderReset, shop sits 20 past the canvas pixel width, matching four frames at 5
        // each.
        ui.SetSliderDir(5);
        ui.SliderUp(shop);
        StandIn.Frames(4);
        ui.SliderReset();
        StandIn.Frame();
        Assert.Equal(20, shop.anchoredPosition.x - GameObject.Find("menuCanvas").GetComponent<Canvas>().pixelRect.width, 1);

        // the canvas scales up mid-slide: the outgoing screen arrives first, the incoming one still ends the slide
        ui.SwipeFromLast(shop);
        StandIn.Frames(10);
        ui.canvas.scaleFactor = 2;
        Assert.True(StandIn.Until(() => shop.Find("back").gameObject.activeSelf, 300));
        // After the scale change mid-slide, shop still lands at x 0.
        Assert.Equal(0, shop.anchoredPosition.x);
    }

    [Fact]
    public void J23_small_helpers()
    {
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("bpoints", 550)));
        StandIn.Frame();
        // With 550 points, the coin sits at x −20.
        Assert.Equal(new Vector2(-20, 0), ((RectTransform)GameObject.Find("coin").transform).anchoredPosition);
        var spinner = GameObject.Find("spinner").transform;
        float z = spinner.eulerAngles.z, y = GameObject.Find("rotator").transform.eulerAngles.y;
        StandIn.Seconds(1);
        // Adding 360 before the modulo keeps the result positive across the wrap: going from 10 to
        // 220 gives (10 − 220 + 360) % 360 = 150.
        Assert.Equal(150, (z - spinner.eulerAngles.z + 360) % 360, 0);
        Assert.Equal(5, GameObject.Find("rotator").transform.eulerAngles.y - y, 1);
        GameObject.Find("spinner").GetComponent<fistmerightround>().ResetRotatiom();
        Assert.Equal(0, spinner.eulerAngles.z, 2);
        Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
        StandIn.Frame();
        // With the camera at yaw 90, the billboard's forward points along +x.
        Assert.Equal(1, GameObject.Find("billboard").transform.forward.x, 3);
        Assert.Equal("You are not connected to Google Play Game Services.", Label("error1_text").text);

        BHopController p = Level(() => PlayerPrefs.SetInt("showFPS", 1));
        Host.Touch();
        StandIn.Seconds(1.1f);
        // With showFPS 1, after a touch and 1.1 seconds, the counter shows 59 or 60 on the fps_bg
        // sprite.
        Assert.InRange(int.Parse(Label("gameCanvas/countFPS/fps_text").text), 59, 60);
        Assert.Equal("fps_bg", GameObject.Find("countFPS").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void J24_timer_counts_from_the_saved_ticks_and_survives_a_reboot()
    {
        Assert.True(Host.ToMenu());
        var timer = Find<TimerController>();
        // Without LastSTime, UpdateTimer returns false. Storing TickCount − 5000 gives 5 to 6
        // seconds.
        Assert.False(timer.UpdateTimer());
        PlayerPrefs.SetInt("LastSTime", Environment.TickCount - 5000);
        Assert.True(timer.UpdateTimer());
        Assert.InRange(timer.GetTimerValue().TotalSeconds, 5, 6);
        // A stored tick beyond now, int.MaxValue, makes the elapsed time about the current
        // TickCount in milliseconds.
        PlayerPrefs.SetInt("LastSTime", int.MaxValue);
        timer.UpdateTimer();
        Assert.InRange(timer.GetTimerValue().TotalMilliseconds, Environment.TickCount - 1000, Environment.TickCount);
        // SetLastTime restarts the count at 0 to 1 second, and DeleteLastTime makes UpdateTimer
        // return false again.
        timer.SetLastTime();
        timer.UpdateTimer();
        Assert.InRange(timer.GetTimerValue().TotalSeconds, 0, 1);
        timer.DeleteLastTime();
        Assert.False(timer.UpdateTimer());
    }
}
