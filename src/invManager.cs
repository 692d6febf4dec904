/*
 * Manages the knife and glove inventories kept in PlayerPrefs. Each inventory is an int array of
 * item ids packed from slot 0, where 0 marks an empty slot and id n uses sprite n - 1. updateInv
 * and updateInvGloves reload the arrays and equipped slot, redraw toggles, checkmarks, star colors
 * and names, then refresh the sale price through CountCost. The equip, sell and add handlers
 * change the arrays or equipped slot, write them back and call the matching update method.
 * GetClassID maps an item key to a group and entry in ClassCostValues, which supply both the star
 * color and the sell price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class invManager : MonoBehaviour {
    /// <summary>
    /// Indexed by the second value GetClassID returns, to color item stars.
    /// </summary>
    public Color[] item_colors;
    /// <summary>
    /// One group of prices: IndexClass[b] is a comma-separated list of item keys whose sell price
    /// is costs[b], parsed as int by CountCost.
    /// </summary>
    [System.Serializable]
    public class ClassCosts
    {
        public string name;
        public string[] IndexClass;
        public string[] costs;
    }
    public ClassCosts[] ClassCostValues;

    /// <summary>
    /// Item id per slot, loaded through PlayerPrefsX; 0 is empty, and ids are 1-based into the
    /// sprite arrays.
    /// </summary>
    public int[] knives_slotsID;
    public int[] gloves_slotsID;

    public Text[] cost_texts;

    public GameObject[] knives_checks;
    public GameObject[] gloves_checks;
    public Toggle[] knives_slots;
    public Toggle[] gloves_slots;
    
    public Image[] knives_images;
    public Image[] gloves_images;
    public Sprite[] knives_image;
    public Sprite[] gloves_image;
    public Transform[] cases;

    /// <summary>
    /// Equipped knife id and its slot; lastSel_slot is the slot the next equip or sell acts on.
    /// </summary>
    public int curr_invID;
    public int curr_invSlot;
    public int lastSel_slot;
    public int curr_invIDGloves;
    public int curr_invSlotGloves;
    public int lastSel_slotGloves;
    public int invKnives_count;
    public int invGloves_count;
    public Button equipitem_btn;
    public Button sellitem_btn;
    public Button equipitem_btnGloves;
    public Button sellitem_btnGloves;
    public shopManager _shM;
    /// <summary>
    /// Price set by the last CountCost call and read by both sell methods.
    /// </summary>
    int sellcost;
    // Use this for initialization

    
    public void Start () {
        updateInvGloves();
        updateInv();

        // Builds the case preview tiles. Each child j of case group i gets an item sprite, a star
        // color and the sprite's name as its label.
        for (int i = 0; i < cases.Length; i++)
        {
            for (int j = 0; j < cases[i].childCount; j++)
            {
                // Groups 0 to 2 show knives and group 3 shows gloves. Traced: i=0 gives items 1,
                // 2, ...; i=1 gives 11, 12, ... except child 9, which gets 10; i=2 gives 20, 21,
                // ...; and i=3 gives gloves 1, 2, ....
                int type = i < 3 ? 0 : 1;
                int curr = (i == 1 && j == 9) ? 10 : ( i < 2 ? j + 10 * i + 1 : (i == 2 ? j + 10 * i : j + 1));
                // Tiles are written into cases[ii], so groups 2 and 3 trade places: i=2 draws into
                // cases[3] and i=3 into cases[2], while the child count still comes from cases[i].
                int ii = i < 2 ? i : (i == 2 ? 3 : 2);


                Sprite sprite_case = type == 0 ? knives_image[curr] : gloves_image[curr];
                cases[ii].GetChild(j).FindChild("CasePrevIcon").GetComponent<Image>().sprite = sprite_case;
                cases[ii].GetChild(j).FindChild("CasePrevStar").GetComponent<Image>().color = item_colors[GetClassID((curr).ToString(), type)[1]];
                cases[ii].GetChild(j).FindChild("CasePrevText").GetComponent<Text>().text = sprite_case.name;
            }
        }
    }
	public void updateInv()
	{
		// Missing PlayerPrefs keys read as 0, so with no saved state slot 0 counts as equipped.
		curr_invID = PlayerPrefs.GetInt ("curr_invID");
		curr_invSlot = PlayerPrefs.GetInt ("curr_invSlot");
		invKnives_count = PlayerPrefs.GetInt ("invKnives_count");
		knives_slotsID = PlayerPrefsX.GetIntArray ("knives_slotsID");


            // Empty slots are hidden and their sprite cleared. The checkmark needs both the id and
            // the slot index to match the equipped pair, so the same item in another slot stays
            // unchecked.
            for (int i = 0; i < knives_slots.Length; i++)
            {
                knives_checks[i].SetActive(false);
                if (knives_slotsID[i] != 0)
                {
                    knives_slots[i].gameObject.SetActive(true);
                    knives_images[i].gameObject.SetActive(true);
                    knives_images[i].sprite = knives_image[knives_slotsID[i] - 1];
                    if (knives_slotsID[i] == curr_invID && i == curr_invSlot)
                    {
                        knives_checks[i].SetActive(true);
                    }
                }
                else
                {
                    knives_slots[i].gameObject.SetActive(false);
                    knives_images[i].gameObject.SetActive(false);
                    knives_images[i].sprite = null;
                }
            }
        // Selling is disabled whenever the equipped slot is 0.
        sellitem_btn.interactable = (curr_invSlot == 0)?false:true;
        // Stops at the first empty id and relies on items being packed from slot 0, which SellItem
        // and AddItem keep. The name shown comes from the slot's BackgroundItem sprite.
        for (int i = 0; i < knives_slotsID.Length; i++)
        {
            if (knives_slotsID[i] == 0)
            {
                break;
            }
            knives_slots[i].transform.FindChild("ItemStar").GetComponent<Image>().color = item_colors[GetClassID((knives_slotsID[i] - 1).ToString(), 0)[1]];
            knives_slots[i].transform.FindChild("ItemName").GetComponent<Text>().text = knives_slots[i].transform.FindChild("BackgroundItem").GetComponent<Image>().sprite.name;
        }
            // The selection resets to the equipped slot so that CountCost prices that item.
            lastSel_slot = curr_invSlot;
        CountCost(0);
	}

    public void updateInvGloves()
    {
        // Gloves counterpart of updateInv, using the gloves_* keys and each slot's
        // BackgroundGloves sprite for the name.
        curr_invIDGloves = PlayerPrefs.GetInt("curr_invIDGloves");
        curr_invSlotGloves = PlayerPrefs.GetInt("curr_invSlotGloves");
        invGloves_count = PlayerPrefs.GetInt("invGloves_count");
        gloves_slotsID = PlayerPrefsX.GetIntArray("gloves_slotsID");


        for (int i = 0; i < gloves_slots.Length; i++)
        {
            gloves_checks[i].SetActive(false);
            if (gloves_slotsID[i] != 0)
            {
                gloves_slots[i].gameObject.SetActive(true);
                gloves_images[i].gameObject.SetActive(true);
                gloves_images[i].sprite = gloves_image[gloves_slotsID[i] - 1];
                if (gloves_slotsID[i] == curr_invIDGloves && i == curr_invSlotGloves)
                {
                    gloves_checks[i].SetActive(true);
                }
            }
            else
            {
                gloves_slots[i].gameObject.SetActive(false);
                gloves_images[i].gameObject.SetActive(false);
                gloves_images[i].sprite = null;
            }
        }
            for (int i = 0; i < gloves_slotsID.Length; i++)
        {
            if (gloves_slotsID[i] == 0)
            {
                break;
            }
            gloves_slots[i].transform.FindChild("ItemStar").GetComponent<Image>().color = item_colors[GetClassID((gloves_slotsID[i] - 1).ToString(), 1)[1]];
            gloves_slots[i].transform.FindChild("ItemName").GetComponent<Text>().text = gloves_slots[i].transform.FindChild("BackgroundGloves").GetComponent<Image>().sprite.name;
        }
        sellitem_btnGloves.interactable = (curr_invSlotGloves == 0) ? false : true;
        lastSel_slotGloves = curr_invSlotGloves;
        CountCost(1);
    }
	/// <summary>
	/// Choosing a slot equips it at once.
	/// </summary>
	public void selectSlot_knives(int curr){
		lastSel_slot = curr;
        EquipItem();
	}
    public void selectSlot_gloves(int curr)
    {
        lastSel_slotGloves = curr;
        EquipItemGloves();
    }

    /// <summary>
    /// Stores the selected slot's id and index as the equipped pair, saves them and redraws; the
    /// selected slot must hold an item for the sprite lookup.
    /// </summary>
    public void EquipItem()
    {
        curr_invID = knives_slotsID[lastSel_slot];
        curr_invSlot = lastSel_slot;
        MetricaEventController.SendEventStat("Weapons/Equip/" + knives_image[knives_slotsID[lastSel_slot] - 1].name);
        PlayerPrefs.SetInt("curr_invID", curr_invID);
        PlayerPrefs.SetInt("curr_invSlot", curr_invSlot);
        PlayerPrefs.Save();
        updateInv();
    }
    public void EquipItemGloves()
    {
        curr_invIDGloves = gloves_slotsID[lastSel_slotGloves];
        curr_invSlotGloves = lastSel_slotGloves;
        MetricaEventController.SendEventStat("Gloves/Equip/" + gloves_image[gloves_slotsID[lastSel_slotGloves] - 1].name);
        PlayerPrefs.SetInt("curr_invIDGloves", curr_invIDGloves);
        PlayerPrefs.SetInt("curr_invSlotGloves", curr_invSlotGloves);
        PlayerPrefs.Save();
        updateInvGloves();
    }
    /// <summary>
    /// The price comes from CountCost(0) before the array changes. The sold entry is removed and a
    /// 0 appended, which keeps the length and the packing. Example: ids 3,7,9,0 with slot 1 sold
    /// become 3,9,0,0.
    /// </summary>
    public void SellItem() {
        CountCost(0);
        MetricaEventController.SendEventStat("Weapons/Sell/" + knives_image[knives_slotsID[lastSel_slot] - 1].name);
        List<int> temp = new List<int>(knives_slotsID);
        temp.RemoveAt(lastSel_slot);
        temp.Add(0);
        knives_slotsID = temp.ToArray();
        invKnives_count--;
        // curr_invSlot drops by one whenever it is above 0, whichever slot was sold. In the
        // example, equipped slot 2 becomes 1 and still holds id 9.
        if (curr_invSlot > 0)
        {
            curr_invSlot--;
        }
        curr_invID = knives_slotsID[curr_invSlot];
        PlayerPrefs.SetInt("curr_invID", curr_invID);
        PlayerPrefs.SetInt("curr_invSlot", curr_invSlot);    
        // sellcost was set by CountCost(0) above for the knife sold.
        Globals.receivePoints(sellcost);
        PlayerPrefs.SetInt("invKnives_count", invKnives_count);
        PlayerPrefsX.SetIntArray("knives_slotsID", knives_slotsID);
        PlayerPrefs.Save();
        _shM.syncMoneyCount();
        updateInv();
    }

    /// <summary>
    /// Gloves counterpart of SellItem; sellcost comes from CountCost(1) at its start.
    /// </summary>
    public void SellItemGloves() {
        CountCost(1);
        MetricaEventController.SendEventStat("Gloves/Sell/" + gloves_image[gloves_slotsID[lastSel_slotGloves] - 1].name);
       
            List<int> temp = new List<int>(gloves_slotsID);
            temp.RemoveAt(lastSel_slotGloves);
            temp.Add(0);
            gloves_slotsID = temp.ToArray();
            invGloves_count--;
            if (curr_invSlotGloves > 0)
            {
                curr_invSlotGloves--;
            }
            curr_invIDGloves = gloves_slotsID[curr_invSlotGloves];
            PlayerPrefs.SetInt("curr_invIDGloves", curr_invIDGloves);
            PlayerPrefs.SetInt("curr_invSlotGloves", curr_invSlotGloves);

            Globals.receivePoints(sellcost);
            PlayerPrefs.SetInt("invGloves_count", invGloves_count);
            PlayerPrefsX.SetIntArray("gloves_slotsID", gloves_slotsID);
            PlayerPrefs.Save();
            _shM.syncMoneyCount();
        updateInvGloves();
    }

	/// <summary>
	/// Writes at index invKnives_count while the new count stays at most 50, then saves, sends a
	/// drop event and redraws. At 50 the item is not added and nothing else happens.
	/// </summary>
	public void AddItem(int itemID){
		if (invKnives_count+1 <= 50){
			knives_slotsID [invKnives_count] = itemID;
			invKnives_count++;
			PlayerPrefs.SetInt ("invKnives_count", invKnives_count);
			PlayerPrefsX.SetIntArray ("knives_slotsID", knives_slotsID);
			PlayerPrefs.Save ();
            MetricaEventController.SendEventStat("CaseDrops/Weapons/" + knives_image[itemID - 1].name);
            updateInv();
		}
	}	
	public void AddItemGloves(int itemID){
		if (invGloves_count+1 <= 50){
			gloves_slotsID [invGloves_count] = itemID;
			invGloves_count++;
			PlayerPrefs.SetInt ("invGloves_count", invGloves_count);
			PlayerPrefsX.SetIntArray ("gloves_slotsID", gloves_slotsID);
			PlayerPrefs.Save ();
            MetricaEventController.SendEventStat("CaseDrops/Gloves/" + gloves_image[itemID - 1].name);
            updateInvGloves();
		}
	}
    /// <summary>
    /// Scans groups from type*2 up to, but not including, Length - type; with 5 groups, knives
    /// search 0 to 4 and gloves 2 to 3. Within a group the last matching entry wins, the first
    /// group with any match ends the search, and no match returns {0, 0}.
    /// </summary>
    int[] GetClassID(string value, int type)
    {
        bool npc = false;
        int[] coords = new int[2];
        for (int a = type*2; a < ClassCostValues.Length - type; a++)
        {
            for (int b = 0; b < ClassCostValues[a].IndexClass.Length; b++)
            {
                if (System.Array.IndexOf(ClassCostValues[a].IndexClass[b].Split(','), value) >= 0)
                {
                    coords[0] = a;
                    coords[1] = b;
                    npc = true;
                }
            }
            if (npc)
            {
                break;
            }
        }
        return coords;
    }


    void CountCost(int t)
    {
        // Prices the selected item of kind t (0 knives, 1 gloves) using id - 1 as the key;
        // int.Parse throws if the cost string is not a number.
        int[] cc = GetClassID((t == 0 ? knives_slotsID[lastSel_slot] - 1 : gloves_slotsID[lastSel_slotGloves] - 1).ToString(), t);
            
        sellcost = int.Parse(ClassCostValues[cc[0]].costs[cc[1]]);
        // The gloves confirm text goes to cost_texts[0] and the knife text to cost_texts[1];
        // entries 2 and 3 get the plain price for either kind.
        if (t == 1) cost_texts[0].text = "Confirm\n\nSell Gloves, $"+ sellcost;
        if (t == 0) cost_texts[1].text = "Confirm\n\nSell Weapon, $" + sellcost;
        for (int i = 2; i<4; i++)
        {
            cost_texts[i].text = "Sell $" + sellcost;
        }
    }

}
