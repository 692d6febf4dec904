/*
 * Runs the spectator-host side of a multiplayer session. The host keeps parallel lists of
 * spectator nicknames and their PhotonViews. RPC_Connect and RPC_Disconnect edit those lists,
 * refresh the on-screen count and name list, and push the list out through PListSync. The Sync and
 * Time methods fan a value out by calling an RPC on each stored view, aimed only at that view's
 * owner. They do nothing unless this client is the host, owns this view and is not in a race.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RPCHandler : Photon.MonoBehaviour {
	/// <summary>
	/// Recounted from playersList on every connect or disconnect, so it always equals that list's
	/// length.
	/// </summary>
	public int playersCount;
	public string[] playersList;
	public PhotonView[] playersViews;
	public Text host_View,host_List;
	// Use this for initialization
	void Start () {
		// Either text object may be absent; Start only toggles the ones it finds.
		if (GameObject.Find ("gameCanvas/hostViewers")) {
			host_View = GameObject.Find ("gameCanvas/hostViewers").GetComponent<Text> ();
		}
		if (GameObject.Find ("gameCanvas/hostVList")) {
			host_List = GameObject.Find ("gameCanvas/hostVList").GetComponent<Text> ();
		}
		if (Globals.isMP_SpectatorHost && Globals.isRace != true) {
			if (host_View) {
				host_View.gameObject.SetActive (true);
			}
			if (host_List) {
				host_List.gameObject.SetActive (true);
			}
		} else {
			if (host_View) {
				host_View.gameObject.SetActive (false);
			}
			if (host_List) {
				host_List.gameObject.SetActive (false);
			}
		}
	}
	public void SyncSpeed(float t){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			for (int i = 0; i < playersViews.Length; i++) {
				// Sending to the owner alone means each spectator receives the call once, on its
				// own view.
				playersViews [i].RPC ("RPC_SyncSpeed", playersViews [i].owner, t);
			}
		}
	}
	public void SyncAnim(string anim, int id){
		if (Globals.isMP_SpectatorHost && photonView.isMine) {
			// Unlike the other senders, this one also runs during a race and goes to every client,
			// the host included.
			GetComponent<PhotonView> ().RPC ("RPC_SyncAnim", PhotonTargets.All, anim, id);
		}
	}
	public void TimeStart(float t){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			for (int i = 0; i < playersViews.Length; i++) {
				playersViews [i].RPC ("RPC_TimeStart", playersViews [i].owner, t);
			}
		}
	}
	public void TimeStop(float t){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			for (int i = 0; i < playersViews.Length; i++) {
				playersViews [i].RPC ("RPC_TimeStop", playersViews [i].owner, t);
			}
		}
	}
	public void WantForShow(){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			for (int i = 0; i < playersViews.Length; i++) {
				playersViews [i].RPC ("RPC_WantForShow", playersViews [i].owner);
			}
		}
	}
	public void PListSync(){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			for (int i = 0; i < playersViews.Length; i++) {
				playersViews [i].RPC ("RPC_PListSync", playersViews [i].owner, playersCount, playersList);
			}
		}
	}
	/// <summary>
	/// Any client receiving this callback sends the RPC to all, but only the host gets past the
	/// guard inside RPC_Disconnect.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer player){
		// RPC_Disconnect takes a view id: the leaving player's spectator view is found by its owner.
		PhotonView _view = System.Array.Find (playersViews, v => v != null && v.ownerId == player.ID);
		// Zero is sent when no stored view belongs to the leaving player.
		GetComponent<PhotonView> ().RPC ("RPC_Disconnect", PhotonTargets.All, player.NickName, _view != null ? _view.viewID : 0);
	}
	[PunRPC]
	private void RPC_SyncAnim(string anim, int id){
		if (PhotonView.Find (id) != null) {
			// The animation is set only when the found object's BHopController has AnimCont
			// assigned.
			if (PhotonView.Find (id).GetComponent<BHopController> ().AnimCont != null) {
				PhotonView.Find (id).GetComponent<BHopController> ().AnimCont.SetAnimation (anim);
			}
		}
	}
	[PunRPC]
	private void RPC_Connect(string nick, int id){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			playersCount = 0;
			string newlist = string.Empty;
			// Arrays are rebuilt through a List to grow them. For example, ["a"] plus "b" gives
			// ["a","b"], a count of 2 and the list text "a\nb\n".
			List<string> tlist1 = new List<string> (playersList);
			tlist1.Add (nick);
			playersList = tlist1.ToArray ();
			List<PhotonView> tlist2 = new List<PhotonView> (playersViews);
			tlist2.Add (PhotonView.Find (id));
			playersViews = tlist2.ToArray ();
			foreach (string pl in playersList) {
				newlist = newlist + pl + "\n";
				playersCount = playersCount + 1;
			}
			host_View.text = "Spectators: " + playersCount;
			host_List.text = newlist;
			// Always true here, since the outer guard already required it.
			if (Globals.isRace != true) {
				PListSync ();
			}
		}
	}
	[PunRPC]
	private void RPC_Disconnect(string nick, int id){
		if (Globals.isMP_SpectatorHost && photonView.isMine && Globals.isRace != true) {
			playersCount = 0;
			string newlist = string.Empty;
			List<string> tlist = new List<string> (playersList);
			// Remove drops only the first matching nickname, so with duplicate names one entry
			// stays.
			tlist.Remove (nick);
			playersList = tlist.ToArray ();
			List<PhotonView> tlist2 = new List<PhotonView> (playersViews);
			tlist2.Remove (PhotonView.Find (id));
			playersViews = tlist2.ToArray ();
			foreach (string pl in playersList) {
				newlist = newlist + pl + "\n";
				playersCount = playersCount + 1;
			}
			host_View.text = "Spectators: " + playersCount;
			host_List.text = newlist;
			if (Globals.isRace != true) {
				PListSync ();
			}
		}
	}
}
