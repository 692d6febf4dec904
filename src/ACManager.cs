/*
 * Quits the app at startup for a non-genuine build, and whenever DetectSmth is called.
 */
using UnityEngine;
using UnityEngine.UI;
public class ACManager : MonoBehaviour {

    public ACManager()
    {
    }
    
	void Start () {
        if(!Application.genuine)
        {
            Application.Quit();
        }

	}

    public void DetectSmth()
    {
        Application.Quit();
    }

}
