/*
 * Maintains the game's configuration table. While the active scene has build index 0 to 2, it
 * polls a web server's Date header to set Globals.haveInternet. When online it downloads a
 * colon-separated config table once, and it mirrors that table into PlayerPrefs so the last copy
 * can be restored offline. configkeys holds the table as named lists of string values, which the
 * GetXByKey methods read. readstate turns true once configkeys holds data, whether from the
 * download, the cache or inspector values; readsucced turns true only after a download.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class ExcelParser : MonoBehaviour {
    [System.Serializable]
    public class configvals
    {
        public string keyname;
        public List<string> values = new List<string>();
        public configvals(string kname, List<string> vals)
        {
            keyname = kname;
            values = vals;
        }
    }

    private string url = "https://storage.example/goproj/configurations/configs.bcf";
    public List<configvals> configkeys = new List<configvals>();
    /// <summary>
    /// When true, nothing is downloaded, and configkeys changes only if a cache already exists.
    /// </summary>
    public bool mapparser = true;
    private string netTime;
    public bool readstate;
    public bool timestate;
    public bool readsucced;
    /// <summary>
    /// Setting this during a download ends the wait loop and runs the cache fallback instead.
    /// </summary>
    public bool stopdowloading;
    bool trytoread;
    float connectlosttimer;
    float connectlosttimer2;
  
    /// <summary>
    /// Any reply carrying a Date header counts as online, and a missing header leaves netTime null,
    /// which GetServTime reports as error. Clearing timestate lets Update start the next request.
    /// </summary>
    IEnumerator GetInternetTime()
    {
        UnityWebRequest myHttpWebRequest = UnityWebRequest.Get("http://www.microsoft.com");

        yield return myHttpWebRequest.Send();
        //  Read HTTP response header date which should contain date and time on remote server
        //  (in GMT time format)
        netTime = myHttpWebRequest.GetResponseHeader("date");
        myHttpWebRequest.Dispose();
        timestate = false;
    }

    IEnumerator loadconfigs(string url)
    {
        WWW www = new WWW(url);

        while (!www.isDone) {
            if (stopdowloading || Globals.haveInternet == false) {
                break;
            }
            yield return null;
        }

        if (stopdowloading || Globals.haveInternet == false) {
            noconect();
        } else {
            // Row 0 names the columns. Later rows, up to a //parametrs line, each add one value
            // per column. Every row after that line has the form key:value:value and becomes its
            // own key. For header a:b, row 1:2 and, after the marker, c:x:y, the result is a=[1],
            // b=[2], c=[x,y].
            string[] rows = www.text.Split('\n');
            bool paramstate = false;
            string condigs = string.Empty;
            configkeys = new List<configvals>();
            for (int i = 0; i < rows.Length; i++) {
                if (i == 0) {
                    for (int j = 0; j < rows[i].Split(':').Length; j++) {
                        configkeys.Add(new configvals(rows[i].Split(':')[j], new List<string>()));
                        condigs += "CK_" + rows[i].Split(':')[j] + ":";
                    }
                }
                if (paramstate) {
                    configkeys.Add(new configvals(rows[i].Split(':')[0], new List<string>()));
                    condigs += "CK_" + rows[i].Split(':')[0] + ":";
                    configkeys[configkeys.Count - 1].values.AddRange(rows[i].Replace(rows[i].Split(':')[0] + ":", string.Empty).Split(':'));
                } else if (rows[i].IndexOf("//parametrs") >= 0) {
                    paramstate = true;
                } else if (string.IsNullOrEmpty(rows[i]) == false && i != 0 && rows[i].IndexOf("//") < 0) {
                    for (int j = 0; j < rows[i].Split(':').Length; j++) {
                        configkeys[j].values.Add(rows[i].Split(':')[j]);
                    }
                }
            }

            // ConfigKeysCount stores the CK_-prefixed key list without its trailing colon. Each
            // CK_ key stores its values joined by colons and is matched to configkeys by position,
            // since both were built in the same order.
            PlayerPrefs.SetString("ConfigKeysCount", condigs.Substring(0, condigs.Length - 1));

            for (int i = 0; i < condigs.Substring(0, condigs.Length - 1).Split(':').Length; i++) {
                PlayerPrefs.SetString(condigs.Substring(0, condigs.Length - 1).Split(':')[i], string.Join(":", configkeys[i].values.ToArray()));
            }

            readstate = true;
            readsucced = true;
        }
        www.Dispose();
    }

    void StartRead () {
        if (mapparser == false && Globals.haveInternet) {
            print("hey");
            StartCoroutine(loadconfigs(url));
        } else {
            print("hey2");
            noconect();
        }
    }

    void noconect () {
        // A cache with two or more keys is loaded. A single-key cache is rewritten from the
        // current configkeys. With no cache, current values are written only when mapparser is
        // false; otherwise readstate stays false.
        if (PlayerPrefs.HasKey("ConfigKeysCount")) {
            var values = PlayerPrefs.GetString("ConfigKeysCount").Split(':');

            if (values.Length > 1) {
                configkeys = new List<configvals>();
                for (int i = 0; i < values.Length; i++) {
                    configkeys.Add(new configvals(values[i].Replace("CK_", string.Empty), new List<string>(PlayerPrefs.GetString(values[i]).Split(':'))));
                }
                readstate = true;
            } else {
                PlayerPrefs.DeleteKey("ConfigKeysCount");

                string condigs1 = string.Empty;
                for (int i = 0; i < configkeys.Count; i++) {
                    var key = "CK_" + configkeys[i].keyname;
                    condigs1 += key + ":";
                    PlayerPrefs.SetString(key, string.Join(":", configkeys[i].values.ToArray()));
                }
                condigs1 = condigs1.Substring(0, condigs1.Length - 1);
                PlayerPrefs.SetString("ConfigKeysCount", condigs1);

                readstate = true;
            }
        } else if (mapparser == false) {
            string condigs = string.Empty;
            for (int i = 0; i < configkeys.Count; i++) {
                var key = "CK_" + configkeys[i].keyname;
                condigs += key + ":";
                PlayerPrefs.SetString(key, string.Join(":", configkeys[i].values.ToArray()));
            }
            condigs = condigs.Substring(0, condigs.Length - 1);
            PlayerPrefs.SetString("ConfigKeysCount", condigs);

            readstate = true;
        }
    }

    public void Start () {
        readstate = false;
        readsucced = false;
        trytoread = false;
    }

    void Update () {
        if (SceneManager.GetActiveScene().buildIndex < 3) {
            connectlosttimer += Time.deltaTime;
            connectlosttimer2 += Time.deltaTime;
            // A new time request starts as soon as the previous one clears timestate, and also
            // every 2 seconds regardless.
            if (timestate == false || connectlosttimer > 2.0f) {
                StartCoroutine(GetInternetTime());
                timestate = true;
                connectlosttimer = 0.0f;
            }

            Globals.haveInternet = GetServTime() != "error";

            // After 2 seconds offline the cache is loaded once. trytoread then also blocks any
            // download until Start resets it.
            if (connectlosttimer2 > 2.0f && Globals.haveInternet == false) {
                if (trytoread == false) {
                    noconect();
                    trytoread = true;
                }
                connectlosttimer2 = 0.0f;
            }

            if (readstate == false && trytoread == false && Globals.haveInternet) {
                StartRead();
                trytoread = true;
            }
        }
    }

    /// <summary>
    /// Returns the value count of the last key with this name, or 0 if no key matches.
    /// </summary>
    public int GetLentghByKey (string keyname) {
        int returner = 0;
        for (int i = 0; i < configkeys.Count; i++) {
            if (configkeys[i].keyname == keyname) {
                returner = configkeys[i].values.Count;
            }
        }
        return returner;
    }

    public string GetValueByKey (string keyname, int valnum) {
        string returner = string.Empty;
        for (int i = 0; i < configkeys.Count; i++) {
            if (configkeys[i].keyname == keyname) {
                if (valnum < configkeys[i].values.Count && valnum >= 0) {
                    returner = configkeys[i].values[valnum];
                } else {
                    // An out-of-range valnum returns the last value: with values [a,b], valnum 5
                    // returns b. A missing key returns an empty string.
                    returner = configkeys[i].values[configkeys[i].values.Count - 1];
                    print("configs valnum is out of range");
                }
                break;
            }
        }
        return returner;
    }

    public List<string> GetArrayByKey (string keyname) {
        List<string> returner = new List<string>();
        for (int i = 0; i < configkeys.Count; i++) {
            if (configkeys[i].keyname == keyname) {
                // The stored list itself is returned, so a caller's edits change configkeys. A
                // missing key yields a new empty list.
                returner = configkeys[i].values;
                break;
            }
        }
        return returner;
    }

    public string GetServTime () {
        return netTime != null ? netTime : "error";
    }
}
