/*
 * Runs a networked spectator that follows one player and shows that player's timer, speed and
 * viewer list. On Start it adds the owner's nick to the race controller's "~"-separated
 * curspectators string and takes it out of curplayers. On the owning client it turns on the
 * spectator camera and audio and picks a random object tagged "Player" to watch. Each switch of
 * target sends RPC_Disconnect to the old target's owner and RPC_Connect to the new one. The
 * [PunRPC] handlers below write incoming data into UI text on that client only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;

public class BHopSpectator : Photon.MonoBehaviour {
	public string spectatenick;
	public Camera sp_Camera;
	public AudioListener sp_Audio;

	public SpectatorCamera spectator_Camera;
	public GameObject[] tr_playas;
	public Transform target;
	public Transform target_cam;
	public GameObject target_body;

	public bool isFpv;

	private bool timeGo;
	private float secondsCount;
	private Text secondsText;
	public AdMobManager admob_Manager;

	public Text speedText;
	public Text host_View;
	public Text host_List;

	void Awake()
	{
		// Paired with the unsubscribe in Destroy(), which OnDestroy calls. On a scene change the
		// handler tells the watched player that this spectator has left.
		SceneManager.activeSceneChanged += OnSceneWasChanged;

	}

	void OnSceneWasChanged(Scene sc1, Scene sc2)
	{
		if (target)
		{
			sendDisconnect(target.GetComponent<PhotonView>().owner);
		}
	}

	void Destroy()
	{
		SceneManager.activeSceneChanged -= OnSceneWasChanged;
	}

	public void Start() {
		if (GameObject.Find("viewCanvas/hostViewers")) host_View = GameObject.Find("viewCanvas/hostViewers").GetComponent<Text>();
		if (GameObject.Find("viewCanvas/hostVList")) host_List = GameObject.Find("viewCanvas/hostVList").GetComponent<Text>();
		// This nick is what gets inserted here and removed again from curspectators in OnDestroy.
		spectatenick = photonView.owner.NickName;

		// The local spectator goes to the front of the list and remote ones go to the end. "~" is
		// added only when the list already has entries: with "A" present, a local "B" gives "B~A"
		// and a remote "B" gives "A~B".
		if (gameObject.name == "spectator_local")
		{
			FindObjectOfType<raceController>().curspectators = spectatenick + (FindObjectOfType<raceController>().curspectators.Length > 0 ? "~" : string.Empty) + FindObjectOfType<raceController>().curspectators;
		} else
		{
			FindObjectOfType<raceController>().curspectators = FindObjectOfType<raceController>().curspectators + (FindObjectOfType<raceController>().curspectators.Length > 0 ? "~" : string.Empty) + spectatenick;
		}

		// A spectator is no longer a player, so its nick's entry is removed from curplayers, with
		// its separator.
		List<string> _players = new List<string>(FindObjectOfType<raceController>().curplayers.Split('~'));
		// List.Remove deletes only the first equal entry, and a nick that isn't present leaves the
		// list unchanged.
		_players.Remove(spectatenick);
		FindObjectOfType<raceController>().curplayers = string.Join("~", _players.ToArray());


		// Only the owner's copy renders and listens, so other clients' copies of this spectator
		// add no active camera or audio listener.
		if (photonView.isMine) {
			sp_Camera.enabled = true;
			sp_Audio.enabled = true;
			nextTarget();
		} else {
			sp_Camera.enabled = false;
			sp_Audio.enabled = false;
		}
		if (GameObject.Find("viewCanvas/SecondsText"))
		{
			secondsText = GameObject.Find("viewCanvas/SecondsText").GetComponent(typeof(Text)) as Text;
			secondsText.text = "0.00 s";
		}

		if (GameObject.Find("viewCanvas/SpeedText"))
		{
			speedText = GameObject.Find("viewCanvas/SpeedText").GetComponent(typeof(Text)) as Text;
			speedText.text = "Speed: 0.00";
		}

	}

	void Update()
	{
		// The timer runs only between RPC_TimeStart and RPC_TimeStop, counting on from the value
		// the sender supplied.
		if (timeGo && photonView.isMine && secondsText)
		{
			secondsCount += Time.deltaTime;
			// Rounding doesn't pad zeros, so 3.14159 shows "3.14 s" but 3.1 shows "3.1 s".
			secondsText.text = Math.Round(secondsCount, 2) + " s";
		}
	}
	/// <summary>
	/// Acts only for the owner. It disconnects from the current target first, then picks uniformly
	/// among tagged players, so the same player can be picked again. Each target needs children
	/// named "FirstPersonCharacter" and "body" and a PhotonView.
	/// </summary>
	public void nextTarget() {
		if (photonView.isMine) {
			if (target) {
				sendDisconnect(target.GetComponent<PhotonView>().owner);
				// The old target goes back to how others see it: camera off, body shown.
				target_cam.gameObject.SetActive(false);
				target_body.SetActive(true);
			}
			// When no object has the tag, the previous target fields stay assigned.
			tr_playas = GameObject.FindGameObjectsWithTag("Player");
			if (tr_playas.Length > 0) {
				target = tr_playas[UnityEngine.Random.Range(0, tr_playas.Length)].transform;
				target_cam = target.Find("FirstPersonCharacter").transform;
				target_body = target.Find("body").gameObject;
				spectator_Camera.target = target;

				sendConnect(target.GetComponent<PhotonView>().owner);
				print(target.GetComponent<PhotonView>().owner.NickName);
			}
		}
	}

	public void changeView()
	{
		if (photonView.isMine)
		{
			isFpv = !isFpv;
		}
	}

	/// <summary>
	/// Runs after the targets' Update, so the camera copies each frame's final pose. The activeSelf
	/// checks avoid calling SetActive every frame once a state is reached.
	/// </summary>
	void LateUpdate() {
		if (photonView.isMine && target != null) {
			if (isFpv) {
				if (!target_cam.gameObject.activeSelf) {
					target_cam.gameObject.SetActive(true);
				}
				if (target_body.gameObject.activeSelf) {
					target_body.gameObject.SetActive(false);
				}
				sp_Camera.transform.position = target_cam.position;
				sp_Camera.transform.rotation = target_cam.rotation;
			} else
			{
				if (target_cam.gameObject.activeSelf)
				{
					target_cam.gameObject.SetActive(false);
				}
				if (!target_body.gameObject.activeSelf)
				{
					target_body.gameObject.SetActive(true);
				}
			}
		}
	}

	public void sendConnect(PhotonPlayer pl)
	{
		if (photonView.isMine)
		{
			// The RPC goes through the target's PhotonView to that target's owner only, carrying
			// this spectator's nick and view ID so the receiver can tell spectators apart.
			target.GetComponent<PhotonView>().RPC("RPC_Connect", pl, photonView.owner.NickName, photonView.viewID);
		}
	}

	public void sendDisconnect(PhotonPlayer pl)
	{
		if (photonView.isMine)
		{
			target.GetComponent<PhotonView>().RPC("RPC_Disconnect", pl, photonView.owner.NickName, photonView.viewID);
		}
	}

	/// <summary>
	/// Public way to leave the current target; it does nothing when no target is set.
	/// </summary>
	public void sendExit()
	{
		if (target)
		{
			sendDisconnect(target.GetComponent<PhotonView>().owner);
		}
	}
	/// <summary>
	/// All five handlers share this guard: owning client, spectator view on, and not in race mode.
	/// </summary>
	[PunRPC]
	void RPC_SyncSpeed(float t)
	{
		if (Globals.isMP_SpectatorView && photonView.isMine && !Globals.isRace)
		{
			// The "F" format uses the culture's default decimal count, usually two, so 12.345
			// shows as "12.35".
			speedText.text = "Speed: " + t.ToString("F");
		}
	}
	[PunRPC]
	void RPC_TimeStart(float t)
	{
		if (Globals.isMP_SpectatorView && photonView.isMine && !Globals.isRace)
		{
			timeGo = true;
			// Taking the sender's time keeps this display in step with the player instead of
			// restarting from zero.
			secondsCount = t;
		}
	}
	[PunRPC]
	void RPC_TimeStop(float t)
	{
		if (Globals.isMP_SpectatorView && photonView.isMine && !Globals.isRace)
		{
			timeGo = false;
			// The shown text keeps its last value, because Update writes it only while timeGo is
			// true.
			secondsCount = t;
		}
	}
	[PunRPC]
	void RPC_WantForShow()
	{
		if (Globals.isMP_SpectatorView && photonView.isMine && !Globals.isRace)
		{
			admob_Manager.GameOver();
		}
	}
	[PunRPC]
	void RPC_PListSync(int pcount, string[] pllist)
	{
		if (Globals.isMP_SpectatorView && photonView.isMine && !Globals.isRace)
		{
			// Each entry gets its own line ending in "\n", and an empty array clears the list
			// text.
			host_View.text = "Spectators: " + pcount.ToString();
			string tmp = string.Empty;
			foreach (string lst in pllist)
			{
				tmp = tmp + lst + "\n";
			}

			host_List.text = tmp;
		}
	}

	/// <summary>
	/// The nick's entry is removed from curspectators as from curplayers in Start, and only if the
	/// race controller still exists.
	/// </summary>
	void OnDestroy()
	{
		// Removes the scene-change subscription made in Awake.
		Destroy();
		if (FindObjectOfType<raceController>() != null)
		{
			List<string> _spectators = new List<string>(FindObjectOfType<raceController>().curspectators.Split('~'));
			_spectators.Remove(spectatenick);
			FindObjectOfType<raceController>().curspectators = string.Join("~", _spectators.ToArray());
		}
	}
}
