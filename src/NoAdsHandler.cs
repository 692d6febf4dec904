/*
 * Keeps the remove-ads and restore button pairs in step with whether a "subcribeTime" preference
 * exists. Start reads that key into Globals.noAds and shows one button of each pair. The purchase
 * callbacks write or delete the key, then arm a short timer that Update uses to run Start again,
 * so the buttons refresh about 0.4 seconds after a result.
 */
using UnityEngine;

public class NoAdsHandler : MonoBehaviour {

	public GameObject removeads_btn1;
	public GameObject restore_btn1;
	public GameObject removeads_btn2;
	public GameObject restore_btn2;
	public GameObject removeads_btn3;
	public GameObject restore_btn3;
	private System.DateTime lastdt;
	/// <summary>
	/// Negative means no refresh is pending; a positive value is the delay in seconds, counted from
	/// lastdt.
	/// </summary>
	private float restart = -1.0f; 
    void Start () {
        // Only the key's presence counts here; the date stored with it is not read.
        if (PlayerPrefs.HasKey("subcribeTime")) {Globals.noAds = true;}
        else {Globals.noAds = false;}
        if (Globals.noAds == false)
        {
            // Each pair is touched only when both of its buttons are assigned, so a scene may wire
            // one, two or all three pairs.
            if (removeads_btn1 && restore_btn1)
            {
                removeads_btn1.SetActive(true);
                restore_btn1.SetActive(false);
            }
            if (removeads_btn2 && restore_btn2)
            {
                removeads_btn2.SetActive(true);
                restore_btn2.SetActive(false);
            }
            if (removeads_btn3 && restore_btn3)
            {
                removeads_btn3.SetActive(true);
                restore_btn3.SetActive(false);
            }
        }
        else
        {
            if (removeads_btn1 && restore_btn1)
            {
                removeads_btn1.SetActive(false);
                restore_btn1.SetActive(true);
            }
            if (removeads_btn2 && restore_btn2)
            {
                removeads_btn2.SetActive(false);
                restore_btn2.SetActive(true);
            }
            if (removeads_btn3 && restore_btn3)
            {
                removeads_btn3.SetActive(false);
                restore_btn3.SetActive(true);
            }
        }
        PlayerPrefs.Save();
    }
	void Update () {
		if (restart > 0.0f) {
			// lastdt minus now is negative, so Abs turns it into elapsed seconds before comparing
			// with the delay.
			if(System.Math.Abs((lastdt-System.DateTime.Now).TotalSeconds) > restart){
				restart = -1.0f;
				Start();
			}
		}
	}
	public void subscribeSuccess(){
		print("purchase_success");
        // Stores now plus 30 days as text in the current culture's date format.
        PlayerPrefs.SetString("subcribeTime", System.Convert.ToString(System.DateTime.Now.AddDays(30)));
        PlayerPrefs.Save();
        restart = 0.4f;
        lastdt = System.DateTime.Now;
    }
	public void subscribeFailed(){
		print("purchase_failed");
        PlayerPrefs.DeleteKey("subcribeTime");
        PlayerPrefs.Save();
        restart = 0.4f;
        lastdt = System.DateTime.Now;
    }
}
