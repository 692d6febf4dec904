/*
 * Shows the frame rate from the latest frame time, refreshing the text once a second through a
 * coroutine that restarts itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class fpsView : MonoBehaviour {
    public Text fpsText;
    public Sprite pauseChanged;
    private int framesps;

    void Start () {
        StartCoroutine("fpsUpdate");
        transform.parent.GetComponent<Image>().sprite = pauseChanged;
    }

    void Update () {
        // At 0.016 seconds per frame this gives 62, with the fraction dropped.
        framesps = (int)(1f / Time.deltaTime);
    }

    private IEnumerator fpsUpdate() {
        fpsText.text = framesps.ToString();
        yield return new WaitForSeconds(1f);
        StartCoroutine("fpsUpdate");
    }
}
