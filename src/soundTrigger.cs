/*
 * Plays announcer clips once, when the locally owned player object enters this trigger. It plays
 * only if sound is enabled in PlayerPrefs and the game is not in speedrun mode.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class soundTrigger : MonoBehaviour {

    public bool isEnabled;
    public bool isPlayed;

    public AudioClip audio_Impressive;
    public bool isImpressive;
    public AudioClip audio_Perfect;
    public bool isPerfect;
    public AudioClip audio_Godlike;
    public bool isGodlike;
    public AudioSource audio_source;

    void Start ()
    {
        // Only a stored 1 enables sound; a missing key reads as 0, so sound is off by default.
        if (PlayerPrefs.GetInt("enableSoundSp1") == 1)
        {
            isEnabled = true;
        }
        else
        {
            isEnabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (isEnabled)
        {
            if (Globals.isSpeedrun == false)
            {
                // The entering object is expected to carry a PhotonView; isMine limits playback to
                // the player this client controls.
                if (other.gameObject.GetComponent<PhotonView>().isMine)
                {
                    if (!isPlayed)
                    {
                        // The three flags are checked separately, so several set flags play their
                        // clips layered together.
                        if (isImpressive)
                        {
                            audio_source.PlayOneShot(audio_Impressive);
                        }
                        if (isPerfect)
                        {
                            audio_source.PlayOneShot(audio_Perfect);
                        }
                        if (isGodlike)
                        {
                            audio_source.PlayOneShot(audio_Godlike);
                        }
                        // Set after the first play, so later entries stay silent until something
                        // clears this public flag.
                        isPlayed = true;
                    }
                }
            }
        }
    }
}
