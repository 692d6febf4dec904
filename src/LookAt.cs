/*
 * Each LateUpdate, matches this object's facing to the main camera's.
 */
using UnityEngine;

public class LookAt : MonoBehaviour {
    void LateUpdate() {
        transform.forward = UnityEngine.Camera.main.transform.forward;
    }
}
