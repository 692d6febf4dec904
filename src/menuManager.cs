using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu scene's manager: loads progress and first-launch defaults, hands the map names to the
/// map cache, plays a map from its button, and shows statistics and settings.
/// </summary>
public class menuManager : MonoBehaviour
{
    public string[] map_names;
    public GameObject[] mp_mapsobjs;
    public Text[] stat_records;
    public Toggle[] stat_types;
    public GameObject[] stat_panels;
    public Toggle[] settings_toggles;
    public Slider[] settings_sliders;
    private int loadingMap;

    void Awake()
    {
        Globals.Start();
        defaultFloat("sensitivity", 3f);
        defaultFloat("cameratilt", 30f);
        defaultFloat("fieldofview", 60f);
        defaultInt("useButtons", 1);
        defaultInt("enableChat", 1);
        // Slot 0 holds the default item 1, which cannot be sold.
        int[] slots = new int[50];
        slots[0] = 1;
        if (!PlayerPrefs.HasKey("knives_slotsID")) PlayerPrefsX.SetIntArray("knives_slotsID", slots);
        if (!PlayerPrefs.HasKey("gloves_slotsID")) PlayerPrefsX.SetIntArray("gloves_slotsID", slots);
        defaultInt("invKnives_count", 1);
        defaultInt("invGloves_count", 1);
        defaultInt("curr_invID", 1);
        defaultInt("curr_invIDGloves", 1);
        defaultInt("curr_invSlot", 0);
        defaultInt("curr_invSlotGloves", 0);
        PlayerPrefs.Save();

        foreach (Toggle t in settings_toggles)
        {
            t.isOn = PlayerPrefs.GetInt(t.name) == 1;
        }
        foreach (Slider s in settings_sliders)
        {
            s.value = PlayerPrefs.GetFloat(s.name);
        }
        FindObjectOfType<ChatNewGui>().GetComponent<MapsUpdater>().SetMaps(map_names);
    }

    void Start()
    {
        UpdateStatRecords();
    }

    void defaultInt(string key, int value)
    {
        if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetInt(key, value);
    }

    void defaultFloat(string key, float value)
    {
        if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetFloat(key, value);
    }

    /// <summary>
    /// Called by a map button with the map name: the cache downloads the map's bundle in the
    /// config's version, or hands it on at once when it is already loaded.
    /// </summary>
    public void playMap(string mapName)
    {
        ExcelParser ep = FindObjectOfType<ExcelParser>();
        loadingMap = Array.IndexOf(map_names, mapName);
        int version = int.Parse(ep.GetValueByKey("MapVersions", loadingMap));
        FindObjectOfType<ChatNewGui>().GetComponent<MapsUpdater>().LoadMap(mapName, version, this);
    }

    /// <summary>
    /// Records the downloaded version in "CurMapVersions", so the map counts as ready, and opens
    /// the map's scene.
    /// </summary>
    void OnObjLoaded(AssetBundle obj)
    {
        string[] versions = new string[map_names.Length];
        string[] saved = PlayerPrefs.GetString("CurMapVersions").Split('~');
        for (int i = 0; i < versions.Length; i++)
        {
            versions[i] = i < saved.Length && saved[i].Length > 0 ? saved[i] : "0";
        }
        versions[loadingMap] = FindObjectOfType<ExcelParser>().GetValueByKey("MapVersions", loadingMap);
        PlayerPrefs.SetString("CurMapVersions", string.Join("~", versions));
        PlayerPrefs.Save();
        SceneManager.LoadScene(obj.name);
    }

    /// <summary>
    /// Shows each map's best time as Finish saves it, or "-.--" when there is none.
    /// </summary>
    public void UpdateStatRecords()
    {
        for (int i = 0; i < map_names.Length && i < stat_records.Length; i++)
        {
            float best = PlayerPrefs.GetFloat(map_names[i] + "_sp");
            stat_records[i].text = best > 0 ? best + " s" : "-.--";
        }
    }

    public void setStatisticsType()
    {
        for (int i = 0; i < stat_panels.Length; i++)
        {
            stat_panels[i].SetActive(stat_types[i].isOn);
        }
    }

    /// <summary>
    /// Settings controls are named as the setting they store.
    /// </summary>
    public void setToggle(Toggle t)
    {
        PlayerPrefs.SetInt(t.name, t.isOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void setSlider(Slider s)
    {
        PlayerPrefs.SetFloat(s.name, s.value);
        PlayerPrefs.Save();
    }
}
