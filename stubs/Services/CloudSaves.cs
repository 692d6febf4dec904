// Replacements for the cloud save services: SaveGamePro's SaveGameWeb and the CloudPrefs
// connector. They do the server's work themselves, in memory for the life of the process, and
// answer through the web stand-in: with the web offline every request is a network error, and
// SaveGameWeb refuses a request that names no user.
// Like a server, what they keep lasts for the life of the process, across engine resets.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace BayatGames.SaveGamePro.Networking
{
    public class SaveGameWeb
    {
        class Account { public string password; public Dictionary<string, string> values = new Dictionary<string, string>(); }
        static readonly Dictionary<(string url, string user), Account> server = new Dictionary<(string, string), Account>();

        readonly string url, username, password;
        string downloaded;
        public UnityWebRequest Request { get; private set; }

        public SaveGameWeb(string url, string secretKey, string username, string password)
        {
            this.url = url; this.username = username; this.password = password;
        }

        IEnumerator Ask(System.Func<Account, int> work)
        {
            Request = new UnityWebRequest(url);
            var op = new UnityWebRequestAsyncOperation();
            int status = 0;
            if (Web.Online && string.IsNullOrEmpty(username)) status = 400;
            else if (Web.Online)
            {
                var k = (url, username);
                if (!server.TryGetValue(k, out Account a)) server[k] = a = new Account { password = password };
                status = a.password != password ? 401 : work(a);
            }
            Request.Answer(status, "", op);
            yield return null;
        }

        public IEnumerator Save(string identifier, object value) => Ask(a => { a.values[identifier] = System.Convert.ToString(value); return 200; });
        public IEnumerator Download(string identifier) => Ask(a => { downloaded = a.values.TryGetValue(identifier, out string v) ? v : null; return 200; });
        public T Load<T>(T defaultValue) => downloaded == null ? defaultValue : (T)System.Convert.ChangeType(downloaded, typeof(T));
    }
}

/// <summary>The CloudPrefs service's connector: keeps the cloud's keys per user id, stored under "CloudPrefs_UID" (a new one when none is stored).</summary>
public class CloudPrefsConnector
{
    public enum QueryType { UPDT, SVAL, DKEY, DALL }
    public class ResponseEvent : UnityEvent<string, QueryType> { }
    [System.Serializable] class Entry { public string key, value, type; }

    static CloudPrefsConnector instance;
    static readonly Dictionary<string, Dictionary<string, Entry>> cloud = new Dictionary<string, Dictionary<string, Entry>>();
    static CloudPrefsConnector() { StandIn.OnReset(() => instance = null); }
    public static CloudPrefsConnector Instance => instance ?? (instance = new CloudPrefsConnector());
    public ResponseEvent responseCallback = new ResponseEvent();
    public static string GetErrorString() => "CPERROR:";

    public void SendQuery(QueryType type, string key, string value, string valueType)
    {
        string answer;
        if (!Web.Online) answer = GetErrorString() + "Cannot resolve destination host";
        else
        {
            if (!PlayerPrefs.HasKey("CloudPrefs_UID")) PlayerPrefs.SetString("CloudPrefs_UID", System.Guid.NewGuid().ToString());
            string uid = PlayerPrefs.GetString("CloudPrefs_UID");
            if (!cloud.TryGetValue(uid, out var keys)) cloud[uid] = keys = new Dictionary<string, Entry>();
            switch (type)
            {
                case QueryType.SVAL: keys[key] = new Entry { key = key, value = value, type = valueType }; answer = "OK"; break;
                case QueryType.DKEY: keys.Remove(key); answer = "OK"; break;
                case QueryType.DALL: keys.Clear(); answer = "OK"; break;
                default: answer = JsonUtility.ToJson(keys.Values.ToArray()); break;
            }
        }
        StandIn.Post(() => responseCallback.Invoke(answer, type));
    }
}
