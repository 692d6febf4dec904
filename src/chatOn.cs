/*
 * Sends the player straight to the auth scene on start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class chatOn : MonoBehaviour {
    void Start () {
        SceneManager.LoadScene("auth");
    }
}
