/*
 * Shows the cloud flow: attach both listeners, ask for an update, and once updateReady fires,
 * check, set, read back and save ten integer keys.
 */
using UnityEngine;

public class SmallExample : MonoBehaviour {
    /// <summary>
    /// The listeners are attached before UpdateFromCloud, so neither the ready event nor the error
    /// event can be missed.
    /// </summary>
    void Start () {
        CloudPrefs.PlayerPrefs.updateReady.AddListener(OnUpdateReady);
        CloudPrefs.PlayerPrefs.connectionError.AddListener(ErrorResponse);
        CloudPrefs.PlayerPrefs.UpdateFromCloud();
    }

    void OnUpdateReady () {
        Debug.Log("Update Ready");
        DoSomeStuff();
    }

    /// <summary>
    /// Runs only after the update has loaded, so HasKey sees the keys the server returned.
    /// </summary>
    void DoSomeStuff() {
        bool k1 = CloudPrefs.PlayerPrefs.HasKey("TestKey1",true);
        Debug.Log("TestKey1 exist on the cloud?: "+k1);

        bool k2 = CloudPrefs.PlayerPrefs.HasKey("TestKey2",true);
        Debug.Log("TestKey2 exist on the cloud?: "+k2);

        bool k3 = CloudPrefs.PlayerPrefs.HasKey("TestKey3",true);
        Debug.Log("TestKey3 exist on the cloud?: "+k3);

        bool k4 = CloudPrefs.PlayerPrefs.HasKey("TestKey4",true);
        Debug.Log("TestKey4 exist on the cloud?: "+k4);

        bool k5 = CloudPrefs.PlayerPrefs.HasKey("TestKey5",true);
        Debug.Log("TestKey5 exist on the cloud?: "+k5);

        bool k6 = CloudPrefs.PlayerPrefs.HasKey("TestKey6",true);
        Debug.Log("TestKey6 exist on the cloud?: "+k6);

        bool k7 = CloudPrefs.PlayerPrefs.HasKey("TestKey7",true);
        Debug.Log("TestKey7 exist on the cloud?: "+k7);

        bool k8 = CloudPrefs.PlayerPrefs.HasKey("TestKey8",true);
        Debug.Log("TestKey8 exist on the cloud?: "+k8);

        bool k9 = CloudPrefs.PlayerPrefs.HasKey("TestKey9",true);
        Debug.Log("TestKey9 exist on the cloud?: "+k9);

        bool k10 = CloudPrefs.PlayerPrefs.HasKey("TestKey10",true);
        Debug.Log("TestKey10 exist on the cloud?: "+k10);

        // These calls only change the buffer and mark each key dirty; nothing reaches the server
        // until Save(true).
        CloudPrefs.PlayerPrefs.SetInt("TestKey1",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey2",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey3",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey4",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey5",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey6",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey7",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey8",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey9",2,true);
        CloudPrefs.PlayerPrefs.SetInt("TestKey10",2,true);

        // Each read comes from the buffer just written, so every value is 2, whatever the server
        // held before.
        int v1 = CloudPrefs.PlayerPrefs.GetInt("TestKey1",true,0);
        Debug.Log("Get me 'TestKey1' value: "+v1);

        int v2 = CloudPrefs.PlayerPrefs.GetInt("TestKey2",true,0);
        Debug.Log("Get me 'TestKey2' value: "+v2);

        int v3 = CloudPrefs.PlayerPrefs.GetInt("TestKey3",true,0);
        Debug.Log("Get me 'TestKey3' value: "+v3);

        int v4 = CloudPrefs.PlayerPrefs.GetInt("TestKey4",true,0);
        Debug.Log("Get me 'TestKey4' value: "+v4);

        int v5 = CloudPrefs.PlayerPrefs.GetInt("TestKey5",true,0);
        Debug.Log("Get me 'TestKey5' value: "+v5);

        int v6 = CloudPrefs.PlayerPrefs.GetInt("TestKey6",true,0);
        Debug.Log("Get me 'TestKey6' value: "+v6);

        int v7 = CloudPrefs.PlayerPrefs.GetInt("TestKey7",true,0);
        Debug.Log("Get me 'TestKey7' value: "+v7);

        int v8 = CloudPrefs.PlayerPrefs.GetInt("TestKey8",true,0);
        Debug.Log("Get me 'TestKey8' value: "+v8);

        int v9 = CloudPrefs.PlayerPrefs.GetInt("TestKey9",true,0);
        Debug.Log("Get me 'TestKey9' value: "+v9);
  
        int v10 = CloudPrefs.PlayerPrefs.GetInt("TestKey10",true,0);
        Debug.Log("Get me 'TestKey10' value: "+v10);

        // Sends ten SVAL queries, one per key, each with value "2" and type "INT".
        CloudPrefs.PlayerPrefs.Save(true);
    }

    /// <summary>
    /// For update failures, the text arrives with the connector's error prefix already stripped.
    /// </summary>
    void ErrorResponse(string response) {
        Debug.Log("CloudPrefs Connection Error: "+response);
    }
}
