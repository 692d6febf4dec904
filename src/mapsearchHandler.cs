/*
 * Filters map panels by name, showing only those whose GameObject name contains the search text;
 * Start clears the filter so every panel shows.
 */
using UnityEngine;

public class mapsearchHandler : MonoBehaviour {
    public GameObject[] maps_panel;

    void Start () {
        updateSearch(string.Empty);
	}

    public void updateSearch(string mapName)
    {
        foreach (GameObject map_now in maps_panel)
        {
            if (mapName == string.Empty)
            {
                map_now.SetActive(true);
            }
            else if (map_now.name.Contains(mapName))
            {
                map_now.SetActive(true);
            }
            else
            {
                map_now.SetActive(false);
            }
        }
    }
}
