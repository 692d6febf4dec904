/*
 * Shows how many of each of four case types the player owns and lets one be selected and opened.
 * Opening spends one case from the matching Globals counter, instantiates an opening panel and
 * hands it the inventory, drop and shop references. The counts and button states are then
 * refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
public class CaseManager : MonoBehaviour {
    public Toggle[] cases_slots;

	public Text knivesCase_text, eliteknivesCase_text, glovesCase_text, eliteglovesCase_text;
	private int lastSel_slot;

	public Button openCase_btn, openCase_btn2;

	public GameObject opencase_panel, parent_panel;
	private CaseScript caseOpen_manager;
    public invManager inv_manager;
	public Transform finalDrop;
    public GameObject dropPan;
    public shopManager shop_manager;
	/// <summary>
	/// Local copy of the four Globals case counts, indexed by slot 0 to 3, so a selected slot must
	/// lie in that range.
	/// </summary>
	private int[] cases_count = new int[4];
    public void Start() {
		updateCase_count ();

	}

	void updateCase_count(){
		cases_count [0] = Globals.CasesI_count;
		cases_count [1] = Globals.CasesII_count;
		cases_count [2] = Globals.CasesIII_count;
		cases_count [3] = Globals.CasesIV_count;

		knivesCase_text.text = Globals.CasesI_count.ToString ();
		eliteknivesCase_text.text = Globals.CasesII_count.ToString ();
		glovesCase_text.text = Globals.CasesIII_count.ToString ();
		eliteglovesCase_text.text = Globals.CasesIV_count.ToString ();

		selectSlot (lastSel_slot);
	}


	// для выбора кейса
	public void selectSlot(int curr){
		lastSel_slot = curr;
		
		// Both open buttons are enabled only when the selected slot holds at least one case.
		if (cases_count [lastSel_slot] < 1) {
			openCase_btn.interactable = false;
			openCase_btn2.interactable = false;
		} else {
			openCase_btn.interactable = true;
			openCase_btn2.interactable = true;
		}
        UpdateToglesGraffic();
	}

	public void deselectSlot(){
		lastSel_slot = 0;

        foreach (Toggle n in cases_slots)
        {
            n.isOn = false;
        }
        // After every toggle is cleared, slot 0 is switched back on, so the first case type
        // appears selected.
        cases_slots[lastSel_slot].isOn = true;
        UpdateToglesGraffic();
    }
    private void UpdateToglesGraffic()
    {
        for (int j = 0; j < cases_slots.Length; j++ )
        {
            Color gg = cases_slots[j].GetComponent<Image>().color;           
                // A toggle that is on gets alpha 0, which hides its image, while a toggle that is
                // off gets a non-zero alpha.
                cases_slots[j].GetComponent<Image>().color = new Color(gg.r ,gg.g,gg.b, cases_slots[j].isOn ? 0f : 255f);
        }
    }

	public void openCase(){
		if(cases_count[lastSel_slot] >0){
			if (lastSel_slot == 0)
				Globals.spendCasesI (1);
			if (lastSel_slot == 1)
				Globals.spendCasesII (1);
			if (lastSel_slot == 2)
				Globals.spendCasesIII (1);
			if (lastSel_slot == 3)
				Globals.spendCasesIV (1);

            caseOpen_manager = Instantiate(opencase_panel,parent_panel.transform).GetComponent(typeof(CaseScript)) as CaseScript;
			caseOpen_manager.inv_manager = inv_manager;
			caseOpen_manager.currentCase = lastSel_slot;
			caseOpen_manager.finalDrop = finalDrop;
            caseOpen_manager.dropPan = dropPan;
            caseOpen_manager.shop_manager = shop_manager;
			// The panel keeps its own references, and the refresh re-reads Globals so the texts
			// and buttons show the case that was just spent.
			caseOpen_manager = null;
			updateCase_count ();
		}
	}
}
