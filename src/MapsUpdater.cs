/*
 * Caches map asset bundles and places them in scenes. With an empty local_loadname the component
 * is the shared store: LoadMap hands a stored bundle straight to the requester, or queues it on
 * LoadBundle with both itself and the requester as recipients, so both receive OnObjLoaded. With
 * local_loadname set, Start instead looks up that store and instantiates the map's asset.
 */
using System;
using UnityEngine;

public class MapsUpdater : MonoBehaviour
{
    public string local_loadname;
    public string[] maps_names;
    public AssetBundle[] loaded_objs;
    private LoadBundle LB;
    private MapsUpdater MU;
    // Use this for initialization
    void Start()
    {
        if(local_loadname.Length == 0)
        {
            LB = FindObjectOfType<LoadBundle>();
        } else
        {
            MU = FindObjectOfType<ChatNewGui>().GetComponent<MapsUpdater>();
            AssetBundle obj = MU.loaded_objs[Array.IndexOf(MU.maps_names, local_loadname.Replace("bhop_", string.Empty))];
            string _MetricaKey = (Globals.isOffline ? "Singlplayer" : (Globals.isRace ? "RaceMode" : "Multiplayer")) + "/InstantiateMap/" + local_loadname.Replace("bhop_", string.Empty);
            MetricaEventController.SendEventStat(_MetricaKey);
            Instantiate(obj.LoadAsset(obj.name));
        }
    }

    void OnObjLoaded(AssetBundle obj)
    {
        if(local_loadname.Length == 0)
        {
            // loaded_objs lines up with maps_names, so SetMaps must run first; the bundle's own
            // name picks the slot.
            loaded_objs[Array.IndexOf(maps_names, obj.name)] = obj;
        }
    }
    public void LoadMap(string lname, int version, Component owner)
    {
        if (loaded_objs[Array.IndexOf(maps_names, lname)] == null)
        {
            LB.AddToQueue(lname, version, new Component[] { this, owner });
        } else
        {
            owner.SendMessage("OnObjLoaded", loaded_objs[Array.IndexOf(maps_names, lname)]);
        }
    }
    public void SetMaps(string[] names)
    {
        maps_names = names;
    }
    // Update is called once per frame
    void Update()
    {
    }
}
