using System;

namespace CloudPrefs {
    /// <summary>
    /// One key of the cloud store as the service sends it.
    /// </summary>
    [Serializable]
    public class PrefsObject {
        public string key;
        public string value;
        public string type;
    }
}
