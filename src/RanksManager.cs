/*
 * Shows the player's rank icon and progress text every frame from the stored "rank" value. The
 * tier comes from Globals.getRang and is cached in curr, which GetCurCrucials reads later.
 */
using UnityEngine;
using UnityEngine.UI;

public class RanksManager : MonoBehaviour {

    public Image _rankUI; // Где храним картинку ранга
    public Sprite[] ranks_img;
	public int[] rang_crucials;
    //ранги из настроек игры, применятеся при запуске игры

    public Text rang_text;
	int curr;

    public void Update()
    {
        // проверяем ранг
        if (!PlayerPrefs.HasKey ("rank"))  PlayerPrefs.SetInt("rank", 0);

        _rankUI.sprite = rank_img(PlayerPrefs.GetInt("rank"));
    }

    public Sprite rank_img(int rank)
    {
			curr = Globals.getRang(rank);
        // Past the top tier only the rank is shown; otherwise the text is the rank, a slash and
        // the next tier's border, for example "120/200".
        rang_text.text = formate_count(rank.ToString(), 1) + (curr < Globals.rang_borders.Length - 1 ? "/" + formate_count(Globals.rang_borders[curr + 1].ToString(), 1) : string.Empty);
        return ranks_img[curr];
    }

	/// <summary>
	/// Uses curr from the last rank_img call. With rang_crucials {0,3,6} and curr 4 it returns 2,
	/// and it returns 1 when no entry matches.
	/// </summary>
	public int GetCurCrucials(){
		int curcr = 1;
		for (int i = 0; i < rang_crucials.Length; i++) {
			if (curr >= rang_crucials [i]) {
				curcr = i + 1;
			}
		}

		return curcr;
	}

    public string formate_count(string val, int roundto)
    {
        string val_final = val;
        
        return val_final;
    }


}
