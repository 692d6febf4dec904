/*
 * Fetches the player's top score for each map from the Google Play Games leaderboards and stores
 * it in PlayerPrefs as a float under the map name plus "_sp", moving a percent label and slider as
 * it goes. Sync starts the walk from the index kept in lastchanged. Each score callback advances
 * that index and calls Synhronizate again, so maps are fetched one at a time in table order. When
 * the index passes the last row, progress resets, the object deactivates and the menu manager
 * refreshes its statistics. AutoDistruct sets a flag that makes the next step deactivate the
 * object instead of continuing.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.Events;
using UnityEngine.UI;
using GooglePlayGames;

public class Sunchronization : MonoBehaviour {

    public Text SyncValueText;
    public Slider SyncValueSlider;
    public UnityEvent errorfunc;

    private ILeaderboard highScoresBoard;
    private bool stop = false;
    /// <summary>
    /// Index of the next map row to fetch; it is kept between Sync calls, so a stopped sync resumes
    /// where it left off, and it goes back to 0 only when every row is done.
    /// </summary>
    private int lastchanged = 0;
    private ExcelParser excelpars;

    public void AutoDistruct()
    {
        stop = true;
    }

    public void Sync()
    {
        // The parser is looked up here, and Synhronizate and both callbacks read it, so Sync has
        // to run before any of them.
        excelpars = FindObjectOfType<ExcelParser>();

        stop = false;
        Synhronizate(lastchanged);
    }

    private void Synhronizate(int lastnum)
    {
        if (!stop)
        {
            if ((Social.localUser.authenticated) && (Globals.haveInternet))
            {
                int doneval = lastnum;

                // The "Map id" length is the row count; once doneval reaches it, every map has
                // been fetched.
                if (doneval < excelpars.GetLentghByKey("Map id"))
                {
                    PlayGamesPlatform.Instance.LoadScores(
                        excelpars.GetValueByKey("Map id", doneval),
                        GooglePlayGames.BasicApi.LeaderboardStart.TopScores,
                        1,
                        GooglePlayGames.BasicApi.LeaderboardCollection.Public,
                        GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
                        data => {

                            if (data.Valid)
                            {
                                // The raw score is divided by 1000, so a leaderboard value of
                                // 12345 is stored as 12.345.
                                PlayerPrefs.SetFloat(excelpars.GetValueByKey("Map", doneval) + "_sp", data.PlayerScore.value/1000.0f);
                            }

                            // doneval is the lambda's captured copy of the index; lastchanged
                            // mirrors it so a later Sync resumes from the next row.
                            doneval += 1;
                            lastchanged = doneval;

                            // The next map is loaded only if doneval times the per-map step
                            // reaches the shown percent. With 7 maps the step is 14.29. At doneval
                            // 4 the check is 57.14 >= 43, so it passes.
                            if (doneval * (1.0f/excelpars.GetLentghByKey("Map id") * 100) >= int.Parse(SyncValueText.text.Replace("%", string.Empty)))
                            {
                                // Rounds to a whole percent, e.g. 4 of 7 maps gives 57.14, shown
                                // as 57; the next check parses this label back, so it must stay
                                // digits followed by "%".
                                int p = Mathf.RoundToInt((float)doneval / (float)excelpars.GetLentghByKey("Map id") * 100);
                                SyncValueText.text = p + "%";
                                SyncValueSlider.value = p;

                                // The chain continues only from inside the callback; if the check
                                // above fails, fetching ends here with lastchanged saved.
                                Synhronizate(doneval);
                            }


                        }
                    );
                }
                else
                {
                    lastchanged = 0;

                    SyncValueText.text = "0%";
                    SyncValueSlider.value = 0;

                    gameObject.SetActive(false);

                    FindObjectOfType<menuManager>().UpdateStatRecords();
                    FindObjectOfType<menuManager>().setStatisticsType();
                }
            }
            else
            {
                // Reached when the user is not signed in or Globals reports no internet; the error
                // event fires before the object hides.
                errorfunc.Invoke();
                gameObject.SetActive(false);
            }
        } else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores localUserScore for the row before lastchanged, divided by 100 rather than 1000 (4500
    /// becomes 45), then updates the progress display and continues from lastchanged.
    /// </summary>
    void onLeaderboardLoadComplete(bool success)
    {
        Debug.Log("onLeaderboardLoadComplete: " + success);
        if (success)
        {
            long times = highScoresBoard.localUserScore.value;
            PlayerPrefs.SetFloat(excelpars.GetValueByKey("Map", (lastchanged - 1)) + "_sp", (times/100.0f));
            print("Score: " + times);
        }
        else
        {
            print("Error with: " + excelpars.GetValueByKey("Map", (lastchanged - 1)) + "_sp");
        }
        int p = Mathf.RoundToInt((float)lastchanged / (float)excelpars.GetLentghByKey("Map id") * 100);

        SyncValueText.text = p + "%";
        SyncValueSlider.value = p;

        Synhronizate(lastchanged);
    }
}
