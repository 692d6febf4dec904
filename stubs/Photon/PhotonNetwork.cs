// Stand-in for Photon PUN classic (PhotonNetwork, Photon.MonoBehaviour, PhotonView, PhotonPlayer,
// rooms, PunRPC) and its Hashtable. No game server is rebuilt: one in-process "cloud" holds the
// rooms and the other clients' players, and a host (tests, example) adds or removes them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>A dictionary of object to object whose indexer gives null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] { get => TryGetValue(key, out object v) ? v : null; set => base[key] = value; }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public enum PhotonTargets { All, Others }
public enum DisconnectCause { DisconnectByServer, ExceptionOnConnect }

public class TypedLobby { }

public class RoomOptions
{
    public bool IsOpen = true, IsVisible = true;
    public int MaxPlayers;
    public bool isOpen { get => IsOpen; set => IsOpen = value; }
    public bool isVisible { get => IsVisible; set => IsVisible = value; }
    public int maxPlayers { get => MaxPlayers; set => MaxPlayers = value; }
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    public string NickName;
    public int ID;
    public bool IsLocal;
    public PhotonPlayer(bool isLocal, int id, string nick) { IsLocal = isLocal; ID = id; NickName = nick; }
    public override string ToString() => "#" + ID + " '" + NickName + "'";
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public int MaxPlayers { get; internal set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    public int PlayerCount => players.Count;
}

public class Room : RoomInfo
{
    public Room(string name, RoomOptions o)
    {
        Name = name;
        if (o == null) return;
        MaxPlayers = o.MaxPlayers; IsOpen = o.IsOpen; IsVisible = o.IsVisible;
        if (o.CustomRoomProperties != null) foreach (var p in o.CustomRoomProperties) CustomProperties[p.Key] = p.Value;
    }
    /// <summary>Merges the properties and announces them to the clients in the room.</summary>
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable changed)
    {
        // Values are merged at once, and a null value is stored rather than removing the key as
        // PUN does. The callback also fires synchronously, where PUN waits for the server's event.
        foreach (var p in changed) CustomProperties[p.Key] = p.Value;
        if (PhotonNetwork.room == this) StandIn.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed);
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer ownerPlayer;
    public PhotonPlayer owner => ownerPlayer ?? PhotonNetwork.player;
    public int ownerId => owner.ID;
    public bool isMine => ownerPlayer == null || ownerPlayer.IsLocal;

    void Awake() { if (viewID == 0) viewID = ++PhotonNetwork.lastViewId; }

    public static PhotonView Find(int id) => FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == id);

    public void RPC(string method, PhotonTargets target, params object[] args)
    {
        if (target == PhotonTargets.All) Run(method, args);
        else PhotonNetwork.remoteRpcs.Add((this, method, target.ToString(), args));
    }
    public void RPC(string method, PhotonPlayer player, params object[] args)
    {
        if (player != null && player.IsLocal) Run(method, args);
        else PhotonNetwork.remoteRpcs.Add((this, method, player?.ToString(), args));
    }

    /// <summary>Calls the [PunRPC] method of that name on this view's behaviours, as a received RPC.</summary>
    public void Run(string method, params object[] args)
    {
        foreach (var m in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
            for (Type t = m.GetType(); t != null; t = t.BaseType)
            {
                // The method is matched by name and argument count only, while PUN also checks
                // that the argument types fit the parameters.
                MethodInfo mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC)) && x.GetParameters().Length == args.Length);
                if (mi == null) continue;
                try { mi.Invoke(m, args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                break;
            }
    }
}

public static class PhotonNetwork
{
    internal static int lastViewId;
    static int lastPlayerId;
    static bool _offline;
    public static bool connected { get; private set; }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, 1, "");

    /// <summary>Host: the prefabs PhotonNetwork.Instantiate can place, by name (as Resources holds them).</summary>
    public static readonly Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();
    /// <summary>Host: the rooms of the cloud, as the other clients made them.</summary>
    public static readonly List<Room> cloud = new List<Room>();
    /// <summary>Host: RPCs meant only for other clients, which do not run here.</summary>
    public static readonly List<(PhotonView view, string method, string target, object[] args)> remoteRpcs = new List<(PhotonView, string, string, object[])>();
    /// <summary>Host: set to make the server unreachable.</summary>
    public static bool unreachable;

    static PhotonNetwork() { StandIn.OnReset(Reset); StandIn.OnTick(AnnounceRoomList); }
    static void Reset()
    {
        lastViewId = 0; lastPlayerId = 1; _offline = false; connected = insideLobby = false; room = joining = null;
        player = new PhotonPlayer(true, 1, ""); PrefabCache.Clear(); cloud.Clear(); remoteRpcs.Clear(); unreachable = false;
    }

    public static bool offlineMode { get => _offline; set { _offline = value; if (value) connected = false; } }
    public static string playerName { get => player.NickName; set => player.NickName = value; }
    public static PhotonPlayer[] playerList => room == null ? new PhotonPlayer[0] : room.players.ToArray();
    /// <summary>Seconds on the server's clock, following the engine's unscaled clock.</summary>
    public static double time => 1000.0 + Time.unscaledTime;
    public static int countOfRooms => cloud.Count;
    public static int countOfPlayersInRooms => cloud.Sum(r => r.PlayerCount);
    public static int countOfPlayers => countOfPlayersInRooms + (connected && room == null ? 1 : 0);

    static void Later(Action a) { if (_offline) a(); else StandIn.Post(a); }

    /// <summary>
    /// gameVersion is ignored here, so every client shares the one cloud whatever version it names.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (unreachable) { StandIn.Post(() => StandIn.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect)); return false; }
        StandIn.Post(() =>
        {
            connected = true;
            StandIn.Broadcast("OnConnectedToMaster");
            JoinLobbyNow();
        });
        return true;
    }
    static void JoinLobbyNow()
    {
        insideLobby = true;
        StandIn.Broadcast("OnJoinedLobby");
        StandIn.Broadcast("OnReceivedRoomListUpdate");
        listed = RoomListSnapshot();
    }

    public static void Disconnect()
    {
        LeaveRoomNow();
        bool was = connected;
        connected = insideLobby = false;
        if (was) StandIn.Post(() => StandIn.Broadcast("OnDisconnectedFromPhoton"));
    }

    public static RoomInfo[] GetRoomList() => cloud.Where(r => r.IsVisible).Cast<RoomInfo>().ToArray();

    static string listed;
    static string RoomListSnapshot() => string.Join("|", GetRoomList().Select(r => r.Name + "/" + r.PlayerCount + "/" + r.IsOpen + "/" + string.Join(",", r.CustomProperties.Select(p => p.Key + "=" + p.Value))));
    /// <summary>Each frame: a client in the lobby hears of any room opened, changed or closed since the last one.</summary>
    static void AnnounceRoomList()
    {
        string now = RoomListSnapshot();
        if (insideLobby && now != listed) StandIn.Broadcast("OnReceivedRoomListUpdate");
        listed = now;
    }

    static Room joining;

    static bool Ready(string call)
    {
        if ((_offline || connected) && room == null && joining == null) return true;
        Debug.LogError(call + " failed. Client is not on Master Server or not yet ready to call operations.");
        return false;
    }

    /// <summary>
    /// The lobby argument is ignored, and a null roomName is kept as the name, whereas PUN has the
    /// server pick one.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (!Ready("CreateRoom")) return false;
        if (!_offline && cloud.Any(r => r.Name == roomName)) { Later(() => StandIn.Broadcast("OnPhotonCreateRoomFailed")); return false; }
        var r = new Room(roomName, options);
        if (!_offline) cloud.Add(r);
        Enter(r, true);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (!Ready("JoinOrCreateRoom")) return false;
        Room r = _offline ? null : cloud.FirstOrDefault(x => x.Name == roomName);
        if (r == null) return CreateRoom(roomName, options, lobby);
        if (!r.IsOpen || (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers)) { Later(() => StandIn.Broadcast("OnPhotonJoinRoomFailed")); return false; }
        Enter(r, false);
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (!Ready("JoinRandomRoom")) return false;
        // This takes the first matching room in cloud order, not a random one as PUN does.
        Room r = _offline ? null : cloud.FirstOrDefault(x => x.IsOpen && x.IsVisible && (x.MaxPlayers == 0 || x.PlayerCount < x.MaxPlayers));
        if (r == null) { Later(() => StandIn.Broadcast("OnPhotonRandomJoinFailed")); return false; }
        Enter(r, false);
        return true;
    }

    /// <summary>The room is entered when the server's answer arrives, with the callbacks.</summary>
    static void Enter(Room r, bool created)
    {
        joining = r;
        insideLobby = false;
        Later(() =>
        {
            if (joining != r) return;
            joining = null;
            room = r;
            r.players.Add(player);
            if (created) StandIn.Broadcast("OnCreatedRoom");
            StandIn.Broadcast("OnJoinedRoom");
            if (!_offline && r.CustomProperties.Count > 0) StandIn.Broadcast("OnPhotonCustomRoomPropertiesChanged", r.CustomProperties);
        });
    }

    static void LeaveRoomNow()
    {
        if (room == null) return;
        room.players.Remove(player);
        if (room.PlayerCount == 0) cloud.Remove(room);
        room = null;
    }

    public static bool LeaveRoom()
    {
        if (room == null) return false;
        LeaveRoomNow();
        Later(() =>
        {
            StandIn.Broadcast("OnLeftRoom");
            if (connected && !_offline) JoinLobbyNow();
        });
        return true;
    }

    /// <summary>
    /// The group argument is ignored.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) => Place(player, prefabName, position, rotation);

    /// <summary>Host: places an object owned by a remote player, as that client's Instantiate arrives here.</summary>
    public static GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation) => Place(owner, prefabName, position, rotation);

    static GameObject Place(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        if (!PrefabCache.TryGetValue(prefabName, out GameObject prefab)) { Debug.LogError("Failed to Instantiate prefab: " + prefabName); return null; }
        if (room == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
        return (GameObject)UnityEngine.Object.Clone(prefab, null, position, rotation, g =>
        {
            // View IDs come from one counter for all owners, while PUN gives each player its own
            // range of IDs.
            foreach (PhotonView v in g.GetComponentsInChildrenAll<PhotonView>()) { v.viewID = ++lastViewId; v.ownerPlayer = owner; }
        });
    }

    /// <summary>Host: a remote player joins the local client's room.</summary>
    public static PhotonPlayer AddRemotePlayer(string nick, Room into = null)
    {
        var p = new PhotonPlayer(false, ++lastPlayerId, nick);
        (into ?? room).players.Add(p);
        if ((into ?? room) == room) StandIn.Broadcast("OnPhotonPlayerConnected", p);
        return p;
    }

    /// <summary>Host: a remote player leaves the local client's room.</summary>
    public static void RemoveRemotePlayer(PhotonPlayer p)
    {
        room.players.Remove(p);
        foreach (var v in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.ownerPlayer == p).ToList()) UnityEngine.Object.Destroy(v.gameObject);
        StandIn.Broadcast("OnPhotonPlayerDisconnected", p);
    }

    /// <summary>Host: a room another client made, with its players.</summary>
    public static Room AddRoom(string name, ExitGames.Client.Photon.Hashtable props, params string[] nicks)
    {
        var r = new Room(name, new RoomOptions { MaxPlayers = 100, CustomRoomProperties = props });
        foreach (string n in nicks) r.players.Add(new PhotonPlayer(false, ++lastPlayerId, n));
        cloud.Add(r);
        return r;
    }
}
