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
        // Only a collider owned by this client gets boosted; a collider without a BHopController
        // throws here.
        if (player && pl.gameObject.GetComponent<BHopController>().photonView.isMine)
        {
            player.velocity.y = boost;
        }
    }
}
