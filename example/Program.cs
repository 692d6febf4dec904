// The example: hosts the game as Unity would and plays it as a player does, twice; the second run
// starts with the first run's progress (PlayerPrefs are saved to UNITY_PREFS_FILE).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        // Each variable is only filled in when the caller has not set it, so an existing
        // environment value always wins; the prefs file falls back to a fixed name in the system
        // temp folder.
        if (Environment.GetEnvironmentVariable("UNITY_WEB_FOLDER") == null) Environment.SetEnvironmentVariable("UNITY_WEB_FOLDER", Host.WebFolder());
        if (Environment.GetEnvironmentVariable("UNITY_PREFS_FILE") == null) Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", Path.Combine(Path.GetTempPath(), "example-prefs.txt"));
        Console.WriteLine("web: " + Environment.GetEnvironmentVariable("UNITY_WEB_FOLDER") + ", saves: " + Environment.GetEnvironmentVariable("UNITY_PREFS_FILE"));
        // Both passes run the same steps in one process, so anything the first pass writes through
        // PlayerPrefs is already there when the second pass prints points, ready maps and recorded
        // versions.
        for (int run = 1; run <= 2; run++)
        {
            Console.WriteLine("== run " + run);
            // Host.ToMenu returning false ends the program with exit code 1 before any menu object
            // is looked up, since the Find calls below need the menu scene's objects.
            if (!Host.ToMenu()) { Console.WriteLine("the menu did not come up"); return 1; }
            // The points shown are the current text of shopManager's bpoints_text label, which
            // Scenes.Menu creates with "0".
            Console.WriteLine("nickname: " + Globals.nickname + ", points: " + Host.Find<shopManager>().bpoints_text.text);
            var mvc = Host.Find<MapsVersionController>();
            // Maps are filtered through MapsVersionController.IsMapUpToDate in Scenes.Maps order;
            // DefaultIfEmpty prints "none" instead of an empty list when no map passes.
            Console.WriteLine("maps ready: " + string.Join(", ", Scenes.Maps.Where(mvc.IsMapUpToDate).DefaultIfEmpty("none")));
            // Offline mode is set before Host.Play so the level starts in that mode.
            Host.Find<modeManager>().setMode_Offline();
            Console.WriteLine("offline mode; playing " + Scenes.Maps[0]);
            var player = Host.Play(Scenes.Maps[0]);
            // A null player from Host.Play means the level never produced one, and the program
            // exits with 1 rather than driving a missing player.
            if (player == null) { Console.WriteLine("the level did not start"); return 1; }
            Console.WriteLine("level " + Scenes.Maps[0] + " loaded; version recorded: " + PlayerPrefs.GetString("CurMapVersions"));
            Host.Touch();
            // Host.Strafe is given Globals.Finish as its stop condition, and its bool result tells
            // whether that condition became true.
            bool done = Host.Strafe(() => Globals.Finish);
            var ob = Host.Find<obmanka>();
            // The three values are read from obmanka's finish-screen labels, which Scenes.Level
            // places under finishScreen as yourtime, reward and besttime.
            Console.WriteLine(done ? "finish: time " + ob.yourtimeUI.text + ", reward " + ob.rewardUI.text + ", best " + ob.besttimeUI.text : "no finish");
            ob.gameExit();
            // The result of StandIn.Until is not used, so the next lines run whether or not the
            // menu came back within the 300 limit.
            StandIn.Until(Host.InMenu, 300);
            Console.WriteLine("back in the menu, points: " + Host.Find<shopManager>().bpoints_text.text);
            // Each entry is shortened to its exception type name and the trimmed first line of its
            // stack trace.
            foreach (var e in StandIn.exceptions) Console.WriteLine("engine log: " + e.GetType().Name + " " + e.StackTrace.Split('\n')[0].Trim());
        }
        return 0;
    }
}
