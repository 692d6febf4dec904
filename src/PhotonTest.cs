/*
 * Joins a Photon room on start. It connects with game version "2.1" and, on entering the lobby,
 * tries a random room. If none can be joined, it creates an open, visible room for up to 32
 * players, and once inside it sets the player name from Globals.nickname.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PhotonTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
        ConnectToServer();
    }
    private void ConnectToServer()
    {
        print("Connecting To Photon Server");
        PhotonNetwork.ConnectUsingSettings("2.1");
    }

    void OnJoinedLobby()
    {
        print("Joined Lobby");
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed()
    {
        RoomOptions RO = new RoomOptions();
        RO.isOpen = true;
        RO.isVisible = true;
        RO.maxPlayers = 32;
        TypedLobby TL = new TypedLobby();
        // The random suffix, e.g. "bhop_vallanex_532117.4", makes name clashes unlikely but not
        // impossible.
        PhotonNetwork.CreateRoom("bhop_vallanex_" + UnityEngine.Random.Range(0f, 1000000f).ToString(), RO, TL);
    }

    void OnJoinedRoom()
    {
        print("Joined Room");
        PhotonNetwork.playerName = Globals.nickname;
    }
    void OnPhotonPlayerConnected()
    {
    }
        void OnPhotonPlayerDisconnected()
    {
    }
    [PunRPC]
    private void toLeft()
    {
    }
    [PunRPC]
    private void toRight()
    {
    }
    [PunRPC]
    private void Jump()
    {
    }
}
