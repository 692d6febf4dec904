/*
 * Holds only a dest_point Transform set in the Inspector, with no behavior of its own.
 */
using UnityEngine;

public class tpHandler : MonoBehaviour {
	public Transform dest_point;

}
