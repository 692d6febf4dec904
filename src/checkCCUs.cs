/*
 * Connects to the multiplayer service on start. It logs player and room counts after joining the
 * lobby, and each room's name and player count on room list updates.
 */
using UnityEngine;

public class checkCCUs : MonoBehaviour {
    void Start () {
        ConnectToServer();
    }

    void ConnectToServer (){
        PhotonNetwork.ConnectUsingSettings("2.2");
    }

    void OnJoinedLobby() {
        print(PhotonNetwork.countOfPlayers);
        print(PhotonNetwork.countOfPlayersInRooms);
        print(PhotonNetwork.countOfRooms);
    }

    void OnReceivedRoomListUpdate() {
        print("aa");

		foreach (RoomInfo _roomInfo in PhotonNetwork.GetRoomList()) {

			print("bb");
			print(_roomInfo.Name + " - " + _roomInfo.PlayerCount);
		}

		print("cc");
    }
}
