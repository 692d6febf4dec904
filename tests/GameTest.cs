using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the player afresh: online web, no saved prefs file, a known Play Games user.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        Web(true);
        File.Delete(prefsFile);
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", prefsFile);
        Environment.SetEnvironmentVariable("PLAYGAMES_USER", "tester");
        Environment.SetEnvironmentVariable("PLAYGAMES_ID", "tester-" + Guid.NewGuid());
        Globals.nickname = "playa";
        Globals.noAds = false;
        Globals.adCount = 0;
        Globals.inGame = false;
        UnityEngine.Random.InitState(7);
    }

    /// <summary>The player stops (writing its prefs) before its prefs file goes.</summary>
    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", null);
        StandIn.Reset();
        File.Delete(prefsFile);
    }

    protected static void Web(bool online) => Environment.SetEnvironmentVariable("UNITY_WEB_FOLDER", online ? Host.WebFolder() : "");

    /// <summary>Points the web at a copy of stubs/web with each file's text changed by edit; returns the copy's folder.</summary>
    protected static string WebCopy(Func<string, string> edit)
    {
        string web = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid());
        foreach (string f in Directory.GetFiles(Host.WebFolder(), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(web, Path.GetRelativePath(Host.WebFolder(), f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.WriteAllText(to, edit(File.ReadAllText(f)));
        }
        Environment.SetEnvironmentVariable("UNITY_WEB_FOLDER", web);
        return web;
    }

    /// <summary>Logged exceptions.</summary>
    protected static List<Exception> Unexpected() => StandIn.exceptions.ToList();

    protected static T Find<T>() where T : UnityEngine.Object => Host.Find<T>();
    protected static GameObject Go(string path) => GameObject.Find(path);
    protected static UnityEngine.UI.Text Label(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>();

    /// <summary>Menu, offline mode, the first map played until the local player is wired.</summary>
    protected static BHopController Level(System.Action settings = null, string map = "Canyon")
    {
        Assert.True(Host.ToMenu(settings));
        Find<modeManager>().setMode_Offline();
        BHopController p = Host.Play(map);
        Assert.NotNull(p);
        return p;
    }
}
