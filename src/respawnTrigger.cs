/*
 * Registers respawnID plus one with gameManager for each PhotonView that enters.
 */
using UnityEngine;

public class respawnTrigger : MonoBehaviour
{

	public int respawnID;

	void OnTriggerEnter (Collider other)
	{

		FindObjectOfType<gameManager> ().setRespawn (respawnID + 1, other.gameObject.GetComponent<PhotonView> ());


	}


}
