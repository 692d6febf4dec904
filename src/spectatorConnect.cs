/*
 * Records the room and map to spectate in Globals, taken from this object's name and map_name's
 * object name rather than from any text.
 */
using UnityEngine;

public class spectatorConnect : MonoBehaviour {
	multiplayerManager mp_Manager;
	public GameObject map_name;

	// Use this for initialization
	void Start () {
		mp_Manager = GameObject.Find ("multiplayerManager").GetComponent (typeof(multiplayerManager)) as multiplayerManager;
	}

	public void setTargetConnect(){
		Globals.MP_SpectatorViewRoom = gameObject.name;
		Globals.MP_SpectatorViewMap = map_name.name;
	}
}
