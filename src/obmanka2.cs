/*
 * Spectator-scene counterpart of the player bridge. Update waits for an object named
 * "spectator_local", stores its BHopSpectator and gives the race text fields to raceController,
 * then stops once isSet is true. Start shows the change-mode button and deactivateobjs only for
 * spectator modes outside a race. Buttons forward to gameManager or to the spectator. Photon
 * callbacks reload the scene on joining a lobby, or return to "menu" on connection loss.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class obmanka2 : MonoBehaviour {

	public BHopSpectator bhop_spectator;
	private bool isSet;
	public gameManager gm_Manager;
	public GameObject chMode_btn;
	public Text[] raseUIs;
	public GameObject[] deactivateobjs;
	void Start () {
		gm_Manager = FindObjectOfType<gameManager>();
		if (Globals.isMP_SpectatorHost || Globals.isMP_SpectatorView)
		{
			if (Globals.isRace != true)
			{
				chMode_btn.SetActive(true);
				for(var i = 0; i < deactivateobjs.Length; i++){
					deactivateobjs[i].SetActive(true);
				}
			}
			else
			{
				for(var i = 0; i < deactivateobjs.Length; i++){
					deactivateobjs[i].SetActive(false);
				}
				chMode_btn.SetActive(false);
			}
		}
		else
		{
			for(var i = 0; i < deactivateobjs.Length; i++){
				deactivateobjs[i].SetActive(false);
			}
			chMode_btn.SetActive(false);
		}
	}

	void Update () {
		if (isSet == false && GameObject.Find("spectator_local") != null) {
			bhop_spectator = GameObject.Find ("spectator_local").GetComponent (typeof(BHopSpectator)) as BHopSpectator;
            // Runs in the same frame the spectator is found, and the next block then sets isSet,
            // so this assignment happens once.
            FindObjectOfType<raceController>().raceUIs = raseUIs;
        }
		if (isSet == false && bhop_spectator != null) {
			isSet = true;
        }
	}
	public void PauseOn(){
		gm_Manager.PauseOn ();
	}
	public void PauseOff(){
		gm_Manager.PauseOff ();
	}
	public void gameRestart(){
		// Restart here calls resetRespawn, not gameRestart.
		gm_Manager.resetRespawn ();
	}
	public void gameExit(){
		gm_Manager.gameExit ();
	}
	public void nextTarget(){
		bhop_spectator.nextTarget ();
	}
	public void changeView(){
		bhop_spectator.changeView ();
	}
	public void changeMode(){
		(GameObject.Find ("CanvasChat").GetComponent (typeof(ChatNewGui)) as ChatNewGui).closeChat ();
		Globals.isMP_SpectatorHost = true;
		Globals.isMP_SpectatorView = false;
		PhotonNetwork.LeaveRoom ();
	}
	public void sendExit(){
		bhop_spectator.sendExit ();
	}
	public void OnJoinedLobby(){
		SceneManager.LoadScene (SceneManager.GetActiveScene().name);
	}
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
