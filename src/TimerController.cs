/*
 * Measures the time since a saved moment using Environment.TickCount. SetLastTime stores the
 * current count under "LastSTime". UpdateTimer compares that saved count with the current one and
 * keeps the difference for GetTimerValue. The object survives scene loads.
 */
using UnityEngine;

public class TimerController : MonoBehaviour {

    private System.TimeSpan curentvalue;
    private System.TimeSpan lastvalue;
    private System.TimeSpan finalvalue;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void test()
    {
        UpdateTimer();
        print(GetTimerValue());
    }

    public System.TimeSpan GetTimerValue()
    {
        return finalvalue;
    }

    /// <summary>
    /// Returns false when no time has been saved, and in that case finalvalue keeps its previous
    /// value.
    /// </summary>
    public bool UpdateTimer()
    {
        bool res = true;
        // TickCount is milliseconds since boot, held in an int; read as unsigned it stays positive
        // past 24.9 days of uptime.
        curentvalue = System.TimeSpan.FromMilliseconds((uint)System.Environment.TickCount);

        if (PlayerPrefs.HasKey("LastSTime"))
        {
            lastvalue = System.TimeSpan.FromMilliseconds((uint)PlayerPrefs.GetInt("LastSTime"));
            // A saved count above the current one, as after a reboot, makes the whole uptime count
            // as elapsed.
            if (lastvalue > curentvalue)
                finalvalue = curentvalue;
            else
                finalvalue = curentvalue - lastvalue;
        }
        else
        {
            res = false;
        }
        
        

        return res;
    }

    public void SetLastTime()
    {
        // Stored as a signed int; UpdateTimer casts it back through uint, so counts past
        // int.MaxValue round-trip.
        PlayerPrefs.SetInt("LastSTime", System.Environment.TickCount);
        PlayerPrefs.Save();
    }

    public void DeleteLastTime()
    {
        PlayerPrefs.DeleteKey("LastSTime");
        PlayerPrefs.Save();
    }
}
