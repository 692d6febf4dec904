using UnityEngine;

public class liftTrigger : Photon.MonoBehaviour {

    public BHopController player;
    public float boost;

	// Update is called once per frame
	void Update () {
	    if (player == null)
        {
            if (GameObject.Find("playa_local"))
            {
                player = GameObject.Find("playa_local").GetComponent(typeof(BHopController)) as BHopController;
            }
        }
	}
    void OnTriggerEnter(Collider pl)
    {
        // Only a player's collider owned by this client gets boosted.
        if (player && pl.gameObject.GetComponent<BHopController>() && pl.gameObject.GetComponent<BHopController>().photonView.isMine)
        {
            player.velocity.y = boost;
        }
    }
}
