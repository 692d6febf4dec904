/*
 * Runs a case-opening roulette. Start fills the strip under sp with 200 item cards whose rarity
 * tier is drawn by weight, and caseBttn starts the spin with a random rate of slowdown. While a
 * case is open, Update eases scrollSpeed toward zero and casts a 2D ray at the center line to find
 * the card under it. When the speed reaches zero, that card's icon sprite is shown in dropPan and
 * its name goes to one of four reward handlers, chosen by currentCase. Each handler either grants
 * points and logs an analytics event, or adds an inventory item by id. Then the button is
 * re-enabled, shop_manager.Start runs, and this object destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CaseScript : MonoBehaviour
{
    /// <summary>
    /// Read at indexes 1 to 4 for the star tint of the higher tiers; tier 0 never sets a star
    /// color.
    /// </summary>
    public Color[] colors_stars;
    public invManager inv_manager;
    public bool openCase;
    /// <summary>
    /// One template per tier, 0 to 4. The same index selects the entries of prefabsImages,
    /// prefabsStars, prefabsNames and prefabsRects that are edited for that tier before a card is
    /// made.
    /// </summary>
    public GameObject[] prefabs;
    public GameObject sp;
    /// <summary>
    /// Indexed by currentCase; each entry holds one sprite array per tier.
    /// </summary>
    public WSprites[] ws;
    public UnityEngine.UI.Image[] prefabsImages;
    public UnityEngine.UI.Image[] prefabsStars;
    public UnityEngine.UI.Text[] prefabsNames;
    public RectTransform[] prefabsRects;
    public Transform finalDrop;
    public GameObject dropPan;
    /// <summary>
    /// Values 0 to 3 pick a sprite set and a reward handler; any other value grants nothing when
    /// the spin stops.
    /// </summary>
    public int currentCase;

    /// <summary>
    /// wasPlayed and Index track the name of the card last seen under the center line; wasPlayed
    /// resets when a different card arrives.
    /// </summary>
    bool wasPlayed;
    bool wasPlayedDrop;

    string Index;

    public GameObject center_line;
    /// <summary>
    /// velocity is the per-second rate at which scrollSpeed moves to zero, and caseBttn overwrites
    /// it before each spin.
    /// </summary>
    public float scrollSpeed = -20.0f;
    public float velocity = 3.0f;

    public Button openCase_btn;
    public shopManager shop_manager;
    void Start()
    {
        simulateCases();
    }

    void Update()
    {
        if (openCase)
        {
            // MoveTowards never overshoots, so zero is reached exactly and the == 0f test below
            // can match. For example, -20 with velocity 600 and a 0.016 s frame steps by 9.6 to
            // -10.4, then lands on 0 the next frame.
            scrollSpeed = Mathf.MoveTowards(scrollSpeed, 0, velocity * Time.deltaTime);
            // A zero direction makes the raycast a point test for whichever card collider sits at
            // the center line.
            RaycastHit2D hit = Physics2D.Raycast(center_line.transform.position, Vector2.zero);
            if (hit.collider != null)
            {           
                if (scrollSpeed == 0f && !wasPlayedDrop)
                {
                    dropPan.SetActive(true);
                    // The sprite name is the item key that the handlers switch on, so sprite asset
                    // names must match their case labels.
                    finalDrop.GetChild(0).GetChild(0).GetComponent<Image>().sprite = hit.collider.transform.FindChild("icon").GetComponent<Image>().sprite;
                    finalDrop.GetComponentInChildren<Text>().text = hit.collider.transform.FindChild("icon").GetComponent<Image>().sprite.name;

                    if (currentCase == 0)
                    {
                        dropitem_id(hit.collider.transform.FindChild("icon").GetComponent<Image>().sprite.name);
                    }
                    if (currentCase == 1)
                    {
                        dropitem_idElite(hit.collider.transform.FindChild("icon").GetComponent<Image>().sprite.name);
                    }
                    if (currentCase == 2)
                    {
                        dropitem_idGloves(hit.collider.transform.FindChild("icon").GetComponent<Image>().sprite.name);
                    }
                    if (currentCase == 3)
                    {
                        dropitem_idFirearms(hit.collider.transform.FindChild("icon").GetComponent<Image>().sprite.name);
                    }

                    // Together these two tests set wasPlayedDrop for every tag. Non-Red,
                    // non-Yellow cards are caught by the first, and Red or Yellow cards by the
                    // second, because the flag is still false there.
                    if (hit.collider.gameObject.tag != "Red" && hit.collider.gameObject.tag != "Yellow")
                    {
                        wasPlayedDrop = true;
                    }
                    if (hit.collider.tag == "Red" || (!wasPlayedDrop && hit.collider.tag == "Yellow"))
                    {
                        wasPlayedDrop = true;
                    }

                    openCase_btn.interactable = true;
                    openCase = false;
                    // Unity carries out Destroy at the end of the frame, so the calls before it
                    // still run against live objects.
                    shop_manager.Start();
                    Destroy(gameObject);
                }
                else if (!wasPlayed)
                {
                    // Records the card under the line; when a different card's name arrives,
                    // wasPlayed is cleared.
                    Index = hit.collider.gameObject.gameObject.name;
                    wasPlayed = true;
                }
                if (Index != hit.collider.gameObject.gameObject.name)
                {
                    wasPlayed = false;
                }         
            }
            else
            {
                // Fires only once the speed has stopped with no card under the line. The step is
                // Screen.width × velocity × deltaTime, for example 1080 × 500 × 0.016 = 8640, so
                // scrollSpeed jumps to -10 in one frame and then eases back to zero.
                if (scrollSpeed == 0f)
                    scrollSpeed = Mathf.MoveTowards(scrollSpeed, -10, (Screen.width) * velocity * Time.deltaTime);
            }
        }
    }

    public void caseBttn()
    {
        openCase = true;
        gameObject.SetActive(true);
        // The integer Random.Range excludes its upper bound, so velocity is 500 to 999.
        velocity = UnityEngine.Random.Range(500, 1000);
    }

    void simulateCases()
    {
        for (int i = 0; i < 200; i++)
        {
            // rd is 0 to 999. Tier 0 covers 701 values (70.1%), tier 1 covers 150 (15%), tier 2
            // covers 80 (8%), tier 3 covers 50 (5%) and tier 4 covers 19 (1.9%).
            int rd = UnityEngine.Random.Range(0, 1000);
            int index = 0;

            if (rd <= 700)
            {
                index = 0;
                prefabsImages[0].sprite = ws[currentCase].pointsW[UnityEngine.Random.Range(0, ws[currentCase].pointsW.Length)];
                prefabsNames[0].text = prefabsImages[0].sprite.name;
            }
            else if (rd > 700 && rd <= 850)
            {
                index = 1;
                prefabsImages[1].sprite = ws[currentCase].blueW[UnityEngine.Random.Range(0, ws[currentCase].blueW.Length)];
                prefabsNames[1].text = prefabsImages[1].sprite.name;
                prefabsStars[1].color = colors_stars[1];
            }
            else if (rd > 850 && rd <= 930)
            {
                index = 2;
                prefabsImages[2].sprite = ws[currentCase].purpleW[UnityEngine.Random.Range(0, ws[currentCase].purpleW.Length)];
                prefabsNames[2].text = prefabsImages[2].sprite.name;
                prefabsStars[2].color = colors_stars[2];
            }
            else if (rd > 930 && rd <= 980)
            {
                index = 3;
                prefabsImages[3].sprite = ws[currentCase].pinkW[UnityEngine.Random.Range(0, ws[currentCase].pinkW.Length)];
                prefabsNames[3].text = prefabsImages[3].sprite.name;
                prefabsStars[3].color = colors_stars[3];
            }
            else if (rd > 980)
            {
                index = 4;
                prefabsImages[4].sprite = ws[currentCase].redW[UnityEngine.Random.Range(0, ws[currentCase].redW.Length)];
                prefabsNames[4].text = prefabsImages[4].sprite.name;
                prefabsStars[4].color = colors_stars[4];
            }

            // Every iteration resets the pivot and scale of the tier 1 to 4 entries: one layout
            // when currentCase is 2, the case whose rewards go to dropitem_idGloves, and another
            // for all other cases.
            for (int d = 1; d < 5; d++)
            {
                if (currentCase == 2)
                {
                    prefabsRects[d].pivot = new Vector2(0f, 1f);
                    prefabsRects[d].localScale = new Vector3(0.8f, 0.8f, 1);
                } else
                {
                    prefabsRects[d].pivot = new Vector2(0.5f, 0.8f);
                    prefabsRects[d].localScale = new Vector3(0.7f, 0.7f, 1);
                }
            }

            GameObject go = Instantiate(prefabs[index], new Vector2(0, 0), Quaternion.identity) as GameObject;
            // SetParent keeps world scale by default, so localScale is reset to 1 under the strip.
            go.transform.SetParent(sp.transform);
            go.transform.localScale = new Vector2(1, 1);
            // Appending i gives each card a distinct name, which the Index comparison in Update
            // relies on to tell cards apart.
            go.name = go.name + i.ToString();
        }
    }

    /// <summary>
    /// Names must match exactly, and an unmatched name grants nothing. "5", "10" and "20" grant
    /// points and send a stat event; the other names add inventory ids 2 to 11.
    /// </summary>
    void dropitem_id(string item_name)
    {
        print(item_name);
        switch (item_name)
        {
            case "5":
                Globals.receivePoints(5);
                MetricaEventController.SendEventStat("CaseDrops/Points/it5");
                break;
            case "10":
                Globals.receivePoints(10);
                MetricaEventController.SendEventStat("CaseDrops/Points/it10");
                break;
            case "20":
                Globals.receivePoints(20);
                MetricaEventController.SendEventStat("CaseDrops/Points/it20");
                break;
            case "Metallic":
                inv_manager.AddItem(2);
                break;
            case "Nightmare":
                inv_manager.AddItem(3);
                break;
            case "Frost":
                inv_manager.AddItem(4);
                break;
            case "Acid":
                inv_manager.AddItem(5);
                break;
            case "Bloody":
                inv_manager.AddItem(6);
                break;
            case "Wealth":
                inv_manager.AddItem(7);
                break;
            case "Flash":
                inv_manager.AddItem(8);
                break;
            case "Motley":
                inv_manager.AddItem(9);
                break;
            case "Cosmic":
                inv_manager.AddItem(10);
                break;
            case "Artifact":
                inv_manager.AddItem(11);
                break;
        }
    }

    /// <summary>
    /// Point names "10", "35" and "50"; items use ids 11 to 20, and "Artifact" shares id 11 with
    /// dropitem_id.
    /// </summary>
    void dropitem_idElite(string item_name)
    {
        switch (item_name)
        {
            case "10":
                Globals.receivePoints(10);
                MetricaEventController.SendEventStat("CaseDrops/Points/el10");
                break;
            case "35":
                Globals.receivePoints(35);
                MetricaEventController.SendEventStat("CaseDrops/Points/el35");
                break;
            case "50":
                Globals.receivePoints(50);
                MetricaEventController.SendEventStat("CaseDrops/Points/el50");
                break;
            case "Artifact":
                inv_manager.AddItem(11);
                break;
            case "Bayonet":
                inv_manager.AddItem(12);
                break;
            case "Blaze":
                inv_manager.AddItem(13);
                break;
            case "Space":
                inv_manager.AddItem(14);
                break;
            case "Butterfly":
                inv_manager.AddItem(15);
                break;
            case "Gold":
                inv_manager.AddItem(16);
                break;
            case "Rainbow":
                inv_manager.AddItem(17);
                break;
            case "Karambit":
                inv_manager.AddItem(18);
                break;
            case "Ochre":
                inv_manager.AddItem(19);
                break;
            case "Arctic":
                inv_manager.AddItem(20);
                break;
        }
    }

    /// <summary>
    /// Gloves go through AddItemGloves, not AddItem, with ids 2 to 11.
    /// </summary>
    void dropitem_idGloves(string item_name)
    {
        switch (item_name)
        {
            case "10":
                Globals.receivePoints(10);
                MetricaEventController.SendEventStat("CaseDrops/Points/gl10");
                break;
            case "35":
                Globals.receivePoints(35);
                MetricaEventController.SendEventStat("CaseDrops/Points/gl35");
                break;
            case "50":
                Globals.receivePoints(50);
                MetricaEventController.SendEventStat("CaseDrops/Points/gl50");
                break;
            case "Golden":
                inv_manager.AddItemGloves(2);
                break;
            case "Latex":
                inv_manager.AddItemGloves(3);
                break;
            case "Harmony":
                inv_manager.AddItemGloves(4);
                break;
            case "Leather":
                inv_manager.AddItemGloves(5);
                break;
            case "Emerald":
                inv_manager.AddItemGloves(6);
                break;
            case "Pinky":
                inv_manager.AddItemGloves(7);
                break;
            case "Blood":
                inv_manager.AddItemGloves(8);
                break;
            case "Fireball":
                inv_manager.AddItemGloves(9);
                break;
            case "Versicolor":
                inv_manager.AddItemGloves(10);
                break;
            case "Bandit":
                inv_manager.AddItemGloves(11);
                break;
        }
    }

    /// <summary>
    /// Items here use AddItem ids 21 to 30, after the range dropitem_idElite uses.
    /// </summary>
    void dropitem_idFirearms(string item_name)
    {
        switch (item_name)
        {
            case "10":
                Globals.receivePoints(10);
                MetricaEventController.SendEventStat("CaseDrops/Points/f10");
                break;
            case "35":
                Globals.receivePoints(35);
                MetricaEventController.SendEventStat("CaseDrops/Points/f35");
                break;
            case "50":
                Globals.receivePoints(50);
                MetricaEventController.SendEventStat("CaseDrops/Points/f50");
                break;
            case "Glock":
                inv_manager.AddItem(21);
                break;
            case "Aquatic":
                inv_manager.AddItem(22);
                break;
            case "USP":
                inv_manager.AddItem(23);
                break;
            case "Magmatic":
                inv_manager.AddItem(24);
                break;
            case "AK-47":
                inv_manager.AddItem(25);
                break;
            case "Darkness":
                inv_manager.AddItem(26);
                break;
            case "M4A1":
                inv_manager.AddItem(27);
                break;
            case "Flamy":
                inv_manager.AddItem(28);
                break;
            case "AWP":
                inv_manager.AddItem(29);
                break;
            case "Hypnosis":
                inv_manager.AddItem(30);
                break;
        }
    }
}
