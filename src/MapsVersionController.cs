/*
 * Builds the map-selection menu once ExcelParser reports readstate, and shows download progress.
 * Update lazily finds LoadBundle and ExcelParser. While reseted is false, it sorts map indices by
 * name, then reorders and re-icons four map families. It runs FamilyUpdate for the first three
 * families, which compares stored versions with remote ones, unhides up-to-date maps, sets reseted
 * and hides the loading panel. Every frame the progress label and slider mirror LoadBundle's
 * percentage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Events;

public class MapsVersionController : MonoBehaviour
{
    public GameObject startloadingpan;
    public Text LoadProgUI;
    public Slider LoadProgSlider;


    [Serializable]
    public class MapsFamilies
    {
        public string name;
        public string iconname;
        public GameObject[] map_objs;
    }
    public MapsFamilies[] MF;
    public menuManager MP;
    public multiplayerManager MultiManag;
    public UnityEvent error_func;
    public int[] finalindexies;
    private LoadBundle LB;
    private ExcelParser EP;
    public bool reseted;
    /// <summary>
    /// Orders map indices by where their names fall in an alphabetical copy; for names
    /// {"b","a","c"}, indices 0,1,2 sort to 1,0,2. Equal names compare as 0, since IndexOf returns
    /// the first match.
    /// </summary>
    private class RoomComparer : IComparer
    {
        public string[] rm_names;
        private string[] rm_namessorted;
        public RoomComparer(string[] rnm)
        {
            rm_names = rnm;
            rm_namessorted = (string[])rnm.Clone();
            Array.Sort(rm_namessorted);
        }

        int IComparer.Compare(object a, object b)
        {
            int _i = (int)a;
            int _j = (int)b;
            if (Array.IndexOf(rm_namessorted, rm_names[_i]) > Array.IndexOf(rm_namessorted, rm_names[_j]))
            {
                return 1;
            }
            if (Array.IndexOf(rm_namessorted, rm_names[_i]) < Array.IndexOf(rm_namessorted, rm_names[_j]))
            {
                return -1;
            }
            return 0;
        }
    }


    // Update is called once per frame

    void Update()
    {
        if (LB == null)
            LB = FindObjectOfType<LoadBundle>();
        if (EP == null)
            EP = FindObjectOfType<ExcelParser>();
        
        // Runs once per reset: FamilyUpdate(0) sets reseted, so clearing reseted rebuilds the
        // menu.
        if (EP.readstate && !reseted) {

            finalindexies = new int[MF[0].map_objs.Length];
            for (int i = 0; i < finalindexies.Length; i++)
            {
                finalindexies[i] = i;
            }
            // сортировка
            RoomComparer comp = new RoomComparer(MP.map_names);

            Array.Sort(finalindexies, comp);
            for (int i = 0; i < 4; i++)
            {
                #region реордер

                for (int k = 0; k < MF[i].map_objs.Length; k++)
                {
                    if(i != 1) {
                                        
                        int kk = k;
                        // Moving the k-th map in name order to sibling slot k, for k rising from
                        // 0, leaves the children sorted; family 1 keeps its order.
                        MF[i].map_objs[finalindexies[k]].transform.SetSiblingIndex(kk);
                    }
                    // Icons follow the original index, so each map keeps its own sprite after the
                    // move.
                    MF[i].map_objs[k].transform.FindChild(MF[i].iconname).GetComponent<Image>().sprite = MultiManag.MPMap_sprites[k];
                }
                #endregion


                if (i != 3) FamilyUpdate(i);
            }
        }
        if (LB != null && LoadProgUI.gameObject.activeInHierarchy)
        {
            LoadProgUI.text = Mathf.Round(LB.downloadproggres) + "%";
            LoadProgSlider.value = LB.downloadproggres;
        }

    }

    public void FamilyUpdate(int famcode)
    {
        if (PlayerPrefs.HasKey("CurMapVersions")) 
        {
            string CurVersions = PlayerPrefs.GetString("CurMapVersions");
            string[] mapVersions = CurVersions.Split('~');
            for (int i = 0; i < mapVersions.Length; i++)
            {
                if (Globals.haveInternet)
                {
                    // Online, a map is shown when its stored version is at least the remote one;
                    // stored "3~0~5" against remote 3, 2, 4 activates maps 0 and 2.
                    if (Int32.Parse(mapVersions[i]) >= Int32.Parse(EP.GetValueByKey("MapVersions", i)))
                    {
                        ActivateMap(famcode, i);
                    }
                }
                else
                {
                    // Offline, only family 0 shows maps whose stored version is above 0.
                    if (famcode == 0 && Int32.Parse(mapVersions[i]) > 0)
                    {
                        ActivateMap(famcode, i);
                    }
                }
            }
        }
        else
        {
            // On first run this stores one "0" per map, e.g. "0~0~0" for three, and activates
            // nothing.
            string[] mapVersions = new string[MF[0].map_objs.Length];
            for (int i = 0; i < mapVersions.Length; i++)
            {
                mapVersions[i] = "0";
            }
            PlayerPrefs.SetString("CurMapVersions", String.Join("~", mapVersions));
            PlayerPrefs.Save();
        }
        reseted = true;
        startloadingpan.SetActive(false);

    }

    public bool IsMapUpToDate(string mn)
    {
        // Family 2 serves as the reference: a map is up to date when its notloaded marker is
        // hidden.
        return !MF[2].map_objs[Array.IndexOf(MP.map_names, mn)].transform.Find("notloaded").gameObject.activeSelf;
    }
    void ActivateMap(int familycode, int mapindex)
    {
        MF[familycode].map_objs[mapindex].transform.Find("notloaded").gameObject.SetActive(false);
        if (MF[familycode].map_objs[mapindex].transform.Find("multiplayer_count") != null)
        {
            RectTransform t1 = MF[familycode].map_objs[mapindex].transform.Find("multiplayer_count").GetComponent<RectTransform>();
            RectTransform t2 = MF[familycode].map_objs[mapindex].transform.Find("multiplayer_name").GetComponent<RectTransform>();
            t1.anchoredPosition = new Vector2(-5, t1.anchoredPosition.y);
            t2.anchorMax = new Vector2(1, t2.anchorMax.y);
        }
    }
    public void LBStop()
    {
        if (LB != null) LB.stopdowloading = true;
    }

}
