/*
 * Spins its object about the Z axis at 150 degrees per second; ResetRotatiom snaps it back
 * upright.
 */
using UnityEngine;
using UnityEngine.UI;

public class fistmerightround : MonoBehaviour {
	public Image im1;
	public Image im2;

	private float val;

	private void Update () {
		transform.Rotate (0f, 0f, -150 * Time.deltaTime);
	}
	public void ResetRotatiom(){
		GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, 0);
	}
}
