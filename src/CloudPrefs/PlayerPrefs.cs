/*
 * Mirrors Unity's PlayerPrefs calls, with a fromCloud or onCloud flag on each one. When the flag
 * is false the call goes straight to UnityEngine.PlayerPrefs; when it is true the call works on an
 * in-memory buffer of typed values. Cloud reads only see what UpdateFromCloud has loaded: it
 * clears the buffer and pending changes, sends an UPDT query through CloudPrefsConnector, fills
 * the buffer in LoadBuffer when the reply comes, then raises updateReady. Cloud writes and deletes
 * change the buffer at once and are recorded as pending, and Save(true) turns those records into
 * queries. Connector errors reach callers only through connectionError.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CloudPrefs {
    /// <summary>
    /// A PlayerPrefs substitute with cloud storage.
    /// </summary>
    public static class PlayerPrefs {
        
        /// <summary>
        /// Cached ID; null until uID is first read.
        /// </summary>
        private static string _uID = null;
        /// <summary>
        /// Returns a unique user ID.
        /// </summary>
        /// <value>The unique user ID</value>
        public static string uID {
            get {
                // The ID is made once per install: a read with nothing stored creates a new GUID
                // and writes it to local PlayerPrefs, and later reads, even in a new session, load
                // that same value from the key.
                if (string.IsNullOrEmpty(_uID)) {

                    if (UnityEngine.PlayerPrefs.HasKey("CloudPrefs_UID")) {
                        _uID = UnityEngine.PlayerPrefs.GetString("CloudPrefs_UID");
                    } else {
                        _uID = System.Guid.NewGuid().ToString();
                        UnityEngine.PlayerPrefs.SetString("CloudPrefs_UID",_uID);
                    }

                }
                return _uID;
            }
        }


        /// <summary>
        /// The cloud branch only queues the wipe: the buffer, pending deletes and pending writes
        /// are dropped, and the next Save(true) sends one DALL query instead of per-key DKEY
        /// queries. The local branch leaves the cloud buffer untouched.
        /// </summary>
        public static void DeleteAll(bool fromCloud = false) {
            if(!fromCloud) {
                UnityEngine.PlayerPrefs.DeleteAll();
            } else {
                prefsBuffer.Clear();
                prefsTypesBuffer.Clear();
                deletedKeys.Clear();
                dirtyKeys.Clear();
                deleteAllFlag = true;
            }
        }
        
        /// <summary>
        /// The cloud branch drops the key's value and any pending write, then queues it for a DKEY
        /// query on the next Save(true); setting the key again before then takes it back out of
        /// that queue.
        /// </summary>
        public static void DeleteKey(string key, bool fromCloud = false) {
            if(!fromCloud) {
                UnityEngine.PlayerPrefs.DeleteKey(key);
            } else {
                if(prefsBuffer.ContainsKey(key)) {
                    prefsBuffer.Remove(key);
                    prefsTypesBuffer.Remove(key);
                }
                if(dirtyKeys.Contains(key)) {
                    dirtyKeys.RemoveAll(k => k == key);
                }               
                deletedKeys.Add(key);
            }
        }
        
        public static float GetFloat(string key, float defaultValue = 0F) {
            return GetFloat(key,false,defaultValue);
        }

        /// <summary>
        /// With fromCloud the value comes only from the buffer, so defaultValue is returned before
        /// an update has finished, or when the key was stored under another type.
        /// </summary>
        public static float GetFloat(string key, bool fromCloud, float defaultValue = 0F) {
            if(!fromCloud) {
                return UnityEngine.PlayerPrefs.GetFloat(key,defaultValue);
            } else {
                return Buffer_GetValue<float>(key,defaultValue);
            }
        }
        
        public static int GetInt(string key, int defaultValue = 0) {
            return GetInt(key,false,defaultValue);
        }

        public static int GetInt(string key, bool fromCloud, int defaultValue = 0) {
            if(!fromCloud) {
                return UnityEngine.PlayerPrefs.GetInt(key,defaultValue);
            } else {
               return Buffer_GetValue<int>(key,defaultValue);
            }
        }
        
        public static string GetString(string key, string defaultValue = "") {
            return GetString(key,false,defaultValue);
        }

        public static string GetString(string key, bool fromCloud, string defaultValue = "") {
            if(!fromCloud) {
                return UnityEngine.PlayerPrefs.GetString(key,defaultValue);
            } else {
                return Buffer_GetValue<string>(key,defaultValue);
            }
        }
        
        /// <summary>
        /// With onCloud only the buffer is checked: keys loaded by the last update, plus keys set
        /// since, minus keys deleted since.
        /// </summary>
        public static bool HasKey(string key, bool onCloud = false) {
            if(!onCloud) {
                return UnityEngine.PlayerPrefs.HasKey(key);
            } else {
                return Buffer_HasKey(key);
            }
        }
        
        /// <summary>
        /// For the cloud, the pending records are cleared right after the queries are handed to the
        /// connector, whatever replies come back.
        /// </summary>
        public static void Save(bool onCloud = false) {
            if(onCloud) {
                Cloud_Save();
            } else {
                UnityEngine.PlayerPrefs.Save();
            }
        }
        
        /// <summary>
        /// Cloud writes carry a type tag (here FLOAT), so Buffer_GetValue and the save query can
        /// tell INT, FLOAT and STRING apart.
        /// </summary>
        public static void SetFloat(string key, float value, bool onCloud = false) {
            if(onCloud) {
                Buffer_SetValue(key,value,prefTypes.FLOAT);
            } else {
                UnityEngine.PlayerPrefs.SetFloat(key,value);
            }
        }
        
        public static void SetInt(string key, int value, bool onCloud = false) {
            if(onCloud) {
                Buffer_SetValue(key,value,prefTypes.INT);
            } else {
                UnityEngine.PlayerPrefs.SetInt(key,value);
            }
        }
        
        public static void SetString(string key, string value, bool onCloud = false) {
            if(onCloud) {
                Buffer_SetValue(key,value,prefTypes.STRING);
            } else {
                UnityEngine.PlayerPrefs.SetString(key,value);
            }
        }

        /// <summary>
        /// Updates the current buffer from the cloud, in order to operate with fromCloud = TRUE you need to call this method first, and wait for the updateReady UnityEvent, othewise only local keys will be fetched.
        /// </summary>
        public static void UpdateFromCloud() {
            Cloud_UpdateBuffer();
        }

        #region Cloud Buffer and I/O
            /// <summary>
            /// A UnityEvent with a string argument, so listeners receive the error text.
            /// </summary>
            public class ConnectionErrorEvent : UnityEvent<string> {}          

            /// <summary>
            /// Current cloud values, boxed as int, float or string; prefsTypesBuffer holds each
            /// key's tag, and every path that adds, removes or clears keys changes both
            /// dictionaries together.
            /// </summary>
            private static Dictionary<string,object> prefsBuffer = new Dictionary<string,object>();
            private static Dictionary<string,prefTypes> prefsTypesBuffer = new Dictionary<string,prefTypes>();
            /// <summary>
            /// Keys deleted or written since the last Save(true) or update; dirtyKeys gets one
            /// entry per set call, so a key set three times is sent three times, each with its
            /// current value.
            /// </summary>
            private static List<string> deletedKeys = new List<string>();
            private static List<string> dirtyKeys = new List<string>();

            /// <summary>
            /// Set by DeleteAll(true) and cleared by a save or an update; while it is set, Save
            /// sends DALL in place of DKEY queries.
            /// </summary>
            private static bool deleteAllFlag = false;

            /// <summary>
            /// Event that will be thrown when the Cloud Buffer is updated and on sync.
            /// </summary>
            public static UnityEvent updateReady = new UnityEvent();

            /// <summary>
            /// Event that will be thrown when a connection error happens. 
            /// 
            /// WARNING: You need call this first to attach a listener: CloudPrefs.PlayerPrefs.connectionError.AddListener(YOURDELEGATEHERE); or you will get no information about the connection errors.
            /// </summary>
            public static ConnectionErrorEvent connectionError = new ConnectionErrorEvent();

            private enum prefTypes {
                INT,
                FLOAT,
                STRING
            }

            private static bool Buffer_HasKey(string key) {
                if(prefsBuffer.ContainsKey(key)) {
                    return true;
                }
                return false;
            }
            
            /// <summary>
            /// Returns the stored value only when the key's tag matches T, and defaultValue
            /// otherwise. Example: after SetInt("a", 2, true), GetInt("a", true) gives 2, but
            /// GetFloat("a", true, 1f) gives 1 because the tag is INT.
            /// </summary>
            private static T Buffer_GetValue<T>(string key, T defaultValue) {
                if(prefsBuffer.ContainsKey(key)) {
                    if (((typeof(T) == typeof(string)) && (prefsTypesBuffer[key]==prefTypes.STRING)) || ((typeof(T) == typeof(int)) && (prefsTypesBuffer[key]==prefTypes.INT)) || ((typeof(T) == typeof(float)) && (prefsTypesBuffer[key]==prefTypes.FLOAT))) {
                        // LoadBuffer stores loaded values as their key's type, so the cast matches T.
                        return (T)prefsBuffer[key];
                    }
                } 
                return defaultValue;
            }
            
            private static void Buffer_SetValue (string key, object value, prefTypes storeType) {
                prefsBuffer[key] = value;
                prefsTypesBuffer[key] = storeType;
                if(deletedKeys.Contains(key)) {
                    deletedKeys.Remove(key);
                }
                dirtyKeys.Add(key);
            }

            /// <summary>
            /// Deletions are sent before writes, so values set after DeleteAll(true) follow the
            /// DALL query.
            /// </summary>
            private static void Cloud_Save() {
                if(deleteAllFlag) {
                    CloudPrefsConnector.Instance.SendQuery(CloudPrefsConnector.QueryType.DALL,string.Empty,string.Empty,string.Empty);
                } else {
                    for(int i = 0; i < deletedKeys.Count; i++) {
                        CloudPrefsConnector.Instance.SendQuery(CloudPrefsConnector.QueryType.DKEY,deletedKeys[i],string.Empty,string.Empty);
                    }
                }
                for (int i = 0; i < dirtyKeys.Count; i++) {
                    // Each value goes as text next to its tag's name; for example, int 2 is sent
                    // as "2" with type "INT", which LoadBuffer parses back into an int.
                    CloudPrefsConnector.Instance.SendQuery(CloudPrefsConnector.QueryType.SVAL,dirtyKeys[i],prefsBuffer[dirtyKeys[i]].ToString(),prefsTypesBuffer[dirtyKeys[i]].ToString());
                }
                deletedKeys.Clear();
                dirtyKeys.Clear();
                deleteAllFlag = false;
            }

            /// <summary>
            /// All unsaved cloud changes are thrown away before the full set is asked for.
            /// LoadBuffer is attached before the query goes out, so even a reply delivered during
            /// SendQuery reaches it.
            /// </summary>
            private static void Cloud_UpdateBuffer() {
                prefsBuffer.Clear();
                prefsTypesBuffer.Clear();
                deletedKeys.Clear();
                dirtyKeys.Clear();
                deleteAllFlag = false;
                CloudPrefsConnector.Instance.responseCallback.AddListener(LoadBuffer);
                CloudPrefsConnector.Instance.SendQuery(CloudPrefsConnector.QueryType.UPDT,string.Empty,string.Empty,string.Empty);
            }

            /// <summary>
            /// Runs for every connector response while attached. On an error-prefixed reply it
            /// detaches, strips the prefix and passes the rest to connectionError, so updateReady
            /// is not raised and the buffer holds only values set since the update began.
            /// </summary>
            private static void LoadBuffer(string response, CloudPrefsConnector.QueryType queryAction) {
                if(response.StartsWith(CloudPrefsConnector.GetErrorString())) {
                    CloudPrefsConnector.Instance.responseCallback.RemoveListener(LoadBuffer);
                    response = response.Remove(0,CloudPrefsConnector.GetErrorString().Length);
                    connectionError.Invoke(response);
                    return;
                }
                // A reply to another query, such as a save sent meanwhile, is not this update's:
                // the listener stays for the UPDT reply.
                if(queryAction != CloudPrefsConnector.QueryType.UPDT) {
                    return;
                }
                if(queryAction == CloudPrefsConnector.QueryType.UPDT) {
                    PrefsObject[] po = JsonHelper.JsonArray<PrefsObject>(response);
                    for(int i = 0; i < po.Length; i++) {
                        // Type names match without regard to case, so "int" and "INT" both give
                        // INT. An unknown name makes Enum.Parse throw, as int.Parse and
                        // float.Parse do on text that is not a number; the load then stops with
                        // LoadBuffer still attached.
                        prefTypes tp = (prefTypes)System.Enum.Parse(typeof(prefTypes),po[i].type,true);
                        // A key already in the buffer was set while the reply was on its way and
                        // keeps that newer value. Values arrive as text, so INT and FLOAT keys are
                        // read back as their numbers.
                        if(prefsBuffer.ContainsKey(po[i].key)) {
                            continue;
                        }
                        prefsBuffer.Add(po[i].key,tp == prefTypes.INT ? (object)int.Parse(po[i].value) : tp == prefTypes.FLOAT ? (object)float.Parse(po[i].value) : po[i].value);
                        
                        prefsTypesBuffer.Add(po[i].key,tp);
                    }
                }
                // The listener is detached only after the whole array is loaded, and then
                // updateReady tells callers the buffer can be read.
                CloudPrefsConnector.Instance.responseCallback.RemoveListener(LoadBuffer);
                updateReady.Invoke();
            }
        #endregion
    }
}
