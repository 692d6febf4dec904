/*
 * One race entry in a list, holding its labels, icon and the notloaded and password objects;
 * selectRace puts room_name's text into multiplayerManager's join window before showing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class raceblock : MonoBehaviour {
	public Text room_name,room_nameshown,roommap,roommapshown,player_count;
	public GameObject notloaded, password;
	public Image icon;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	// The slot's button: opens the join window for this race.
	public void selectRace () {
		multiplayerManager mp = FindObjectOfType<multiplayerManager>();
		mp.race_joinwinname.text = room_name.text;
		mp.race_joinwin.SetActive(true);
	}
}
