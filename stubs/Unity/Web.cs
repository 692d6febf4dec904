// Stand-in for Unity's web access (UnityEngine.WWW, UnityEngine.Networking.UnityWebRequest),
// asset bundles, the Social API (UnityEngine.SocialPlatforms) and JsonUtility.
// UNITY_WEB_FOLDER names a local folder that plays the web: "scheme://host/path" reads
// "<folder>/host/path"; a missing file is an HTTP 404; every answer carries a Date header with the
// current UTC time. With no folder named, every request is a network error and the game is offline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    internal static class Web
    {
        public static string Folder => Environment.GetEnvironmentVariable("UNITY_WEB_FOLDER");
        public static bool Online => !string.IsNullOrEmpty(Folder) && Directory.Exists(Folder);
        /// <summary>Answers a GET: (status code, body); status 0 is a network error.</summary>
        public static (int status, string body) Get(string url)
        {
            if (!Online) return (0, null);
            var u = new Uri(url);
            string path = Path.Combine(Folder, u.Host + u.AbsolutePath.TrimEnd('/'));
            return File.Exists(path) ? (200, File.ReadAllText(path)) : (404, "");
        }
        internal static readonly List<Action> pending = new List<Action>();
        static Web()
        {
            StandIn.OnTick(() => { foreach (var a in pending.ToList()) a(); });
            StandIn.OnReset(() => { pending.Clear(); WWW.cache.Clear(); });
        }
        /// <summary>A download takes a few frames, moving its progress.</summary>
        public static void Later(int frames, Action<float> progress, Action done)
        {
            int n = 0; Action step = null;
            step = () => { n++; if (n < frames) progress(n / (float)frames); else { pending.Remove(step); done(); } };
            pending.Add(step);
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>An empty GameObject asset with that name (art is a blank placeholder).</summary>
        public Object LoadAsset(string assetName) => StandIn.Prefab(assetName, g => { });
    }

    public class WWW
    {
        internal static readonly Dictionary<(string, int), AssetBundle> cache = new Dictionary<(string, int), AssetBundle>();
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public AssetBundle assetBundle { get; private set; }

        public WWW(string url) : this(url, -1) { }
        WWW(string url, int version)
        {
            if (version >= 0 && cache.TryGetValue((url, version), out var b)) { assetBundle = b; isDone = true; progress = 1; return; }
            var (status, body) = Web.Get(url);
            Web.Later(4, p => progress = p, () =>
            {
                if (status == 0) error = "Cannot resolve destination host";
                else if (status != 200) error = status + " Not Found";
                else
                {
                    text = body;
                    if (version >= 0) cache[(url, version)] = assetBundle = new AssetBundle { name = body.Split('\n')[0].Trim() };
                }
                progress = 1; isDone = true;
            });
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, Math.Max(0, version));
        /// <summary>Nothing native is held here to release.</summary>
        public void Dispose() { }
    }

    // ---- Social API ----
    public static class Social
    {
        static ISocialPlatform _active;
        public static ISocialPlatform Active { get => _active ?? (_active = new Local()); set => _active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        static Social() { StandIn.OnReset(() => _active = null); }

        /// <summary>Unity's default platform: the local user is not signed in and cannot sign in here.</summary>
        class Local : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public string userName => "";
            public string id => "";
            public void Authenticate(Action<bool> callback) => callback(false);
            public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with these options also writes and reads public properties,
        /// dictionaries and top-level arrays, unlike Unity's JsonUtility, which handles only
        /// serializable fields of a class or struct.
        /// </summary>
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, opts);
        public static string ToJson(object o) => JsonSerializer.Serialize(o, o.GetType(), opts);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
    public interface IUserProfile { string userName { get; } string id { get; } }
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
    public interface IScore { long value { get; } }
    public interface ILeaderboard { string id { get; } IScore localUserScore { get; } IScore[] scores { get; } }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal static class GameCenterPlatform { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        readonly string url;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        public long responseCode { get; internal set; }
        public bool isNetworkError { get; internal set; }
        public bool isHttpError => responseCode >= 400;
        internal UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url);

        public UnityWebRequestAsyncOperation Send()
        {
            var op = new UnityWebRequestAsyncOperation();
            var (status, body) = Web.Get(url);
            Web.Later(2, p => { }, () => Answer(status, body, op));
            return op;
        }
        internal void Answer(int status, string body, AsyncOperation op)
        {
            if (status == 0) isNetworkError = true;
            else { responseCode = status; headers["date"] = DateTime.UtcNow.ToString("R"); }
            op.isDone = true;
        }
        public string GetResponseHeader(string name) => headers.TryGetValue(name.ToLowerInvariant(), out string v) ? v : null;
        /// <summary>Nothing native is held here to release.</summary>
        public void Dispose() { }
    }
}
