/*
 * Reports analytics events to AppMetrica from strings of the form name/key/value, either on enable
 * from myEvent or on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MetricaEventController : MonoBehaviour {
    public string myEvent;

    private Dictionary<string, object> EventDir = new Dictionary<string, object>();
    static Dictionary<string, object> EventDirStat = new Dictionary<string, object>();

    public void SendEvent(string val)
    {
        EventDir.Clear();
        // The string is split on '/': "menu/open/shop" gives the event "menu" with one parameter,
        // open = shop. At least three parts are needed, and any after the third are ignored.
        EventDir.Add(val.Split('/')[1], val.Split('/')[2]);
        AppMetrica.Instance.ReportEvent(val.Split('/')[0], EventDir);
        Debug.Log(val);
    }
    public static void SendEventStat(string val)
    {
        EventDirStat.Clear();
        EventDirStat.Add(val.Split('/')[1], val.Split('/')[2]);
        AppMetrica.Instance.ReportEvent(val.Split('/')[0], EventDirStat);
        Debug.Log(val);
    }
    public void OnEnable()
    {
        if(myEvent.Length > 0)
        {
            SendEvent(myEvent);
        }
    }
}
