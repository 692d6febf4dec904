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
}
