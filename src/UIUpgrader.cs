/*
 * Adapts a canvas UI every frame once a parent Canvas has been found. It scales text groups from a
 * best-fit reference text and resizes grid layouts so their cells, gaps and padding fill a
 * controller rectangle. It also animates a two-screen slide in which LastScreen leaves to the
 * right while NextScreen enters from the left. The Escape key goes through EscapeCheck, and a main
 * controller also forwards it to every other UIUpgrader.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIUpgrader : MonoBehaviour {
    
    /// <summary>
    /// Each target text gets the reference text's best-fit size times the scaling entry at the same
    /// index, so scaling must be at least as long as targets.
    /// </summary>
    [System.Serializable]
    public class FontsFromTarg
    {
        public string name;
        public Text mainTarget;
        public Text[] targets;
        public float[] scaling;
    }
    /// <summary>
    /// In constraints, x holds the columns and y the rows. The bool pairs (index 0 horizontal, 1
    /// vertical) send leftover space between cells (inspacing) or into padding (outspacing).
    /// </summary>
    [System.Serializable]
    public class GridConatiner
    {
        public bool isactive = true;
        public string name;
        public RectTransform cotrlollerTarget;
        public GridLayoutGroup targetGrid;
        public Vector2 constraints;
        public Vector2 spacing;
        public gridsizeaxis GridsizeAxis;
        public autosp AutoSpacing;
        public bool[] outspacing = new bool[2];
        public bool[] inspacing = new bool[] { true, true };
        public bool saveproportions;
        public float proportionval;
        /// <summary>
        /// Captured in Start; each frame's computed padding is added to this value rather than to
        /// the previous result, so the padding does not grow.
        /// </summary>
        public RectOffset startpadding;
    }
    [System.Serializable]
    public class ToggleGroupConatiner
    {
        public string name;
        public Toggle[] toggles;
        public Image[] graffics;
    }
    [System.Serializable]
    public class EscapeEventConatiner
    {
        public string name;
        public Button target_button;
        public bool nobrakable;
    }

    public FontsFromTarg[] FontsFromTargets;
    public GridConatiner[] ResizeGrids;
    public ToggleGroupConatiner[] TogGroups;
    public EscapeEventConatiner[] EscapeEvents;
    /// <summary>
    /// The swipe step is SwipeSpeed times the remaining distance, and minswipe is the smallest
    /// distance used, so the motion does not stall.
    /// </summary>
    public float SwipeSpeed;
    public float minswipe;

    public RectTransform DefaultScreen;

    public RectTransform LastScreen;
    public RectTransform NextScreen;
    /// <summary>
    /// Invoked once when NextScreen arrives and then cleared; EveneSender.UpdateEv assigns it.
    /// </summary>
    public UnityEvent onfinishanim;

    public GameObject[] BlockEscapeOBjects;
    private RectTransform targslide;

    float width;
    /// <summary>
    /// Counts the screens still moving: SwipeScreens sets it to 2, and each screen subtracts 1 when
    /// it is snapped into place.
    /// </summary>
    int swipped;
    /// <summary>
    /// Added to the slide target's x every frame, without scaling by frame time.
    /// </summary>
    int sliderdir;

    public Canvas canvas;
    public bool maincontroller;

    // Use this for initialization
    void Start () {
        for (int a = 0; a < ResizeGrids.Length; a++)
        {
            // Runs for every entry, including inactive ones, so every entry needs a targetGrid.
            ResizeGrids[a].startpadding = ResizeGrids[a].targetGrid.padding;
        }

	}
	
	// Update is called once per frame
	void Update () {
        // Until a parent Canvas is found, nothing else runs that frame.
        if(canvas == null)
        {
            canvas = GetComponentInParent<Canvas>();
        }
        else
        {
            for (int a = 0; a < FontsFromTargets.Length; a++)
            {
                // Invalidating the generator makes fontSizeUsedForBestFit match the current text.
                // Dividing by scaleFactor turns pixels into a font size: a best fit of 48 at scale
                // 2 gives 24, and a scaling of 0.5 then gives 12.
                FontsFromTargets[a].mainTarget.cachedTextGenerator.Invalidate();
                int mf = (int)(FontsFromTargets[a].mainTarget.cachedTextGenerator.fontSizeUsedForBestFit / canvas.scaleFactor);
                for (int c = 0; c < FontsFromTargets[a].targets.Length; c++)
                {
                    FontsFromTargets[a].targets[c].fontSize = (int)(mf * FontsFromTargets[a].scaling[c]);
                }
            }
            for (int f = 0; f < ResizeGrids.Length; f++)
            {
                if (ResizeGrids[f].isactive)
                {
                    // uncutsize is the total width and height inside the controller that cells do
                    // not use; it is later split into gaps and padding.
                    Vector2 uncutsize = new Vector2(0, 0);
                    if (ResizeGrids[f].AutoSpacing == autosp.none)
                    {
                        uncutsize = new Vector2(ResizeGrids[f].spacing.x * (ResizeGrids[f].constraints.x - 1), ResizeGrids[f].spacing.y * (ResizeGrids[f].constraints.y - 1));
                    }
                    if (ResizeGrids[f].AutoSpacing == autosp.horizontal)
                    {
                        // This is the leftover width if cells were square with their height set by
                        // the rows. Width 1000, height 200 and 4 by 2 give cells of 100, so hh =
                        // 1000 - 400 = 600. An hh of 0 or less falls back to fixed gaps.
                        float hh = ResizeGrids[f].cotrlollerTarget.rect.width - ResizeGrids[f].constraints.x * (ResizeGrids[f].cotrlollerTarget.rect.height / ResizeGrids[f].constraints.y);
                        uncutsize = new Vector2(hh > 0 ? hh : ResizeGrids[f].spacing.x * (ResizeGrids[f].constraints.x - 1), ResizeGrids[f].spacing.y * (ResizeGrids[f].constraints.y - 1));
                    }
                    if (ResizeGrids[f].AutoSpacing == autosp.vertical)
                    {
                        float hh = ResizeGrids[f].cotrlollerTarget.rect.height - ResizeGrids[f].constraints.y * (ResizeGrids[f].cotrlollerTarget.rect.width / ResizeGrids[f].constraints.x);
                        uncutsize = new Vector2(ResizeGrids[f].spacing.x * (ResizeGrids[f].constraints.x - 1), hh > 0 ? hh : ResizeGrids[f].spacing.y * (ResizeGrids[f].constraints.y - 1));
                    }
                    if (ResizeGrids[f].AutoSpacing == autosp.auto)
                    {
                        float hh1 = ResizeGrids[f].cotrlollerTarget.rect.width - ResizeGrids[f].constraints.x * (ResizeGrids[f].cotrlollerTarget.rect.height / ResizeGrids[f].constraints.y);
                        float hh2 = ResizeGrids[f].cotrlollerTarget.rect.height - ResizeGrids[f].constraints.y * (ResizeGrids[f].cotrlollerTarget.rect.width / ResizeGrids[f].constraints.x);
                        // Only the axis with spare room gets the leftover plus its fixed gaps;
                        // otherwise uncutsize stays zero.
                        if (hh1 >= 0 && hh2 < 0)
                        {
                            uncutsize = new Vector2(hh1 + ResizeGrids[f].spacing.x * (ResizeGrids[f].constraints.x - 1), ResizeGrids[f].spacing.y * (ResizeGrids[f].constraints.y - 1));
                        }
                        if (hh2 >= 0 && hh1 < 0)
                        {
                            uncutsize = new Vector2(ResizeGrids[f].spacing.x * (ResizeGrids[f].constraints.x - 1), hh2 + ResizeGrids[f].spacing.y * (ResizeGrids[f].constraints.y - 1));
                        }
                    }
                    if (ResizeGrids[f].GridsizeAxis == gridsizeaxis.all)
                    {
                        // The cast drops any fractional count. With saveproportions, only the
                        // larger side is multiplied: gx 100, gy 50 and proportionval 0.5 give 50
                        // by 50 cells.
                        float gx = ((ResizeGrids[f].cotrlollerTarget.rect.width - uncutsize.x) / (int)ResizeGrids[f].constraints.x);
                        float gy = ((ResizeGrids[f].cotrlollerTarget.rect.height - uncutsize.y) / (int)ResizeGrids[f].constraints.y);
                        bool sd1 = ResizeGrids[f].saveproportions && gx > gy;
                        bool sd2 = ResizeGrids[f].saveproportions && gy > gx;
                        ResizeGrids[f].targetGrid.cellSize = new Vector2(gx * (sd1 ? ResizeGrids[f].proportionval : 1), gy * (sd2 ? ResizeGrids[f].proportionval : 1));
                    }
                    if (ResizeGrids[f].GridsizeAxis == gridsizeaxis.horizontal)
                    {
                        float gx = ((ResizeGrids[f].cotrlollerTarget.rect.width - uncutsize.x) / (int)ResizeGrids[f].constraints.x);
                        ResizeGrids[f].targetGrid.cellSize = new Vector2(gx, ResizeGrids[f].saveproportions ? gx * ResizeGrids[f].proportionval : ResizeGrids[f].targetGrid.cellSize.y);
                    }
                    if (ResizeGrids[f].GridsizeAxis == gridsizeaxis.vertical)
                    {
                        float gy = ((ResizeGrids[f].cotrlollerTarget.rect.height - uncutsize.y) / (int)ResizeGrids[f].constraints.y);
                        ResizeGrids[f].targetGrid.cellSize = new Vector2(ResizeGrids[f].saveproportions ? gy * ResizeGrids[f].proportionval : ResizeGrids[f].targetGrid.cellSize.x, gy);
                    }
                    ResizeGrids[f].targetGrid.constraintCount = ResizeGrids[f].targetGrid.constraint == GridLayoutGroup.Constraint.FixedColumnCount ? (int)ResizeGrids[f].constraints.x : (int)ResizeGrids[f].constraints.y;
                    // Both flags give half to the gaps and half to the padding. Only inspacing
                    // gives everything to the gaps, only outspacing gives everything to the
                    // padding, and neither gives zero to both.
                    float spx = ResizeGrids[f].inspacing[0] && ResizeGrids[f].outspacing[0] ? 0.5f : ResizeGrids[f].inspacing[0] ? 1 : 0;
                    float spy = ResizeGrids[f].inspacing[1] && ResizeGrids[f].outspacing[1] ? 0.5f : ResizeGrids[f].inspacing[1] ? 1 : 0;
                    // The gap share is divided by the number of gaps, at least 1. With 600 left
                    // over, 4 columns and both flags, the gaps are 300 / 3 = 100 and the padding
                    // is 150 per side, which fills 600 exactly.
                    ResizeGrids[f].targetGrid.spacing = new Vector2(uncutsize.x * spx, uncutsize.y * spy) / new Vector2(ResizeGrids[f].constraints.x > 1 ? ResizeGrids[f].constraints.x - 1 : 1, ResizeGrids[f].constraints.y > 1 ? ResizeGrids[f].constraints.y - 1 : 1);

                    float padx = ResizeGrids[f].inspacing[0] && ResizeGrids[f].outspacing[0] ? 0.5f : ResizeGrids[f].outspacing[0] ? 1 : 0;
                    float pady = ResizeGrids[f].inspacing[1] && ResizeGrids[f].outspacing[1] ? 0.5f : ResizeGrids[f].outspacing[1] ? 1 : 0;
                    ResizeGrids[f].targetGrid.padding = new RectOffset((int)(uncutsize.x / 2 * padx) + ResizeGrids[f].startpadding.left,
                    (int)(uncutsize.x / 2 * padx) + ResizeGrids[f].startpadding.right, (int)(uncutsize.y / 2 * pady) + ResizeGrids[f].startpadding.top,
                        (int)(uncutsize.y / 2 * pady) + ResizeGrids[f].startpadding.bottom);
                }
            }
            // A main controller first runs EscapeCheck on every non-main UIUpgrader in the scene,
            // then on itself.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (maincontroller)
                {
                    UIUpgrader[] find_controllers = GameObject.FindObjectsOfType<UIUpgrader>();
                    for (int f = 0; f < find_controllers.Length; f++)
                    {
                        if (!find_controllers[f].maincontroller)
                        {
                            find_controllers[f].EscapeCheck();
                        }
                    }
                }
                EscapeCheck();
            }
            if (swipped > 0)
            {
                // Recomputed each frame, so resizing the canvas mid-swipe retargets the edge.
                width = canvas.pixelRect.width / canvas.scaleFactor;
                if (LastScreen.anchoredPosition.x < width)
                {
                    float tdif = width - LastScreen.anchoredPosition.x;
                    // The step shrinks as the remaining distance shrinks but never below minswipe:
                    // SwipeSpeed 5 with 400 left moves 2000 units per second.
                    LastScreen.anchoredPosition += new Vector2(SwipeSpeed * (tdif > minswipe ? tdif : minswipe) * Time.deltaTime, 0);
                }
                else if (LastScreen.anchoredPosition.x != width)
                {
                    // Once past the edge, the screen is snapped to exactly width, counted as
                    // arrived and hidden.
                    LastScreen.anchoredPosition = new Vector2(width, LastScreen.anchoredPosition.y);
                    swipped--;
                    LastScreen.gameObject.SetActive(false);
                }
                if (NextScreen.anchoredPosition.x < 0)
                {
                    float tdif = -NextScreen.anchoredPosition.x;
                    NextScreen.anchoredPosition += new Vector2((tdif > minswipe ? tdif : minswipe) * Time.deltaTime * SwipeSpeed, 0);
                }
                else if (NextScreen.anchoredPosition.x != 0)
                {
                    // On arrival, NextScreen runs and clears the finish callback, snaps to 0 and
                    // shows its back child again.
                    swipped--;
                    if (onfinishanim != null)
                    {
                        onfinishanim.Invoke();
                        onfinishanim = null;

                    }
                    NextScreen.anchoredPosition = new Vector2(0, NextScreen.anchoredPosition.y);
                    if (NextScreen.transform.FindChild("back") != null)
                    {
                        NextScreen.transform.FindChild("back").gameObject.SetActive(true);
                    }
                }
            }
            if (targslide != null)
            {
                // Keeps moving the slide target between SliderUp and SliderReset.
                targslide.anchoredPosition += new Vector2(sliderdir, 0);
            }
        }	
	}
    /// <summary>
    /// Clicks every escape button, whether active or not; the main controller first forwards the
    /// call to every non-main controller.
    /// </summary>
    public void EscapeAuto()
    {
        if (maincontroller)
        {
            UIUpgrader[] find_controllers = GameObject.FindObjectsOfType<UIUpgrader>();
            for (int f = 0; f < find_controllers.Length; f++)
            {
                if (!find_controllers[f].maincontroller)
                {
                    find_controllers[f].EscapeAuto();
                }
            }
        }

        for (int f = 0; f < EscapeEvents.Length; f++)
        {
            EscapeEvents[f].target_button.onClick.Invoke();
        }
    }


    public void EscapeCheck()
    {


        // Nothing happens during a swipe or while a blocking object is visible. Otherwise the
        // first active escape button is clicked, and the loop stops unless that entry is
        // nobrakable.
        if (swipped > 0)
        {
            return;
        }
        for (int f = 0; f < BlockEscapeOBjects.Length; f++)
        {
            if (BlockEscapeOBjects[f].gameObject.activeInHierarchy)
            {
                return;
            }
        }
        for (int f = 0; f < EscapeEvents.Length; f++)
        {
            if (EscapeEvents[f].target_button.gameObject.activeInHierarchy)
            {
                EscapeEvents[f].target_button.onClick.Invoke();
                if (!EscapeEvents[f].nobrakable)
                {
                    break;
                }
            }
        }

    }

    /// <summary>
    /// The graffics of group j pair by index with its toggles, and a toggle that is on hides its
    /// image with alpha 0.
    /// </summary>
    public void ToggleGroupUpdate(int j)
    {
        for (int f = 0; f < TogGroups[j].toggles.Length; f++)
        {
            Color gg = TogGroups[j].graffics[f].color;
            TogGroups[j].graffics[f].color = new Color(gg.r, gg.g, gg.b, TogGroups[j].toggles[f].isOn ? 0f : 255f);
        }
    }

    /// <summary>
    /// Places NextScreen one width to the left and LastScreen at 0, activates both and hides
    /// NextScreen's back child; Update then animates them until swipped reaches 0.
    /// </summary>
    public void SwipeScreens()
    {
        width = canvas.pixelRect.width / canvas.scaleFactor;
        NextScreen.anchoredPosition = new Vector2(-width, NextScreen.anchoredPosition.y);
        LastScreen.anchoredPosition = new Vector2(0, LastScreen.anchoredPosition.y);
        NextScreen.gameObject.SetActive(true);
        if(NextScreen.transform.FindChild("back") != null)
        {
            NextScreen.transform.FindChild("back").gameObject.SetActive(false);
        }
        LastScreen.gameObject.SetActive(true);
        swipped = 2;

    }
    public void SwipeFromLast(RectTransform newobj)
    {
        // Asking for the current screen again does nothing; otherwise the current screen becomes
        // the outgoing one, or DefaultScreen if there is none yet.
        if (NextScreen != newobj) {

            if (NextScreen != null)
            {
                LastScreen = NextScreen;
            }
            else
            {
                LastScreen = DefaultScreen;
            }
            NextScreen = newobj;
            SwipeScreens();
        }
    }
    public void SwipeToLast()
    {
        // Swaps the two screens, so the previous screen slides in again from the left.
        RectTransform vv = NextScreen;
        NextScreen = LastScreen;
        LastScreen = vv;
        SwipeScreens();
    }

    public void SetLastScreen(RectTransform obj)
    {
        // The replaced screen is deactivated before the reference changes.
        if (LastScreen != null)
        {
            LastScreen.gameObject.SetActive(false);
        }
        LastScreen = obj;
    }
    public void SetNextScreen(RectTransform obj)
    {
        if (NextScreen != null)
        {
            NextScreen.gameObject.SetActive(false);
        }
        NextScreen = obj;

    }

    public void SetSliderDir(int dir)
    {
        sliderdir = dir;

    }
    public void SliderUp(RectTransform targ)
    {
        targslide = targ;

    }
    public void SliderReset()
    {
        targslide = null;
    }

    public enum autosp { horizontal, vertical, none, auto}
    public enum gridsizeaxis { horizontal, vertical, all }
}
