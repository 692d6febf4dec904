/*
 * Slides this object sideways at the case's scroll speed, only while that case is opening.
 */
using UnityEngine;

public class ScrollScript : MonoBehaviour {

    public CaseScript cs;
	
	// Update is called once per frame
	void Update () {
		if(cs.openCase == true)
        {
            transform.Translate(new Vector2(cs.scrollSpeed, 0) * Time.deltaTime);
        }
    }
}
