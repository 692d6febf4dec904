// What a player does, as steps the example and the tests share: start the player, reach the menu,
// play a map, touch, strafe.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    /// <summary>Points the web at stubs/web unless UNITY_WEB_FOLDER says otherwise.</summary>
    public static string WebFolder()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs", "web"))) return Path.Combine(d.FullName, "stubs", "web");
        return null;
    }

    /// <summary>A fresh start of the player at the boot scene.</summary>
    public static void Boot()
    {
        StandIn.Reset();
        Scenes.Register();
        StandIn.LoadScene("boot");
    }

    public static bool In(string scene) => SceneManager.GetActiveScene().name == scene;

    /// <summary>Boot (then the saved settings a test gives), sign-in and the menu, until the maps have been checked against the config.</summary>
    public static bool ToMenu(Action settings = null)
    {
        Boot();
        settings?.Invoke();
        return StandIn.Until(InMenu, 600);
    }

    /// <summary>The menu has started and checked the maps against the config.</summary>
    public static bool InMenu() => In("menu") && UnityEngine.Object.FindObjectOfType<MapsVersionController>()?.reseted == true;

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Plays a map from a menu list (the maps, or the race create panel's) until its level has wired the local player.</summary>
    public static BHopController Play(string map, string list = "sp_maps")
    {
        GameObject.Find(list + "/" + map).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        StandIn.Until(() => In(map) && GameObject.Find("playa_local") != null && Find<obmanka>().bhop_controller != null, 600);
        StandIn.Frames(2);
        return GameObject.Find("playa_local")?.GetComponent<BHopController>();
    }

    public static void Touch()
    {
        Input.touches.Add(new Touch { phase = TouchPhase.Began });
        StandIn.Frame();
        Input.touches.Clear();
        StandIn.Frame();
    }

    /// <summary>Alternates A and D, a quarter second each, until the condition holds.</summary>
    public static bool Strafe(Func<bool> until, float seconds = 60)
    {
        for (int i = 0; i < seconds * 2 && !until(); i++)
        {
            KeyCode k = i % 2 == 0 ? KeyCode.A : KeyCode.D;
            Input.Press(k);
            StandIn.Seconds(0.25f);
            Input.Release(k);
            StandIn.Seconds(0.25f);
        }
        return until();
    }
}
