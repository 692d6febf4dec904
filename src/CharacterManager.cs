/*
 * Runs a horizontally scrolled character picker. Each frame it works out which character blocks
 * are in view and spins their models. When the set of visible blocks changes, it moves just those
 * models onto a small pool of render-texture anchors and rewires their UI. SwitchCharacter then
 * styles every highlight and equip button as selected, unlocked or locked, and saves the choice.
 * The per-character arrays are indexed by character position in Characters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CharacterManager : MonoBehaviour {
    public Texture[] gloves_texs;

    [Header("Containers")]
    public CharacterContainer[] Characters;
    /// <summary>
    /// Three entries are expected: index 0 styles the selected character, 1 an unlocked one and 2 a
    /// locked one.
    /// </summary>
    public ParametrsContainer[] Parametrs;

	[Header("ShowInstruments")]
    public RectTransform controllerRect;
    public RectTransform controllerRect2;
    public RectTransform[] blocksObjs;
    public RenderTexture[] renderTextures;
    public Transform[] meshes;
    public RawImage[] rawImages;
    public Image[] rangsImages;
    public Image[] lightingUIs;
    public Button[] equip_buttons;

    [Header("OtheScripts")]
    public RanksManager RM;

    private int SwitchedCharacter;

    void Start () {
        // This is read before the first Update, so the SwitchCharacter call made on the first
        // change restores the saved choice.
        SwitchedCharacter = PlayerPrefs.GetInt("SelectedCharacterId");

        for (int i = 0; i < Characters.Length; i++) {
            rangsImages[i].sprite = RM.ranks_img[RM.rang_crucials[i]];
        }
	}
	
    /// <summary>
    /// Holds the visible indices from the previous frame, used to detect when the visible set
    /// changes.
    /// </summary>
    private List<int> lastindexies = new List<int>();

    void Update () {
        List<int> setIndex = new List<int>();
	    for (int i = 0; i < Characters.Length; i++) {
            // Block i spans from width*i to width*(i+1). It is visible when its right edge passes
            // the scroll offset and its left edge starts before the viewport width minus three
            // spacings. With width 200 and offset -250, block 0 ends at 200 and is skipped, while
            // block 1 (200 to 400) is kept.
            if (blocksObjs[i].rect.width * (i + 1) > Mathf.Abs(controllerRect2.anchoredPosition.x)) {
                if (blocksObjs[i].rect.width * i - Mathf.Abs(controllerRect2.anchoredPosition.x) < controllerRect.rect.width - controllerRect2.GetComponent<GridLayoutGroup>().spacing.x * 3)
                {
                    setIndex.Add(i);
                }
            }
	    }

        bool change = false;
        // A change in the number of visible blocks is a change, and resets the history to zeros.
        if (setIndex.Count != lastindexies.Count)
        {
            change = true;
            lastindexies = new List<int>();
            for (int i = 0; i < setIndex.Count; i++)
                lastindexies.Add(0);
        }
        // Entries are compared position by position, so a shift of the visible range, such as
        // [1,2] to [2,3], counts as a change.
        for (int i = 0; i < setIndex.Count; i++)
        {
            if (setIndex[i] != lastindexies[i])
                change = true;

            lastindexies[i] = setIndex[i];
        }

        for (int i = 0; i < Characters.Length; i++)
        {
            if (setIndex.IndexOf(i) >= 0)
            {
                Characters[i].mesh_model.transform.parent.Rotate(new Vector3(0, Characters[i].rotate_speed * Time.deltaTime, 0));
            }
        }

        if (change)
        {
            for (int i = 0; i < Characters.Length; i++)
            {
                if (setIndex.IndexOf(i) < 0)
                {
                    Characters[i].mesh_model.SetActive(false);
                }
                else
                {
                    Characters[i].mesh_model.transform.parent.Rotate(new Vector3(0, Characters[i].rotate_speed * Time.deltaTime, 0));
                }
            }
            // Only the first renderTextures.Length visible characters get an anchor and a texture.
            // The i-th visible character takes pool slot i, so slots are reused as the list
            // scrolls.
            for (int i = 0; i < setIndex.Count; i++)
            {
                if (i < renderTextures.Length)
                {
                    rawImages[setIndex[i]].texture = renderTextures[i];
                    Characters[setIndex[i]].lightingUI = lightingUIs[setIndex[i]];
                    Characters[setIndex[i]].equip_button = equip_buttons[setIndex[i]];
                    Characters[setIndex[i]].mesh_model.transform.parent = meshes[i].transform;
                    Characters[setIndex[i]].mesh_model.transform.position = meshes[i].transform.position;
                    Characters[setIndex[i]].mesh_model.SetActive(true);
                }
            }
            // This is reapplied because the lightingUI and equip_button references were just
            // reassigned.
            SwitchCharacter(SwitchedCharacter);
        }
    }

    public void SwitchCharacter (int num) {
        // The analytics event is sent only when the choice changes, not when Update reapplies the
        // same one.
        if (num != SwitchedCharacter)
        {
            MetricaEventController.SendEventStat("Characters/Switch/" + num);
        }

        SwitchedCharacter = num;
        for (int i = 0; i < Characters.Length; i++) {
            if (Characters[i].lightingUI != null) {
                // The style is Parametrs[0] if selected, else Parametrs[1] when i is below RM's
                // current crucial count, else Parametrs[2]. With a count of 3 and selection 1,
                // characters 0 and 2 get style 1, and characters 3 and up get style 2.
                Characters[i].lightingUI.color = num == i 
                    ? Parametrs[0].color
                    : (i < RM.GetCurCrucials()
                        ? Parametrs[1].color
                        : Parametrs[2].color);

                Characters[i].lightingUI.sprite = num == i
                    ? Parametrs[0].sprite
                    : (i < RM.GetCurCrucials()
                        ? Parametrs[1].sprite
                        : Parametrs[2].sprite);

                Characters[i].lightingUI.rectTransform.localScale = num == i
                    ? Parametrs[0].scaling
                    : (i < RM.GetCurCrucials()
                        ? Parametrs[1].scaling
                        : Parametrs[2].scaling);
            }
            if (Characters[i].equip_button != null) {
                // The equip button works only for an unlocked character that is not already
                // selected.
                Characters[i].equip_button.interactable = num != i && i < RM.GetCurCrucials();
            }
        }

        PlayerPrefs.SetInt("SelectedCharacterId", SwitchedCharacter);
    }

    public void UpdateCharactersGrafics () {
        for (int i = 0; i < Characters.Length; i++)
        {
            Material[] objmatsgloves = Characters[i].glovesmesh.materials;
            // The last material slot is replaced by a new Material built from it, and the array is
            // assigned back so the renderer uses it. The curr_invIDGloves value is treated as
            // 1-based, so ID 1 picks gloves_texs[0].
            objmatsgloves[objmatsgloves.Length - 1] = new Material(objmatsgloves[objmatsgloves.Length - 1]);
            objmatsgloves[objmatsgloves.Length - 1].SetTexture("_MainTex", gloves_texs[PlayerPrefs.GetInt("curr_invIDGloves") - 1]);
            Characters[i].glovesmesh.materials = objmatsgloves;
        }
    }

    [System.Serializable]
    public class CharacterContainer {
        public string name;
		public GameObject mesh_model;
		public Renderer glovesmesh;
        public float rotate_speed;
        public Image lightingUI;
        public Button equip_button;
    }
    [System.Serializable] public class ParametrsContainer {
        public string name;
        public Sprite sprite;
        public Color color;
        public Vector3 scaling;
        public string button_text;
    }
}
