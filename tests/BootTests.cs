/*
 * Boot-path tests start the game through Host and check the state that startup leaves behind:
 * culture, frame rate, social platform and nickname, the downloaded config table and its
 * PlayerPrefs cache, the mode flags, and the map lists with their download record. Web answers
 * come from the folder-backed stub, and the stub delivers each answer only on a later StandIn
 * tick. A test must therefore step frames with StandIn.Frames or StandIn.Until before it reads any
 * result that arrives by download.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void J1_boot_signs_in_and_reaches_the_menu()
    {
        Assert.True(Host.ToMenu());
        Assert.Equal("en-US", CultureInfo.CurrentCulture.Name);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.Equal("tester", Globals.nickname);
        Assert.False(StandIn.quit);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J1_without_play_games_the_nickname_stays()
    {
        Host.Boot();
        // useGPGS is set to 0 after Boot but before any frame runs, so startup already sees it
        // off. The nickname then stays "playa" and the default local user stays signed out.
        PlayerPrefs.SetInt("useGPGS", 0);
        Assert.True(StandIn.Until(() => Host.In("menu")));
        Assert.Equal("playa", Globals.nickname);
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void J1_a_build_that_is_not_genuine_quits()
    {
        Host.Boot();
        Application.genuine = false;
        // Ten frames give the startup check time to run before quit is read.
        StandIn.Frames(10);
        Assert.True(StandIn.quit);
    }

    [Fact]
    public void J3_config_is_downloaded_cached_and_rebuilt_offline()
    {
        Assert.True(Host.ToMenu());
        var ep = Find<ExcelParser>();
        Assert.True(ep.readsucced);
        Assert.True(Globals.haveInternet);
        Assert.Equal(new[] { "Canyon", "Arena", "Dust" }, ep.GetArrayByKey("Map"));
        Assert.Equal("2", ep.GetValueByKey("MapVersions", 0));
        Assert.Equal("bad&ugly", ep.GetValueByKey("TitleConstraints", 0));
        // The cache joins the MapVersions column with ':' in the table's Map order: 2 for Canyon,
        // 1 for Arena and 3 for Dust.
        Assert.Equal("2:1:3", PlayerPrefs.GetString("CK_MapVersions"));
        Assert.False(Go("update_message"));

        // the next start reads a newer table online; a restart offline rebuilds that one from the cache
        string web = WebCopy(text => text.Replace("Versions:1", "Versions:2"));
        Assert.True(Host.ToMenu());
        StandIn.Frames(2);
        Assert.True(Go("update_message"));
        Directory.Delete(web, true);

        Web(false);
        Assert.True(Host.ToMenu());
        StandIn.Frames(2);
        ep = Find<ExcelParser>();
        Assert.False(Globals.haveInternet);
        // Offline the read fails, yet the table rebuilt from the cache still gives the newer
        // values, such as MapVersions 2 and JoySens 1.5.
        Assert.False(ep.readsucced);
        Assert.True(Go("update_message"));
        Assert.Equal("2", ep.GetValueByKey("MapVersions", 0));
        Assert.Equal("1.5", ep.GetValueByKey("JoySens", 0));
    }

    [Fact]
    public void J3_offline_first_start_uses_the_scene_defaults()
    {
        Web(false);
        Host.Boot();
        var ep = Find<ExcelParser>();
        Assert.True(StandIn.Until(() => ep.readstate, 600));
        Assert.Equal("1", ep.GetValueByKey("MapVersions", 0));
        // With no download, every key the scene defines is recorded with a "CK_" prefix, joined by
        // ':'.
        Assert.Equal("CK_Map:CK_Map id:CK_MapVersions:CK_Bunny Points:CK_Min time:CK_Versions:CK_JoySens:CK_TitleConstraints", PlayerPrefs.GetString("ConfigKeysCount"));
    }

    [Fact]
    public void J9_each_mode_sets_its_flags()
    {
        Assert.True(Host.ToMenu());
        var m = Find<modeManager>();
        void Check(System.Action set, bool race, bool offline, bool speedrun, bool surf, bool host, bool photonOffline)
        {
            set();
            // All eight flags are compared at once against shared Globals, so a flag left over
            // from the previous mode also fails the check. The two spectator-view and shadow flags
            // must be false for every mode.
            Assert.Equal((race, offline, speedrun, surf, host, false, false, photonOffline),
                (Globals.isRace, Globals.isOffline, Globals.isSpeedrun, Globals.isSurfMode, Globals.isMP_SpectatorHost, Globals.isMP_SpectatorView, Globals.isMP_Shadows, PhotonNetwork.offlineMode));
        }
        Check(m.setMode_Offline, false, true, false, false, false, true);
        Check(m.setMode_Speedrun, false, true, true, false, false, true);
        Check(m.setMode_Surf, false, true, true, true, false, true);
        Check(m.setMode_MP_Spectator, false, false, false, false, true, false);
        Check(m.setMode_MP_SpectatorWatch, false, false, true, false, true, false);
        Check(m.setMode_SurfMP, false, false, true, true, true, false);
        Check(m.setMode_MP_RaceSpeed, true, false, true, false, true, false);
        Check(m.setMode_MP_RaceSurf, true, false, true, true, true, false);
        Check(m.setMode_MP_RaceBhop, true, false, false, false, true, false);
        m.setDifficulty(2);
        Assert.Equal(2, Globals.difficulty);

        // not signed in, a host mode's level is played offline
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("useGPGS", 0)));
        Find<modeManager>().setMode_MP_Spectator();
        Assert.NotNull(Host.Play("Canyon"));
    }

    [Fact]
    public void J10_maps_sort_download_record_open_and_search()
    {
        Assert.True(Host.ToMenu());
        var mvc = Find<MapsVersionController>();
        // Each list is sorted by name, not kept in the table's order of Canyon, Arena, Dust.
        foreach (string list in new[] { "sp_maps", "race_createpanel/race_maps", "view_maps" })
            Assert.Equal(new[] { "Arena", "Canyon", "Dust" }, Enumerable.Range(0, 3).Select(i => Go("menuCanvas").transform.Find(list).GetChild(i).name));
        Assert.All(Scenes.Maps, m => Assert.False(mvc.IsMapUpToDate(m)));
        // One 0 per map means nothing has been downloaded yet.
        Assert.Equal("0~0~0", PlayerPrefs.GetString("CurMapVersions"));

        Find<modeManager>().setMode_Offline();
        Go("sp_maps/Dust").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        StandIn.Frames(3);
        // A stub WWW finishes only on its fourth tick, so after three frames the shown percentage
        // must still lie strictly between 0 and 100.
        Assert.InRange(float.Parse(Go("LoadProgUI").GetComponent<UnityEngine.UI.Text>().text.TrimEnd('%')), 1, 99);
        Assert.True(StandIn.Until(() => Host.In("Dust"), 300));
        StandIn.Frames(2);
        // Dust's entry, the third, now holds 3, its version in the table.
        Assert.Equal("0~0~3", PlayerPrefs.GetString("CurMapVersions"));
        Assert.NotNull(Go("Dust(Clone)"));

        Find<obmanka>().gameExit();
        Assert.True(StandIn.Until(Host.InMenu, 300));
        mvc = Find<MapsVersionController>();
        // Only the downloaded map counts as up to date after the round trip through the menu.
        Assert.True(mvc.IsMapUpToDate("Dust"));
        Assert.False(mvc.IsMapUpToDate("Canyon"));

        var search = Find<mapsearchHandler>();
        search.updateSearch("Ca");
        // Canyon is the only map whose name holds "Ca", so it alone stays active.
        Assert.Equal(new[] { "Canyon" }, search.maps_panel.Where(g => g.activeSelf).Select(g => g.name));
        Assert.Empty(Unexpected());
    }
}
