/*
 * Sells four kinds of cases for the points held in Globals, each in bundles of 1, 5, 10 and 25.
 * Every buy method checks the balance, then either spends the points, grants the cases and shows
 * the success panel, or shows the not-enough panel. Both outcomes send an analytics event tagged
 * Success or Failed, and then call Start again to redraw the points label. The addCash methods add
 * points with no check.
 */
using UnityEngine;
using UnityEngine.UI;

public class shopManager : MonoBehaviour {

    public Text bpoints_text;

    public GameObject success_panel;
    public GameObject notenough_panel;

    /// <summary>
    /// Awake also fills the label, so it is correct before the first frame.
    /// </summary>
    void Awake()
    {
        bpoints_text.text = Globals.points.ToString();
    }
    
    // Use this for initialization
    public void Start () {
        bpoints_text.text = Globals.points.ToString();
    }

    /// <summary>
    /// Lets other code redraw the balance after changing Globals.points.
    /// </summary>
    public void syncMoneyCount()
    {
        print("obema");
        bpoints_text.text = Globals.points.ToString();
    }

    public void buyKnifeCases_1()
    {
        // The comparison is >=, so a balance of exactly 100 buys the case and leaves 0.
        if (Globals.points >= 100)
        {
            Globals.spendPoints(100);
            Globals.receiveCasesI(1);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyKnifeCases_1");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyKnifeCases_1");
        }
        // Start is called again only to redraw the balance label after either outcome.
        Start();
    }
    /// <summary>
    /// Knife bundle of 5 for 450, or 90 per case instead of 100.
    /// </summary>
    public void buyKnifeCases_5()
    {
        if (Globals.points >= 450)
        {
            Globals.spendPoints(450);
            Globals.receiveCasesI(5);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyKnifeCases_5");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyKnifeCases_5");
        }
        Start();
    }
    /// <summary>
    /// Knife bundle of 10 for 850, or 85 per case.
    /// </summary>
    public void buyKnifeCases_10()
    {
        if (Globals.points >= 850)
        {
            Globals.spendPoints(850);
            Globals.receiveCasesI(10);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyKnifeCases_10");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyKnifeCases_10");
        }
        Start();
    }
    /// <summary>
    /// Knife bundle of 25 for 2000, or 80 per case.
    /// </summary>
    public void buyKnifeCases_25()
    {
        if (Globals.points >= 2000)
        {
            Globals.spendPoints(2000);
            Globals.receiveCasesI(25);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyKnifeCases_25");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyKnifeCases_25");
        }
        Start();
    }



    /// <summary>
    /// Glove cases go through receiveCasesIII, at 200 for a single case.
    /// </summary>
    public void buyGloveCases_1()
    {
        if (Globals.points >= 200)
        {
            Globals.spendPoints(200);
            Globals.receiveCasesIII(1);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyGloveCases_1");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyGloveCases_1");
        }
        Start();
    }
    /// <summary>
    /// Glove bundle of 5 for 900, or 180 per case.
    /// </summary>
    public void buyGloveCases_5()
    {
        if (Globals.points >= 900)
        {
            Globals.spendPoints(900);
            Globals.receiveCasesIII(5);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyGloveCases_5");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyGloveCases_5");
        }
        Start();
    }
    /// <summary>
    /// Glove bundle of 10 for 1700, or 170 per case.
    /// </summary>
    public void buyGloveCases_10()
    {
        if (Globals.points >= 1700)
        {
            Globals.spendPoints(1700);
            Globals.receiveCasesIII(10);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyGloveCases_10");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyGloveCases_10");
        }
        Start();
    }

    /// <summary>
    /// Glove bundle of 25 for 4000, or 160 per case.
    /// </summary>
    public void buyGloveCases_25()
    {
        if (Globals.points >= 4000)
        {
            Globals.spendPoints(4000);
            Globals.receiveCasesIII(25);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyGloveCases_25");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyGloveCases_25");
        }
        Start();
    }



    /// <summary>
    /// Elite cases go through receiveCasesII, at 300 for a single case.
    /// </summary>
    public void buyEliteCases_1()
    {
        if (Globals.points >= 300)
        {
            Globals.spendPoints(300);
            Globals.receiveCasesII(1);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyEliteCases_1");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyEliteCases_1");
        }
        Start();
    }
    /// <summary>
    /// Elite bundle of 5 for 1350, or 270 per case.
    /// </summary>
    public void buyEliteCases_5()
    {
        if (Globals.points >= 1350)
        {
            Globals.spendPoints(1350);
            Globals.receiveCasesII(5);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyEliteCases_5");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyEliteCases_5");
        }
        Start();
    }
    /// <summary>
    /// Elite bundle of 10 for 2550, or 255 per case.
    /// </summary>
    public void buyEliteCases_10()
    {
        if (Globals.points >= 2550)
        {
            Globals.spendPoints(2550);
            Globals.receiveCasesII(10);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyEliteCases_10");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyEliteCases_10");
        }
        Start();
    }

    /// <summary>
    /// Elite bundle of 25 for 6000, or 240 per case.
    /// </summary>
    public void buyEliteCases_25()
    {
        if (Globals.points >= 6000)
        {
            Globals.spendPoints(6000);
            Globals.receiveCasesII(25);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyEliteCases_25");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyEliteCases_25");
        }
        Start();
    }


    /// <summary>
    /// Firearms cases go through receiveCasesIV, at 500 for a single case.
    /// </summary>
    public void buyFirearmsCases_1()
    {
        if (Globals.points >= 500)
        {
            Globals.spendPoints(500);
            Globals.receiveCasesIV(1);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyFirearmsCases_1");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyFirearmsCases_1");
        }
        Start();
    }
    /// <summary>
    /// Firearms bundle of 5 for 2250, or 450 per case.
    /// </summary>
    public void buyFirearmsCases_5()
    {
        if (Globals.points >= 2250)
        {
            Globals.spendPoints(2250);
            Globals.receiveCasesIV(5);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyFirearmsCases_5");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyFirearmsCases_5");
        }
        Start();
    }
    /// <summary>
    /// Firearms bundle of 10 for 4250, or 425 per case.
    /// </summary>
    public void buyFirearmsCases_10()
    {
        if (Globals.points >= 4250)
        {
            Globals.spendPoints(4250);
            Globals.receiveCasesIV(10);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyFirearmsCases_10");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyFirearmsCases_10");
        }
        Start();
    }

    /// <summary>
    /// Firearms bundle of 25 for 10000, or 400 per case.
    /// </summary>
    public void buyFirearmsCases_25()
    {
        if (Globals.points >= 10000)
        {
            Globals.spendPoints(10000);
            Globals.receiveCasesIV(25);
            success_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Success/buyFirearmsCases_25");
        }
        else
        {
            notenough_panel.SetActive(true);
            MetricaEventController.SendEventStat("Purchase/Failed/buyFirearmsCases_25");
        }
        Start();
    }






    /// <summary>
    /// Grants points with no balance check and no analytics event, then redraws the label.
    /// </summary>
    public void addCash_1000()
    {
        Globals.receivePoints(1000);
        Start();
    }

    public void addCash_5000()
    {
        Globals.receivePoints(5000);
        Start();
    }

    public void addCash_10000()
    {
        Globals.receivePoints(10000);
        Start();
    }

    public void addCash_25000()
    {
        Globals.receivePoints(25000);
        Start();
    }

}
