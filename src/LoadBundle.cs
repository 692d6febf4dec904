using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadBundle : MonoBehaviour
{
    private bool isloading;
    private string platform = "editor/";
    public List<string> loading_queue = new List<string>();
    public List<int> loading_versions = new List<int>();
    private List<List<Component>> queue_owners = new List<List<Component>>();
    public bool stopdowloading;
    public float downloadproggres;

    // Use this for initialization
    void Start()
    {
#if UNITY_ANDROID
        platform = "androidbundles/";
#endif

#if UNITY_IPHONE
        platform = "iosbundles/";
#endif
    }

    public void AddToQueue(string objname, int version, Component[] owners)
    {
        if (loading_queue.IndexOf(objname) < 0)
        {
            loading_queue.Add(objname);
            loading_versions.Add(version);
            List<Component> temp = new List<Component>();
            temp.AddRange(owners);
            queue_owners.Add(temp);
        }
        else
        {
            // A bundle already queued also goes to the owners that ask for it later.
            foreach (Component owner in owners)
                if (!queue_owners[loading_queue.IndexOf(objname)].Contains(owner))
                    queue_owners[loading_queue.IndexOf(objname)].Add(owner);
        }
    }

    IEnumerator GetAssetBundle(string lname, int version)
    {
        print("o da detka: " + lname + "; " + version);
        string url = @"https://bundles.example/goproj/" + platform + lname;

        // Wait for the Caching system to be ready
        while (!Caching.ready)
        {
            yield return null;
        }

        // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache
        var download = WWW.LoadFromCacheOrDownload(url, version);
        // Wait for download to complete


        while (!download.isDone)
        {
            if (stopdowloading || (!Globals.haveInternet && Globals.dowloadingen))
            {
                break;
            }
            downloadproggres = (download.progress * 100);
            yield return null;

        }

        if (download.error == null && !stopdowloading && (Globals.haveInternet || !Globals.dowloadingen))
        {
            AssetBundle newbundle = download.assetBundle;
            for (int i = 0; i < queue_owners[0].Count; i++)
            {
                queue_owners[0][i].SendMessage("OnObjLoaded", newbundle);
            }
        } else
        {
            stopdowloading = false;
            FindObjectOfType<MapsVersionController>().error_func.Invoke();        
        }
        download.Dispose();


        loading_queue.RemoveAt(0);
        loading_versions.RemoveAt(0);
        queue_owners.RemoveAt(0);
        isloading = false;
        downloadproggres = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isloading && loading_queue.Count > 0)
        {
            StartCoroutine(GetAssetBundle(loading_queue[0], loading_versions[0]));
            isloading = true;
        }
    }
}
