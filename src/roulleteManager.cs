/*
 * Opens a roulette panel under parent_panel and passes it shop_manager. The reference is cleared
 * right after, so nothing stays held.
 */
using UnityEngine;

public class roulleteManager : MonoBehaviour
{

	public shopManager shop_manager;
	public GameObject parent_panel;
    public GameObject wheelOpen_panel;
    RouletteScript wheelOpen_manager;

    public void openWheel()
    {
        wheelOpen_manager = Instantiate(wheelOpen_panel, parent_panel.transform).GetComponent(typeof(RouletteScript)) as RouletteScript;

        wheelOpen_manager.shop_manager = shop_manager;
        wheelOpen_manager = null;
    }

	}
