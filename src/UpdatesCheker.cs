/*
 * Shows the update message once, when the first "Versions" value from the ExcelParser is greater
 * than curVersion.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UpdatesCheker : MonoBehaviour {

    public int curVersion;
    public GameObject message;

    public Text messageconection;

    private ExcelParser EP;

    private bool check = false;

    // Use this for initialization
    void Start()
    {
        messageconection.text = "GO Bhop";
    }

    // Update is called once per frame
    void Update()
    {
        if (EP == null)
        {
            EP = FindObjectOfType<ExcelParser>();
        }

        // Waits until the parser reports readstate; check makes sure the comparison runs only
        // once.
        if (EP.readstate && !check)
        {
            // int.Parse throws if the cell does not hold an integer.
            int parscheck = int.Parse(EP.GetValueByKey("Versions", 0));

            if (parscheck > curVersion)
                message.SetActive(true);

            check = true;
        }
    }
}
