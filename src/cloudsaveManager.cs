/*
 * Backs up and restores a fixed list of 14 PlayerPrefs entries through a save-game web service,
 * one request at a time. A panel and an n/14 counter are shown while it runs. Credentials are
 * built from the platform user's name and id plus a suffix, including in the Windows editor
 * without sign-in. Save and Load handle the keys in the same order. After loading, Globals and
 * several managers are restarted so they read the new values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System;
using BayatGames.SaveGamePro.Networking;

public class cloudsaveManager : MonoBehaviour
{
    public GameObject _panel;

    /// <summary>
    /// These are set only by Start when signed in or in the editor; otherwise they keep any earlier
    /// value.
    /// </summary>
    private string username;
    private string password;
    public string secretKey;
    public string url;
    public string defaultValue;
    private bool needExit;
    public invManager _invManager;
    public CaseManager _caseManager;
    public roulleteManager _roulleteManager;
    public shopManager _shopManager;
    public multiplayerManager _multiplayerManager;
    public platformManager _platformManager;
    public modeManager _modeManager;
    public RanksManager _ranksManager;
    public Text _progr;

    public void Start() {
        _panel.SetActive(false);
        if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor) {
            username = Social.localUser.userName + "go";
            password = Social.localUser.id + "go";
        }
    }

    public void Save () {
        // Sign-in may finish after Start, so the credentials are read again first.
        Start();
        StartCoroutine(InitSave());
    }

    public IEnumerator InitSave()
    {
        _panel.SetActive(true);
        

        // The counter shows how many of the 14 entries are done, so 3/14 means three have
        // finished.
        _progr.text = "0/14";
        // Flushes PlayerPrefs to disk before uploading.
        PlayerPrefs.Save();
        yield return StartCoroutine(DoSave("bpoints", PlayerPrefs.GetInt("bpoints").ToString()));
        _progr.text = "1/14";
        yield return StartCoroutine(DoSave("rank", PlayerPrefs.GetInt("rank").ToString()));
        _progr.text = "2/14";
        yield return StartCoroutine(DoSave("CasesI_count", PlayerPrefs.GetInt("CasesI_count").ToString()));
        _progr.text = "3/14";
        yield return StartCoroutine(DoSave("CasesII_count", PlayerPrefs.GetInt("CasesII_count").ToString()));
        _progr.text = "4/14";
        yield return StartCoroutine(DoSave("CasesIII_count", PlayerPrefs.GetInt("CasesIII_count").ToString()));
        _progr.text = "5/14";
        yield return StartCoroutine(DoSave("CasesIV_count", PlayerPrefs.GetInt("CasesIV_count").ToString()));
        _progr.text = "6/14";
        yield return StartCoroutine(DoSave("curr_invID", PlayerPrefs.GetInt("curr_invID").ToString()));
        _progr.text = "7/14";
        yield return StartCoroutine(DoSave("curr_invSlot", PlayerPrefs.GetInt("curr_invSlot").ToString()));
        _progr.text = "8/14";
        yield return StartCoroutine(DoSave("invKnives_count", PlayerPrefs.GetInt("invKnives_count").ToString()));
        _progr.text = "9/14";
        yield return StartCoroutine(DoSaveInv("knives_slotsID"));
        _progr.text = "10/14";
        yield return StartCoroutine(DoSave("curr_invIDGloves", PlayerPrefs.GetInt("curr_invIDGloves").ToString()));
        _progr.text = "11/14";
        yield return StartCoroutine(DoSave("curr_invSlotGloves", PlayerPrefs.GetInt("curr_invSlotGloves").ToString()));
        _progr.text = "12/14";
        yield return StartCoroutine(DoSave("invGloves_count", PlayerPrefs.GetInt("invGloves_count").ToString()));
        _progr.text = "13/14";
        yield return StartCoroutine(DoSaveInv("gloves_slotsID"));
        _progr.text = "14/14";
        

        // The panel hides only after all 14 steps have run, including any that failed.
        _panel.SetActive(false);
    }

    IEnumerator DoSave(string id, string value)
    {
        if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // A new web client is built for each key using the current credentials.
            var web = new SaveGameWeb(url, secretKey, username, password);
            // A failed request ends this step without a retry, and InitSave moves on to the next
            // key either way. When the user is not signed in, nothing is sent.
            yield return StartCoroutine(web.Save(id, value));
            if (web.Request.isHttpError || web.Request.isNetworkError)
                yield break;
        }
    }

    public void Load () {
        // Sign-in may finish after Start, so the credentials are read again first.
        Start();
        StartCoroutine(InitLoad());
    }

    public IEnumerator InitLoad()
    {
        // Load shows the same 0/14 to 14/14 progress as Save.
        _panel.SetActive(true);
        _progr.text = "0/14";
        yield return StartCoroutine(DoLoad("bpoints"));
        _progr.text = "1/14";
        yield return StartCoroutine(DoLoad("rank"));
        _progr.text = "2/14";
        yield return StartCoroutine(DoLoad("CasesI_count"));
        _progr.text = "3/14";
        yield return StartCoroutine(DoLoad("CasesII_count"));
        _progr.text = "4/14";
        yield return StartCoroutine(DoLoad("CasesIII_count"));
        _progr.text = "5/14";
        yield return StartCoroutine(DoLoad("CasesIV_count"));
        _progr.text = "6/14";
        yield return StartCoroutine(DoLoad("curr_invID"));
        _progr.text = "7/14";
        yield return StartCoroutine(DoLoad("curr_invSlot"));
        _progr.text = "8/14";
        yield return StartCoroutine(DoLoad("invKnives_count"));
        _progr.text = "9/14";
        yield return StartCoroutine(DoLoadInv("knives_slotsID"));
        _progr.text = "10/14";
        yield return StartCoroutine(DoLoad("curr_invIDGloves"));
        _progr.text = "11/14";
        yield return StartCoroutine(DoLoad("curr_invSlotGloves"));
        _progr.text = "12/14";
        yield return StartCoroutine(DoLoad("invGloves_count"));
        _progr.text = "13/14";
        yield return StartCoroutine(DoLoadInv("gloves_slotsID"));
        _progr.text = "14/14";

        // Globals restarts before the managers, each 0.1 seconds apart, once every key has been
        // loaded.
        yield return new WaitForSeconds(0.1f);
        Globals.Start();
        yield return new WaitForSeconds(0.1f);
        _invManager.Start();
        yield return new WaitForSeconds(0.1f);
        _caseManager.Start();
        yield return new WaitForSeconds(0.1f);
        _shopManager.Start();
        yield return new WaitForSeconds(0.1f);
        _multiplayerManager.Start();
        yield return new WaitForSeconds(0.1f);
        _platformManager.Start();
        yield return new WaitForSeconds(0.1f);
        _modeManager.Start();
        yield return new WaitForSeconds(0.1f);
        _panel.SetActive(false);
    }

    IEnumerator DoLoad(string id)
    {
        if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor)
        {
            var web = new SaveGameWeb(url, secretKey, username, password);
            yield return StartCoroutine(web.Download(id));
            if (web.Request.isHttpError || web.Request.isNetworkError)
                yield break;

            // The downloaded text must be a whole number, or Convert.ToInt32 throws and the load
            // stops at this key. After a failed request the local value is left as it was.
            PlayerPrefs.SetInt(id, Convert.ToInt32(web.Load<string>(defaultValue)));
        }
    }

    /// <summary>
    /// The inventory slot lists are stored as strings and copied verbatim, unlike the integer
    /// entries.
    /// </summary>
    IEnumerator DoSaveInv(string id)
    {
        if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor)
        {
            var web = new SaveGameWeb(url, secretKey, username, password);
            yield return StartCoroutine(web.Save(id, PlayerPrefs.GetString(id)));
            if (web.Request.isHttpError || web.Request.isNetworkError)
                yield break;
        }
    }

    IEnumerator DoLoadInv(string id)
    {
        if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor)
        {
            var web = new SaveGameWeb(url, secretKey, username, password);
            yield return StartCoroutine(web.Download(id));
            if (web.Request.isHttpError || web.Request.isNetworkError)
                yield break;
            // Writes the downloaded string back unchanged, replacing the local slot list.
            PlayerPrefs.SetString(id, web.Load<string>(defaultValue));
        }
    }
}
