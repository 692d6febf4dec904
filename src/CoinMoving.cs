/*
 * Moves a UI element each frame according to a text's length, or flips it vertically when Rotate
 * is called, depending on movtype.
 */
using UnityEngine;
using UnityEngine.UI;
public class CoinMoving : MonoBehaviour {
    public enum mtype
    {
        coiner, rotater
    }
    public mtype movtype;
    public Text target_text;
    public Vector3[] positions;
    private RectTransform rt;

    // Use this for initialization
    void Start () {
        rt = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
		if (movtype == mtype.coiner)
        {
            // Needs one entry per text length: a 3-character text uses positions[2].
            rt.anchoredPosition = positions[target_text.text.Length - 1];
        }
	}
    public void Rotate()
    {
        if (movtype == mtype.rotater)
        {
            rt.localScale = new Vector3(rt.localScale.x, -rt.localScale.y, rt.localScale.z);
        }
    }
}
