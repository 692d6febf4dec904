/*
 * Drives the online lobby: it connects to Photon, lists rooms as map slots with player counts, and
 * builds the race list behind its open, private and create filters. After connecting, the Photon
 * callbacks run OnReceivedRoomListUpdate. That method counts players in each map's "_speed" room,
 * orders the map buttons by that count, then fills race slots from rooms named with "gorace_".
 * Race rooms carry their map, title and password in the "map" custom property, which is parsed
 * back here. Joining or creating a race only stores the room name, title and password in Globals
 * and hands the map to the menu manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Linq;


public class multiplayerManager : MonoBehaviour
{
    public menuManager _mmanager;
    public UnityEvent error_func;
    public UnityEvent error_func2;
    public GameObject loading_panel;
    public GameObject multiplayer_slot;

    public GameObject race_panel;
    public GameObject race_slot;
    public GameObject race_joinwin;
    public GameObject race_notrooms;
    public InputField race_joinwinname;
    public InputField race_createname;
    public InputField race_createtitle;
    public InputField race_createpass;

    public GameObject[] mp_slots;
    public Transform content_slot;
    public mapsearchHandler mapsearch_h;
    public MapsVersionController MVC;
    public ExcelParser EP;
    public Sprite[] MPMap_sprites;
    public Text pl_online;
    /// <summary>
    /// Map indices in display order, rebuilt on each room-list update, busiest map first.
    /// </summary>
    public int[] finalindexies;
    public Image[] race_toggles;

    /// <summary>
    /// Race list filters. Open starts on, and when several are on, the later check in
    /// OnReceivedRoomListUpdate wins: create over private over open.
    /// </summary>
    private bool race_openmaps = true;
    private bool race_privatemaps;
    private bool race_createmaps;
    private bool isSynced;

    // Use this for initialization
    public void Start ()
    {
        Globals.MP_SpectatorViewRoom = string.Empty;
        Globals.MP_SpectatorViewMap = string.Empty;
    }

    public void multiplayerEnter()
    {
        // Connects only with internet and a signed-in local user, though the editor skips sign-in.
        // Without sign-in, error_func2 is raised; without internet, error_func is raised. The
        // print below runs in every case.
        if (Globals.haveInternet && (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor))
        {
            if (EP == null) EP = FindObjectOfType<ExcelParser>();
            PhotonNetwork.ConnectUsingSettings("v4.2");
        }
        else
            if (Globals.haveInternet)
            error_func2.Invoke();
        else
            error_func.Invoke();
        print("attempt to connect");
    }

    public void multiplayerRefresh()
    {
        loading_panel.SetActive(true);

        PhotonNetwork.GetRoomList();

        // Old slots are destroyed first. Unity removes them only at the end of the frame.
        if (mp_slots.Length > 0)
            foreach (GameObject j in mp_slots)
                Destroy(j);

        List<GameObject> _g = new List<GameObject>();

        foreach (var j in PhotonNetwork.GetRoomList())
        {
            object _mapprop = j.CustomProperties["map"];
            if (_mapprop == null)
                continue;
            string _map = _mapprop.ToString();

            GameObject newSlot = Instantiate(multiplayer_slot, content_slot);
            newSlot.name = j.Name;
            newSlot.transform.Find("room_name").GetComponent<Text>().text = j.Name;
            newSlot.transform.Find("room_play").GetComponent<Text>().text = j.PlayerCount.ToString() + "/" + j.MaxPlayers.ToString();
            newSlot.transform.Find("room_map").GetComponent<Text>().text = _map;
            newSlot.transform.Find("room_map").name = _map;
            // The sprite index is the map's position in map_names. A map missing from that list,
            // or past the end of MPMap_sprites, keeps the template's image.
            int _spriteindex = System.Array.IndexOf(_mmanager.map_names, _map);
            if (_spriteindex >= 0 && _spriteindex < MPMap_sprites.Length)
                newSlot.transform.Find("Image").GetComponent<Image>().sprite = MPMap_sprites[_spriteindex];
            _g.Add(newSlot);
        }

        mp_slots = _g.ToArray();
        // The search handler gets the same array, so it filters exactly the slots just built.
        mapsearch_h.maps_panel = mp_slots;

        loading_panel.SetActive(false);
    }

    public void multiplayerExit()
    {
        loading_panel.SetActive(false);
        PhotonNetwork.Disconnect();
    }

    public void race_openactive(bool state)
    {
        race_openmaps = state;
        Color _c = race_toggles[0].color;
        // A toggle's image turns fully transparent when its filter is on, and the race list is
        // rebuilt at once.
        race_toggles[0].color = new Color(_c.r, _c.g, _c.b, state ? 0 : 255);

        OnReceivedRoomListUpdate();
    }

    public void race_privatective(bool state)
    {
        race_privatemaps = state;
        Color _c = race_toggles[1].color;
        race_toggles[1].color = new Color(_c.r, _c.g, _c.b, state ? 0 : 255);

        OnReceivedRoomListUpdate();
    }

    public void race_createactive(bool state)
    {
        race_createmaps = state;
        Color _c = race_toggles[2].color;
        race_toggles[2].color = new Color(_c.r, _c.g, _c.b, state ? 0 : 255);

        OnReceivedRoomListUpdate();
    }

    /// <summary>
    /// The join window's button: joins the listed race named in race_joinwinname, on its map, in
    /// the race mode the menu has chosen.
    /// </summary>
    public void race_join()
    {
        // Children are scanned from index 1, as in the list rebuild. Only an active block whose
        // raw room name equals the typed name matches, and nothing happens if none does.
        for (int i = 1; i < race_panel.transform.childCount; i++)
        {
            raceblock _rb = race_panel.transform.GetChild(i).GetComponent<raceblock>();
            if (_rb.gameObject.activeSelf && _rb.room_name.text == race_joinwinname.text)
            {
                // The prefix is restored because the list shows names without it.
                Globals.raceRoomName = "gorace_" + _rb.room_name.text;
                Globals.raceMap = _rb.roommapshown.text;
                Globals.racePass = _rb.password.activeSelf ? _rb.password.GetComponentInChildren<Text>().text : string.Empty;
                _mmanager.playMap(_rb.roommap.text);
                return;
            }
        }
    }

    /// <summary>
    /// A map button of the create panel: the level creates the race room from the name, title
    /// and password given there.
    /// </summary>
    public void race_create(string map)
    {
        // The "gorace_" prefix is what OnReceivedRoomListUpdate looks for when choosing race
        // rooms.
        Globals.raceRoomName = "gorace_" + race_createname.text;
        Globals.raceMap = race_createtitle.text;
        Globals.racePass = race_createpass.text;
        _mmanager.playMap(map);
    }

    void refreshPause()
    {
        multiplayerRefresh();
    }

    #region photonCallbacks

    void ConnectToServer()
    {
        PhotonNetwork.ConnectUsingSettings("v4.2");
    }

    void OnFailedToConnectToPhoton() {
        error_func.Invoke();
    }

    /// <summary>
    /// Orders map indices for Array.Sort: more players first, then by the alphabetical place of the
    /// map name. For counts {2,5,5} and names {"b","c","a"}, the order becomes {2,1,0}.
    /// </summary>
    class RoomComparer : System.Collections.IComparer
    {
        public int[] pl_counts;
        public string[] rm_names;
        private string[] rm_namessorted;

        public RoomComparer(int[] plc, string[] rnm)
        {
            pl_counts = plc;
            rm_names = rnm;
            // A sorted copy is kept so that rm_names still lines up with pl_counts by index.
            rm_namessorted = (string[])rnm.Clone();
            System.Array.Sort(rm_namessorted);
        }

        int System.Collections.IComparer.Compare(object a, object b)
        {
            int _v1 = (int)a;
            int _v2 = (int)b;

            if (pl_counts[_v1] > pl_counts[_v2])
                return -1;
            else if (pl_counts[_v1] < pl_counts[_v2])
                return 1;
            else if (System.Array.IndexOf(rm_namessorted, rm_names[_v1]) > System.Array.IndexOf(rm_namessorted, rm_names[_v2]))
                return 1;
            else if (System.Array.IndexOf(rm_namessorted, rm_names[_v1]) < System.Array.IndexOf(rm_namessorted, rm_names[_v2]))
                return -1;
            else
                return 0;        
        }
    }

    void OnJoinedLobby()
    {
        // The parser is started before the lists are built, since the race list reads its
        // TitleConstraints value.
        EP.Start();
        MVC.startloadingpan.SetActive(true);
        MVC.reseted = false;
        OnReceivedRoomListUpdate();
        loading_panel.SetActive(false);
    }

    void OnReceivedRoomListUpdate()
    {
        if(isSynced == false)
        {
            RoomInfo[] roomlist = PhotonNetwork.GetRoomList();

            int _ii = 0;
            // Both arrays are sized by mp_mapsobjs but filled by walking map_names with one
            // counter, so the two must match in length and order.
            finalindexies = new int[_mmanager.mp_mapsobjs.Length];
            int[] PlayerCounts = new int[_mmanager.mp_mapsobjs.Length];
            foreach (string _m in _mmanager.map_names)
            {
                Text _text = _mmanager.mp_mapsobjs[_ii].transform.Find("multiplayer_count").GetComponent<Text>();
                _text.text = "0";

                // A map's count comes only from the room named after it plus "_speed"; with no
                // such room, it stays 0.
                foreach (RoomInfo _room in roomlist)
                    if (_room.Name == _m + "_speed")
                    {
                        PlayerCounts[_ii] = _room.PlayerCount;
                        _text.text = _room.PlayerCount.ToString();
                    }

                finalindexies[_ii] = _ii;
                _ii++;
            }

            RoomComparer roomComparer = new RoomComparer(PlayerCounts, _mmanager.map_names);
            System.Array.Sort(finalindexies, roomComparer);

            for (int i = 0; i < _mmanager.mp_mapsobjs.Length; i++)
            {

                int temp = i;
                // SetSiblingIndex moves each map button to its sorted place, so the busiest maps
                // lead the list.
                _mmanager.mp_mapsobjs[finalindexies[i]].transform.SetSiblingIndex(temp);
            }

            bool FoundRoom = false;
            // The "no rooms" notice starts off when the create filter is on, since that filter
            // hides every race.
            bool IsRaceEmpty = !race_createmaps;
            _ii = 1;
            // Child 0 is left alone. Slots from index 1 are hidden, then reused in order, and new
            // ones are instantiated only when the panel runs out.
            for (int i = 1; i < race_panel.transform.childCount; i++)
                race_panel.transform.GetChild(i).gameObject.SetActive(false);

            foreach (RoomInfo _room in roomlist)
            {
                // The pattern has no anchors, so "gorace_" anywhere in the name selects the room.
                if (Regex.IsMatch(_room.Name, "gorace_"))
                {
                    bool shouldbeshown = false;
                    object _rmapprop = _room.CustomProperties["map"];
                    if (_rmapprop == null)
                        continue;
                    // The property reads "map:title" or "map:titleprivate" plus one separator
                    // character and a password. For example, "canyon:My raceprivate#abc" gives map
                    // "canyon", title "My race" and password "abc". Rooms are skipped when there
                    // is no colon, the map is unknown, or "private" comes before the colon or
                    // lacks its separator character.
                    string _rmap = _rmapprop.ToString();
                    int _rcolon = _rmap.IndexOf(":");
                    if (_rcolon < 0)
                        continue;
                    int _rspriteindex = System.Array.IndexOf(_mmanager.map_names, _rmap.Substring(0, _rcolon));
                    if (_rspriteindex < 0 || _rspriteindex >= MPMap_sprites.Length)
                        continue;
                    int _rprivate = _rmap.IndexOf("private");
                    if (_rprivate >= 0 && (_rprivate <= _rcolon || _rprivate + 8 > _rmap.Length))
                        continue;
                    // Each filter overwrites the previous result, so with no filter on, nothing is
                    // shown.
                    if (race_openmaps)
                        shouldbeshown = _rmap.IndexOf("private") < 0;
                    if (race_privatemaps)
                        shouldbeshown = _rmap.IndexOf("private") >= 0;
                    if (race_createmaps)
                        shouldbeshown = false;

                    if (shouldbeshown)
                    {
                        IsRaceEmpty = false;
                        GameObject newSlot = race_slot;
                        if (race_panel.transform.childCount <= _ii)
                            newSlot = Instantiate(race_slot, race_panel.transform);
                        else
                            newSlot = race_panel.transform.GetChild(_ii).gameObject;
                        newSlot.SetActive(true);

                        // Each '&'-separated string found in the name is masked with the same
                        // number of asterisks, so "xyz" in "xyzrace" shows as "***race".
                        string[] _constarins = EP.GetValueByKey("TitleConstraints", 0).Split('&');

                        raceblock _rb = newSlot.GetComponent<raceblock>();
                        // The raw name stays in room_name for matching in race_join and below;
                        // only room_nameshown is masked.
                        _rb.room_name.text = _room.Name.Replace("gorace_", string.Empty);

                        string _rname = _room.Name.Replace("gorace_", string.Empty);
                        for (int i = 0; i < _constarins.Length; i++)
                        {
                            if (_rname.IndexOf(_constarins[i]) >= 0)
                                _rname = _rname.Replace(_constarins[i], new string('*', _constarins[i].Length));
                        }

                        _rb.room_nameshown.text = _rname;

                        if (_room.Name.Replace("gorace_", string.Empty) == race_joinwinname.text)
                            FoundRoom = true;

                        string _rmapname = _rmap.Substring(0, _rmap.IndexOf(":"));
                        _rb.roommap.text = _rmapname;
                        _rb.notloaded.SetActive(!MVC.IsMapUpToDate(_rmapname));
                        _rb.icon.sprite = MPMap_sprites[_rspriteindex];

                        if (_rmap.IndexOf("private") >= 0)
                        {
                            _rb.roommapshown.text = _rmap.Substring(_rmap.IndexOf(":") + 1, _rmap.IndexOf("private") - _rmap.IndexOf(":") - 1);
                            _rb.password.gameObject.SetActive(true);
                            // The +8 skips the seven letters of "private" and its separator
                            // character.
                            _rb.password.GetComponentInChildren<Text>().text = _rmap.Substring(_rmap.IndexOf("private") + 8);
                        }
                        else
                        {
                            _rb.roommapshown.text = _rmap.Substring(_rmap.IndexOf(":") + 1);
                            _rb.password.gameObject.SetActive(false);
                        }

                        _rb.player_count.text = "Players: " + _room.PlayerCount.ToString();

                        _ii++;
                    }
                }
            }

            race_notrooms.SetActive(IsRaceEmpty);

            // If the join window is open but its room is no longer shown, its Button's onClick is
            // invoked as if clicked.
            if (race_joinwin.activeInHierarchy && !FoundRoom)
                race_joinwin.GetComponent<Button>().onClick.Invoke();
        }
    }
    #endregion
}
