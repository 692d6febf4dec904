/*
 * Connects the gameplay canvas to the local player. Update waits until an object named
 * "playa_local" exists, then hands its BHopController the UI objects it needs and gives the race
 * text fields to raceController. It then hides the loading panel and calls SStart once, and isSet
 * stops this from running again. The public methods are button targets that forward to that
 * controller or to gameManager, so they need the player found first. Photon callbacks send the
 * client to "menu" on any connection loss and reload the scene on joining a lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class obmanka : MonoBehaviour {

	public BHopController bhop_controller;
	private bool isSet;
	public GameObject countFPS;
	public GameObject startText;
	public GameObject blackScreen;
	public GameObject deadScreen;
	public GameObject pauseScreen;
	public GameObject finishScreen;
	public Button respButton;
	public Text yourtimeUI;
	public Text besttimeUI;
	public Text rewardUI;
	public Text testsentext;
	public Text[] raceUIs;
	public GameObject useButtons_panel;
	public GameObject useJoystick_panel;
	public GameObject loading_panel;
	public gameManager gm_Manager;
	public GameObject slash_btn;
	public GameObject chMode_btn;
	public Text speedUI;
	public Text boostUI;
	public Text graviUI;
	public Text wrUI;
	public UnityEvent cheatInf;
	// Use this for initialization
	void Start () {
		if (loading_panel != null) {
			loading_panel.SetActive(true);
		}
		gm_Manager = FindObjectOfType<gameManager>();
		// The change-mode button shows only for a spectator host or viewer outside a race;
		// slash_btn ends hidden on every path.
		if (Globals.isMP_SpectatorHost || Globals.isMP_SpectatorView)
		{
			if (Globals.isRace != true)
			{
				chMode_btn.SetActive(true);
				if (Globals.isMP_SpectatorHost)
				{
					slash_btn.SetActive(false);
				}
				else
				{
					slash_btn.SetActive(false);
				}
			}
			else
			{
				chMode_btn.SetActive(false);
				slash_btn.SetActive(false);
			}
		}
		else
		{
			chMode_btn.SetActive(false);
			slash_btn.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Find runs every frame until the player appears.
		if (isSet == false && GameObject.Find("playa_local") != null) {
            bhop_controller = GameObject.Find ("playa_local").GetComponent (typeof(BHopController)) as BHopController;
		}
		if (isSet == false && bhop_controller != null) {
			// A raceController must exist in the scene by this point, since its result is used
			// without a check.
			FindObjectOfType<raceController> ().raceUIs = raceUIs;
			bhop_controller.countFPS = countFPS;
			bhop_controller.startText = startText;
			bhop_controller.blackScreen = blackScreen;
			bhop_controller.deadScreen = deadScreen;
			bhop_controller.pauseScreen = pauseScreen;
			bhop_controller.finishScreen = finishScreen;
			bhop_controller.respButton = respButton;
			bhop_controller.yourtimeUI = yourtimeUI;
			bhop_controller.besttimeUI = besttimeUI;
			bhop_controller.rewardUI = rewardUI;
			bhop_controller.useButtons_panel = useButtons_panel;
			bhop_controller.useJoystick_panel = useJoystick_panel;
			bhop_controller.wrUI = wrUI;
			isSet = true;
			loading_panel.SetActive(false);
			// SStart runs only after every UI field above is assigned.
			bhop_controller.SStart ();
		}
	}
	public void openRecords(){
		bhop_controller.openRecords ();
	}
	public void AddTouch(){
		bhop_controller.AddTouch ();
	}
	public void DropTouch(){
		bhop_controller.DropTouch ();
	}
	public void lastTouch(int i){
		bhop_controller.lastTouch (i);
	}
	public void leftStrafeOn(){
		bhop_controller.leftStrafeOn ();
	}
	public void rightStrafeOn(){
		bhop_controller.rightStrafeOn ();
	}
	public void leftStrafeOff(){
		bhop_controller.leftStrafeOff ();
	}
	public void rightStrafeOff(){
		bhop_controller.rightStrafeOff ();
	}
	public void joystickJump(){
		bhop_controller.joystickJump ();
	}
	public void joystickNotJump(){
		bhop_controller.joystickNotJump ();
	}
	public void resetGyro(){
		bhop_controller.resetGyro ();
	}
	public void PauseOn(){
		gm_Manager.PauseOn ();
	}
	public void PauseOff(){
		gm_Manager.PauseOff ();
	}
	public void playerRespawn(){
		gm_Manager.playerRespawn ();
	}
	public void gameRestart(){
		gm_Manager.gameRestart ();
	}
	public void gameExit(){
		gm_Manager.gameExit ();
	}
	public void gameNext(){
		gm_Manager.gameNext ();
	}
	/// <summary>
	/// Switches the flags to viewer mode before leaving the room. The next OnJoinedLobby reloads
	/// the scene, so it starts again in that mode.
	/// </summary>
	public void changeMode(){
		Globals.isMP_SpectatorHost = false;
		Globals.isMP_SpectatorView = true;
		PhotonNetwork.LeaveRoom ();
	}
	public void SetSurfcoef(Slider val){
		gm_Manager.playerLocal.GetComponent<BHopController> ().SetSurfcoef ((Slider)val);
	}
	public void SetGravity(Slider val){
		gm_Manager.playerLocal.GetComponent<BHopController> ().SetGravity ((Slider)val);
	}
	public void SetSensivity(Slider val){
		gm_Manager.playerLocal.GetComponent<BHopController> ().SetSensivity ((Slider)val);
	}
	public void cheatInforming(){
		cheatInf.Invoke ();
	}
	public void Slash(){
		bhop_controller.Slash ();
	}
	public void OnJoinedLobby(){
		// Reloading the active scene reruns every Start, which reads the Globals flags afresh.
		SceneManager.LoadScene (SceneManager.GetActiveScene().name);
		print ("fuck you");
	}
	/// <summary>
	/// Any failure or disconnect drops back to the "menu" scene.
	/// </summary>
	public void OnConnectionFail(DisconnectCause cause){
		SceneManager.LoadScene ("menu");
	}
	public void OnDisconnectedFromPhoton(){
		SceneManager.LoadScene ("menu");
	}
	public void OnFailedToConnectToPhoton(DisconnectCause cause){
		SceneManager.LoadScene ("menu");
	}
}
