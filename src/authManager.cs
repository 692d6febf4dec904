/*
 * Runs at startup. Awake fixes the frame rate and window mode, keeps the app running in the
 * background and activates Google Play Games. Start forces en-US culture, signs in through Social
 * when the useGPGS preference is 1, and loads the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using GooglePlayGames;

public class authManager : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
        Application.targetFrameRate = 60;
        Screen.fullScreen = false;
        Application.runInBackground = true;
	    PlayGamesPlatform.Activate();
	}

    private static Action<bool>  hh;
    void Start()
    {
	    var ci = new System.Globalization.CultureInfo("en-US");
		System.Threading.Thread.CurrentThread.CurrentCulture = ci;
		System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

        // A missing preference defaults to 1, so the first launch attempts sign-in.
        if (PlayerPrefs.HasKey("useGPGS") == false)
        {
            PlayerPrefs.SetInt("useGPGS", 1);
        }

        if (PlayerPrefs.GetInt("useGPGS") == 1)
        {
            if(!Social.localUser.authenticated)
            Social.localUser.Authenticate((bool success) =>
            {

                    if (success)
                    {
                        Globals.nickname = Social.localUser.userName;
                    }
            });
        }

        // Loaded without waiting for the sign-in callback, which may set Globals.nickname later.
        SceneManager.LoadScene("menu");


    }
}
