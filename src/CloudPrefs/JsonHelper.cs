using System;
using UnityEngine;

namespace CloudPrefs {
    /// <summary>
    /// JsonUtility reads objects only, so a JSON array is read through a wrapper object.
    /// </summary>
    public static class JsonHelper {
        public static T[] JsonArray<T>(string json) {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
            return wrapper.Items;
        }

        [Serializable]
        private class Wrapper<T> {
            public T[] Items;
        }
    }
}
