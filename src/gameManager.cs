/*
 * Runs one level session. Start records the placeholder player's pose, sorts the checkpoints,
 * wires chat and chooses online or offline Photon play. The Photon handlers then create or join a
 * room and spawn the local player named playa_local. Update waits for that object, caches its
 * components once, and resumes from a checkpoint if one was saved in the static Globals state. The
 * UI handlers for pause, restart, respawn, exit and next map change Time.timeScale, the Globals
 * flags and the chat, while setRespawn copies checkpoint progress into Globals so it outlives a
 * scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class gameManager : MonoBehaviour {
    /// <summary>
    /// Chat app ids picked by chatEnable: index 2 in race mode, 1 in speedrun, 0 otherwise.
    /// </summary>
    private string[] chat_ids = new string[3] { "CHAT_APP_ID_BHOP", "CHAT_APP_ID_SPEEDRUN", "CHAT_APP_ID_RACE" };
    public BHopController _controller;
    public string chat_id;
    public GameObject player;
    public GameObject playerLocal;
    /// <summary>
    /// Pose of the scene's placeholder player, captured in Start. Restarts and respawns without a
    /// checkpoint return here, and OnJoinedRoom spawns at that object's pose.
    /// </summary>
    public Vector3 playerStartPos;
    public Quaternion playerStartRot;

    /// <summary>
    /// Checkpoint triggers sorted by respawnID in Start, so index id - 1 holds the trigger with
    /// that id as long as ids run 1, 2, 3 without gaps.
    /// </summary>
    private respawnTrigger[] respawn_point;
    /// <summary>
    /// Highest checkpoint reached in this run; 0 means none, so a respawn goes to the start pose.
    /// </summary>
    public int lastrespID;
    public int lastrespID2;
    public GameObject startText;
    public GameObject deadScreen;
    public GameObject respSplash;
    public ChatNewGui chatManager;
    public GameObject play_canvas;
    public GameObject view_canvas;
    public GameObject loading_panel;
    public GameObject loading_panel2;
    public PhotonView pl_photonView;
    /// <summary>
    /// Set once Update has found and cached the spawned local player, which stops the per-frame
    /// lookup.
    /// </summary>
    private bool isSet = false;
    /// <summary>
    /// Orders respawnTrigger objects by ascending respawnID for Array.Sort; passing any other type
    /// fails at the cast.
    /// </summary>
    private class MyComparer : System.Collections.IComparer {
        public MyComparer() { }
        int System.Collections.IComparer.Compare(System.Object a, System.Object b)
        {
            respawnTrigger hist_a = (respawnTrigger)a, hist_b = (respawnTrigger)b;
            if (hist_a.respawnID > hist_b.respawnID)
                return 1;
            if (hist_a.respawnID < hist_b.respawnID)
                return -1;
            return 0;
        }
    }
    void Start() {
        // respSplash is hidden at start and is only shown briefly by checkpointSplash.
        if (GameObject.Find("gameCanvas/respSplash"))
        {
            respSplash = GameObject.Find("gameCanvas/respSplash");
            respSplash.SetActive(false);
        }
        playerStartPos = player.transform.position;
        playerStartRot = player.transform.rotation;
        // FindObjectsOfType gives no guaranteed order, so the sort below is what lets
        // playerRespawn index the array by checkpoint id.
        respawn_point = FindObjectsOfType<respawnTrigger>() as respawnTrigger[];
        var myComparer = new MyComparer();
        Array.Sort(respawn_point, myComparer);
        // Chat is wired here only when the chat canvas exists and the enableChat preference is 1;
        // otherwise this method leaves chatManager unassigned and the null checks skip chat.
        if (GameObject.Find("CanvasChat") != null && PlayerPrefs.GetInt("enableChat")==1)
        {
            chatManager = GameObject.Find("CanvasChat").GetComponent(typeof(ChatNewGui)) as ChatNewGui;
        }
        chatEnable();

        // Online play needs an authenticated social user unless running in the editor. Otherwise
        // offline mode is forced and the join-failure handler is called directly, so it creates a
        // local room.
        if (!Globals.isOffline && Social.localUser.authenticated)
        {
            PhotonNetwork.offlineMode = false;
            OnJoinedLobby();
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            PhotonNetwork.offlineMode = false;
            OnJoinedLobby();
        }
        else {
            PhotonNetwork.offlineMode = true;
            OnPhotonRandomJoinFailed();
        }
        play_canvas = GameObject.Find("gameCanvas");
        view_canvas = GameObject.Find("viewCanvas");
        loading_panel = GameObject.Find("viewCanvas/loading_panel");

        // A CanvasChat object with a loading_panel child must exist in the scene for Start to
        // finish.
        loading_panel2 = GameObject.Find("CanvasChat").transform.FindChild("loading_panel").gameObject;
        loading_panel2.SetActive(false);

        // Players and the spectator host get the play HUD. A spectator viewer gets the view canvas
        // with its loading panel, which OnJoinedRoom hides once the spectator has spawned.
        if (Globals.isOffline || Globals.isSpeedrun || Globals.isMP_Shadows || Globals.isMP_SpectatorHost)
        {
            play_canvas.SetActive(true);
            view_canvas.SetActive(false);
        }
        if (Globals.isMP_SpectatorView)
        {
            play_canvas.SetActive(false);
            view_canvas.SetActive(true);
            loading_panel.SetActive(true);
        }


    }
    void Update() {
		// Polls each frame because playa_local is spawned by OnJoinedRoom and is not in the scene
		// when it starts.
		if (!isSet && GameObject.Find("playa_local")!=null)
        {
            playerLocal = GameObject.Find("playa_local");
            pl_photonView = GameObject.Find("playa_local").GetComponent(typeof(PhotonView)) as PhotonView;
            _controller = GameObject.Find("playa_local").GetComponent(typeof(BHopController)) as BHopController;
            // inGame is true when setRespawn saved a checkpoint earlier. The timer and checkpoint
            // are restored and the player is moved there, then the saved values are cleared so
            // this runs once. lastrespID is reset afterwards, so a later respawn goes to the start
            // pose until a new checkpoint is reached.
            if (Globals.inGame)
            {
                Globals.inGame = false;
                Globals.Time = Globals.lastTime;
                lastrespID = Globals.lastRespawn;
                playerRespawn();
                // playerRespawn has just set timeScale to 1. This overrides it and leaves the game
                // nearly stopped until PauseOff or another handler sets 1 again.
                Time.timeScale = 0.0000001F;
                lastrespID = 0;
                Globals.lastTime = 0;
                Globals.lastRespawn = 0;
            }
            else
            {
                Globals.inGame = false;
                Globals.Time = 0;
                lastrespID = 0;
                Globals.lastTime = 0;
                Globals.lastRespawn = 0;
            }


            isSet = true;
        }
      
    }
    /// <summary>
    /// Opens chat and slows game time almost to zero, so anything waiting on scaled time, such as
    /// WaitForSeconds, nearly stops as well.
    /// </summary>
    public void PauseOn()
    {
        if (chatManager != null)
        {
            chatManager.openChat();
        }
        Time.timeScale = 0.0000001F;
        Globals.Paused = true;
        // Only the spectator host tracks status_last; PauseOff, restart and respawn set it back to
        // 1.
        if (Globals.isMP_SpectatorHost){
            Globals.status_last = 2;
        }
    }
    public void PauseOff()
    {
        Globals.Paused = false;
        if (chatManager != null)
        {
            chatManager.closeChat();
        }
        // Time stays nearly frozen while startText is still shown, except for a spectator viewer.
        if (!startText.activeSelf || Globals.isMP_SpectatorView)
        {
            Time.timeScale = 1f;
        }
        if (Globals.isMP_SpectatorHost){
            Globals.status_last = 1;
        }
    }
    /// <summary>
    /// Always returns to the start pose and clears the timer, ignoring any checkpoint, unlike
    /// playerRespawn.
    /// </summary>
    public void gameRestart() {
        Globals.Dead = false;
        Globals.Finish = false;
        if (chatManager != null)
        {
            chatManager.closeChat();
        }
        lastrespID = 0;
        playerLocal.transform.position = playerStartPos;
        playerLocal.transform.rotation = playerStartRot;
        Globals.Time = 0;
        deadScreen.SetActive(false);
        _controller.speed = _controller.defSpeed;
        if (Globals.isSurfMode)
        {
            _controller.SurfEnable(false);
        }

        Time.timeScale = 1f;
        if (Globals.isMP_SpectatorHost){
            Globals.status_last = 1;
        }
        soundTrigger[] sounds = UnityEngine.Object.FindObjectsOfType<soundTrigger>();
        foreach (soundTrigger snds in sounds)
        {
            snds.isPlayed = false;
        }
    }
    public void gameExit()
    {
        if (chatManager != null)
        {
            chatManager.closeChat();
            chatDisable();
        }

        if (_controller != null) {
            // Sends an event naming the scene and the controller's death count; it is skipped if
            // Update never cached the local player.
            MetricaEventController.SendEventStat("Gameplay/" + SceneManager.GetActiveScene().name + "/ExitAfterDeath: " + _controller.curdies);
        }
        
        loading_panel2.SetActive(true);
        // WaitForSeconds uses scaled time, so timeScale must be 1 here. After a pause at
        // 0.0000001, the 0.1 s wait in exitToMenu would otherwise last about a million real
        // seconds.
        Time.timeScale = 1f;
        StartCoroutine(exitToMenu());

    }
    IEnumerator exitToMenu()
    {
        // The body runs once and then breaks, which gives a single 0.1 s delay. After it, the
        // saved checkpoint and inGame are cleared so the next level load does not resume, prefs
        // are saved, the Photon room is left and the menu scene loads.
        for (; ; )
        {
            yield return new WaitForSeconds(0.1f);
            if (Globals.isMP_SpectatorHost)
            {
                Globals.status_last = 5;
            }
            Globals.Dead = false;
            Globals.inGame = false;
            lastrespID = 0;
            Globals.lastTime = 0;
            Globals.lastRespawn = 0;

            PlayerPrefs.Save();
            Time.timeScale = 1f;
            PhotonNetwork.LeaveRoom();
            SceneManager.LoadScene("menu");
            break;
        }
    }
    /// <summary>
    /// Clears progress like exitToMenu. It then picks the next map in alphabetical order among the
    /// maps whose stored version is nonzero, wrapping around to the first.
    /// </summary>
    public void gameNext()
    {
        loading_panel2.SetActive(true);

        if (Globals.isMP_SpectatorHost)
        {
            Globals.status_last = 5;
        }
        Globals.Dead = false;
        Globals.Finish = false;
        if (chatManager != null)
        {
            chatManager.closeChat();
            chatDisable();
        }

        Globals.inGame = false;
        lastrespID = 0;
        Globals.lastTime = 0;
        Globals.lastRespawn = 0;
        PlayerPrefs.Save();
        Time.timeScale = 1f;
        PhotonNetwork.LeaveRoom();
        ExcelParser ep = FindObjectOfType<ExcelParser>();
        List<string> arr_maps = new List<string>(ep.GetArrayByKey("Map"));
        // CurMapVersions holds one version per map, separated by '~', in the same order as the Map
        // column; int.Parse throws on an empty or non-numeric entry.
        string[] spl_allmaps = PlayerPrefs.GetString("CurMapVersions").Split('~');
        // Example: maps A, B, C with versions 1~0~2 leave A and C after the removal; from A the
        // next map is C, and from C it wraps to A.
        for (var n = 0; n<spl_allmaps.Length; n++)
        {
            if (int.Parse(spl_allmaps[n])==0)
            {
                arr_maps[n] = "null";
            }
        }
        arr_maps.RemoveAll(nm => nm == "null");
        arr_maps.Sort();
        // If the current scene is not in the list, IndexOf returns -1, so the map at index 0 is
        // chosen.
        int thisindex = arr_maps.IndexOf(SceneManager.GetActiveScene().name);
        if (thisindex + 1 < arr_maps.Count)
        {
            MapLoad(arr_maps[thisindex + 1]);
        }
        else {
            MapLoad(arr_maps[0]);
        }
    }
    /// <summary>
    /// Finds the version by the map's position in the unsorted Map column, which matches the
    /// CurMapVersions order, then passes name, version and this manager to MapsUpdater.LoadMap.
    /// </summary>
    void MapLoad(string thisname)
    {
        ExcelParser ep = FindObjectOfType<ExcelParser>();
        MapsUpdater _MapsUpdater = GameObject.Find("CanvasChat").GetComponent<MapsUpdater>();
        string[] arr_maps = ep.GetArrayByKey("Map").ToArray();
        string getAllcurrmap = PlayerPrefs.GetString("CurMapVersions");
        string[] spl_allmaps = getAllcurrmap.Split('~');
        int mapVer = int.Parse(spl_allmaps[Array.IndexOf(arr_maps, thisname)]);
        _MapsUpdater.LoadMap(thisname, mapVer, this);
    }
    /// <summary>
    /// Loads the scene whose name equals the given AssetBundle's name.
    /// </summary>
    void OnObjLoaded(AssetBundle obj)
    {
        SceneManager.LoadScene(obj.name);
    }
    /// <summary>
    /// Moves the local player to the highest checkpoint reached, or to the start pose with the
    /// timer cleared when there is none. For example, lastrespID 3 uses respawn_point[2]. The timer
    /// is left as is when respawning at a checkpoint.
    /// </summary>
    public void playerRespawn()
    {
        print("U");
        Globals.Dead = false;
        Globals.Finish = false;
        if (chatManager != null)
        {
            chatManager.closeChat();
        }
        if (lastrespID > 0)
        {

            playerLocal.transform.position = respawn_point[lastrespID - 1].transform.position;
            playerLocal.transform.rotation = respawn_point[lastrespID - 1].transform.rotation;
        }
        else
        {
            playerLocal.transform.position = playerStartPos;
            playerLocal.transform.rotation = playerStartRot;
            Globals.Time = 0;
        }
        deadScreen.SetActive(false);
        _controller.speed = _controller.defSpeed;
        if (Globals.isSurfMode)
        {
            _controller.SurfEnable(false);
        }
        Time.timeScale = 1f;

        if (Globals.isMP_SpectatorHost){
            Globals.status_last = 1;
        }
    }
    /// <summary>
    /// Accepts only the local player's PhotonView and only an id higher than the current one: at
    /// checkpoint 2, touching 1 is ignored and touching 3 is saved. The id and time also go into
    /// Globals so a later scene load can resume through Update.
    /// </summary>
    public void setRespawn(int resp, PhotonView ph_v) {
        if (ph_v.isMine && lastrespID<resp)
        {
            lastrespID = resp;
            Globals.inGame = true;
            Globals.lastTime = Globals.Time;
            Globals.lastRespawn = resp;
            // Started by name, so this string must match the coroutine method's name.
            StartCoroutine("checkpointSplash");
        }
    }
    /// <summary>
    /// Clears the checkpoint and timer but sets inGame. A later Update therefore takes its resume
    /// path with time 0 and checkpoint 0, which lands on the start pose.
    /// </summary>
    public void resetRespawn() {
        lastrespID = 0;
        Globals.inGame = true;
        Globals.Time = 0;
        Globals.lastTime = 0;
        Globals.lastRespawn = 0;
    }
    /// <summary>
    /// Shows the checkpoint splash for one second of scaled time.
    /// </summary>
    private IEnumerator checkpointSplash() {
        respSplash.SetActive(true);
        yield return new WaitForSeconds(1);
        respSplash.SetActive(false);
    }
    public void chatEnable() {
        if (chatManager != null)
        {
            // Chat opens only for an authenticated user or in the editor. The channel is the race
            // room name in race mode and the scene name otherwise.
            if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
                chatManager.EnableChat(
                Globals.isRace ? Globals.raceRoomName : SceneManager.GetActiveScene().name, 
                chat_ids[Globals.isRace ? 2 : (Globals.isSpeedrun ?  1 : 0 )]
                );
            }
        }
    }
    public void chatDisable() {
        if (chatManager != null)
        {
            chatManager.DisableChat();
        }
    }
    public void openTerms()
    {
        Application.OpenURL("http://game-site.example/termsofuse.htm");
    }
    public void openPrivacy()
    {
        Application.OpenURL("http://game-site.example/privacypolicy.htm");
    }
	#region ------------ PHOTON ------------
    // ------------ PHOTON  ------------
    void OnJoinedLobby()
    {
        // The map property is the scene name. In race mode it becomes scene:raceMap, followed by
        // private: and the password when racePass is non-empty, so scene S, map M and password P
        // give S:Mprivate:P. The val property holds Photon time as text, and both keys are exposed
        // to the lobby.
        RoomOptions roomOptions = new RoomOptions { isVisible = true, isOpen = true, maxPlayers = 100,
        CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() {{ "map", Globals.isRace? SceneManager.GetActiveScene().name + ":" + Globals.raceMap + (Globals.racePass.Length>0 ? "private:" + Globals.racePass : string.Empty) : SceneManager.GetActiveScene().name }, { "val", PhotonNetwork.time.ToString()} },
        CustomRoomPropertiesForLobby = new string[] { "map", "val" }};
        TypedLobby typedLobby = new TypedLobby();


        // After the offline room is created here, the role checks below are still evaluated.
        if (Globals.isOffline)
        {
            PhotonNetwork.offlineMode = true;
            OnPhotonRandomJoinFailed();
            print("offline");
        }
        // Host and viewer build the same room name, so a viewer lands in the host's room. Speedrun
        // appends _speed to the scene name, while race mode always uses raceRoomName.
        if (Globals.isMP_SpectatorHost && !Globals.isSpeedrun)
        {
            PhotonNetwork.JoinOrCreateRoom(
                 Globals.isRace ? Globals.raceRoomName : SceneManager.GetActiveScene().name,
                 roomOptions, typedLobby);

            print("mp bhop host");
        }
        if (Globals.isMP_SpectatorHost && Globals.isSpeedrun)
        {
            PhotonNetwork.JoinOrCreateRoom(
                 Globals.isRace ? Globals.raceRoomName : SceneManager.GetActiveScene().name + "_speed",
                 roomOptions, typedLobby);

            print("mp speed host");
        }
        if (Globals.isMP_SpectatorView && !Globals.isSpeedrun)
        {
            PhotonNetwork.JoinOrCreateRoom(
                 Globals.isRace ? Globals.raceRoomName : SceneManager.GetActiveScene().name,
                 roomOptions, typedLobby);

            print("mp bhop view");
        }
        if (Globals.isMP_SpectatorView && Globals.isSpeedrun)
        {
            PhotonNetwork.JoinOrCreateRoom(
                 Globals.isRace ? Globals.raceRoomName : SceneManager.GetActiveScene().name + "_speed",
                 roomOptions, typedLobby);

            print("mp speed view");
        }
    }


    /// <summary>
    /// Called directly by Start and OnJoinedLobby. It creates a room named after the scene when
    /// offline, in offline mode, or for a speedrun without the host role, and it sends a spectator
    /// viewer back to the menu.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        // A MaxPlayers value of 0 means Photon sets no player limit on the room.
        RoomOptions roomOptions = new RoomOptions { IsVisible = true, IsOpen = true, MaxPlayers = 0 };
        TypedLobby typedLobby = new TypedLobby();
        // Offline mode, chosen or forced by Start, has no other room to join.
        if (Globals.isOffline || PhotonNetwork.offlineMode || (Globals.isSpeedrun && !Globals.isMP_SpectatorHost))
        {
            PhotonNetwork.CreateRoom(
                SceneManager.GetActiveScene().name,
                roomOptions, typedLobby);
        }

        if (Globals.isMP_SpectatorView)
        {
            gameExit();
        }
    }
    

    /// <summary>
    /// Players and the spectator host spawn the networked bhop controller at the placeholder's pose
    /// and rename it playa_local, the name Update and liftTrigger search for. This copy gets its
    /// cameras and audio enabled and its own body hidden.
    /// </summary>
    void OnJoinedRoom()
    {
        if (Globals.isOffline || Globals.isMP_SpectatorHost)
        {
            PhotonNetwork.playerName = Globals.nickname;
            GameObject player1 = PhotonNetwork.Instantiate("FPSControllerBhop", player.transform.position, player.transform.rotation, 0);
            player1.name = "playa_local";
            // This local variable shadows the field; the field is only filled later by Update.
            BHopController _controller = player1.GetComponent(typeof(BHopController)) as BHopController;
            _controller.playa_cam.gameObject.SetActive(true);
            _controller.playa_cam.enabled = true;
            _controller.playa_cam2.enabled = true;
            _controller.playa_audio.enabled = true;
            _controller.player_body.SetActive(false);
        }
        if (Globals.isMP_SpectatorView)
        {
            PhotonNetwork.playerName = Globals.nickname;
            // A spectator viewer spawns a spectator controller instead, and the loading panel
            // shown since Start is hidden.
            GameObject player1 = PhotonNetwork.Instantiate("FPSControllerSpectator", player.transform.position, player.transform.rotation, 0);
            player1.name = "spectator_local";
            loading_panel.SetActive(false);

        }
    }
    void OnPhotonPlayerConnected()
    {
    }
    void OnPhotonPlayerDisconnected()
    {
    }
    #endregion
    // ------------ PHOTON ------------
}
