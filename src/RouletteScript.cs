/*
 * Drives a prize wheel with an eight-hour cooldown measured against server time from ExcelParser.
 * startSpin records the spin time and sets a high speed, and Update slows the wheel each frame.
 * Once the wheel stops, a raycast at the center arrow finds the slot collider under it, and that
 * collider's parent name picks the prize. timeCheck runs every frame to enable the button or show
 * the remaining wait, treating "error" from GetServTime as no connection.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteScript : MonoBehaviour {
    public Button spin_btn, back_btn;
	public Text spin_waitTime;
    public RectTransform wheel_tr;
    public GameObject center_arrow;
    public BoxCollider2D[] meshcols;
    float rotationSpeed;
    bool isRotate;
	public shopManager shop_manager;
    ExcelParser EP;
    // Use this for initialization
    void Start () {
        EP = FindObjectOfType<ExcelParser>();
    }
    void timeCheck()
    {
        if(EP.GetServTime() != "error")
        {
            if (PlayerPrefs.HasKey("PlayTime"))
            {
                string clank = PlayerPrefs.GetString("PlayTime");
                System.DateTime clank_time = System.Convert.ToDateTime(clank);
                System.DateTime curr_time = System.Convert.ToDateTime(EP.GetServTime());
                // Example: a last spin at 10:00 and a server time of 15:30 give 5.5 hours, so the
                // button stays off and shows 02:30:00 left.
                if(curr_time.Subtract(clank_time).TotalHours >= 8)
                {
                    spin_btn.interactable = true;
                    spin_waitTime.text = "Spin";
                }
                else
                {
                    spin_btn.interactable = false;
                    spin_waitTime.text = System.Convert.ToString(clank_time.AddHours(8).Subtract(curr_time));
                }
            }
            else
            {
                spin_btn.interactable = true;
                spin_waitTime.text = "Spin";
            }
        }
        else
        {
            spin_btn.interactable = false;
            spin_waitTime.text = "No connection";
        }

    }
    // Update is called once per frame
    void Update () {
		for (int i = 0; i < meshcols.Length; i++) {
			// Colliders take their parent rect's size every frame, so hits match the slots as
			// drawn.
			meshcols [i].size =  meshcols [i].GetComponentInParent<RectTransform> ().rect.size;
		}
		timeCheck ();
		if (isRotate == true) {
			if (rotationSpeed > 0) {
				// The integer Range returns 2 to 19. Because the slowdown is per frame, not per
				// second, spin length depends on frame rate.
				rotationSpeed = rotationSpeed - Random.Range(2,20);
				wheel_tr.Rotate (0,0,rotationSpeed * Time.deltaTime);
			} else {
				// A zero direction tests only the arrow's own point.
				RaycastHit2D hit = Physics2D.Raycast(center_arrow.transform.position, Vector2.zero);
				if (hit.collider != null) 
				{
					isRotate = false;
					dropitem_id(hit.transform.parent.gameObject.name);
					timeCheck ();
					shop_manager.Start ();
					back_btn.interactable = true;
				}
				else 
				{
					// When the arrow sits between slots, the wheel gets a small push and keeps
					// turning until it lands on one.
					rotationSpeed = rotationSpeed + 40;
				} 
			}
		}
	}
	public void startSpin (){
		MetricaEventController.SendEventStat ("Buttons/Menu/RouleteSpin");
		rotationSpeed = 3333;
		isRotate = true;
		if(EP.GetServTime() != "error")
		{
			// Saves the server time, passed through DateTime, as the start of the cooldown.
			PlayerPrefs.SetString ("PlayTime", System.Convert.ToString (System.Convert.ToDateTime(EP.GetServTime ())));
			PlayerPrefs.Save ();
		}

	}
    public void closeSpin()
    {
        Destroy(gameObject);
    }

    void dropitem_id(string item_name)
    {
        print(item_name);
        switch (item_name)
        {
            case "roulette (1)":
                if(EP.GetServTime() != "error")
                {
                    spin_btn.interactable = true;
                    spin_waitTime.text = "Spin";
                    // Backdates the last spin by eight hours, so the next check already allows
                    // another spin.
                    PlayerPrefs.SetString ("PlayTime", System.Convert.ToString (System.Convert.ToDateTime(EP.GetServTime ()).AddHours(-8)));
                    PlayerPrefs.Save ();
                }
                else
                {
                    spin_btn.interactable = false;
                    spin_waitTime.text = "No connection";
                }
                break;
            case "roulette (2)":
				Globals.receivePoints (100);
                break;
            case "roulette (3)":
				Globals.receiveCasesI (1);
                break;
            case "roulette (4)":
				Globals.receiveCasesIII (1);
                break;
            case "roulette (5)":
				Globals.receivePoints (250);
                break;
            case "roulette (6)":
				Globals.receiveCasesI (2);
                break;
            case "roulette (7)":
				Globals.receiveCasesIII (2);
                break;
            case "roulette (8)":
				Globals.receivePoints (500);
                break;
            case "roulette (9)":
				Globals.receiveCasesI (3);
                break;
            case "roulette (10)":
				Globals.receiveCasesIII (3);
                break;
            default:
                break;
        }
    }
}
