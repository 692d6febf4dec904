using UnityEngine;
using UnityEngine.Events;

public class EveneSender : MonoBehaviour {
    public UnityEvent mainevent;
    public UIUpgrader UIU;
	public void UpdateEv()
    {
        // Replaces the pending finish callback, which UIUpgrader invokes once at the end of a
        // slide and then clears.
        UIU.onfinishanim = mainevent;
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
