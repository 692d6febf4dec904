/*
 * Holds game-wide state as static fields shared by other scripts, and mirrors the point balance
 * and four case counters to PlayerPrefs. Start writes defaults for missing PlayerPrefs keys, then
 * loads the stored values into the ObscuredInt fields, so it must run before any receive or spend
 * call reads them. Each receive and spend method changes the in-memory value first, writes it back
 * under the same key and saves at once, so the stored copy follows every change. getRang maps a
 * score to an index into rang_borders.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Globals : MonoBehaviour
{
	public static bool haveInternet = true;
	public static bool dowloadingen = false;
    public static bool noAds = false;
	public static bool loggedIn = false;
	public static bool isSynced = false;
	public static int adCount = 0;
	public static string nickname = "playa";
	public static List<List<string>> sppointsconfigs = new List<List<string>>();
	public static int status_last = 0;
    
	public static int difficulty = 0;
	public static bool inGame = false;
	public static int lastRespawn = 0;
	public static float lastTime = 0;
	public static bool AutoR = false;
	public static int BS;
	public static string LastLevel;
	/// <summary>
	/// Ascending lower bounds of each rank; getRang depends on this ascending order.
	/// </summary>
	public static int[] rang_borders = new int[] { 0, 10, 40, 110, 220, 350, 500, 700, 900, 1200, 1600, 2500};

	public static bool ShowKnife;

	public static float Time;
	public static float raceresettime;
	public static bool Dead;//смерть
	public static bool Finish;//финиш
	public static bool Paused = false;//пауза
	//Безопасные переменные для щета
	public static ObscuredInt points;
	public static ObscuredInt CasesI_count;
	public static ObscuredInt CasesII_count;
	public static ObscuredInt CasesIII_count;
	public static ObscuredInt CasesIV_count;
	public static bool isOffline; //Говорит gObj о том, что текущая игра - оффлайн
	public static bool isRace; //Говорит gObj о том, что текущая игра - гонка
    public static bool isSurfMode; //Говорит gObj о том, что текущая игра - сёрф
    public static bool isSpeedrun; //Говорит о режиме спидран
	public static bool isMP_Shadows; //Отключает AutoDifficulty
	public static bool isMP_SpectatorHost; //Говорит о том, что мы хост-спектатор

	public static bool isMP_SpectatorView; //Включает в гонке режим просмотра (для тех, кто не в ВИП)
	public static string MP_SpectatorViewRoom = string.Empty; //Куда стучаться за просмотром, если мы zCore
	public static string MP_SpectatorViewMap = string.Empty; //Какую карту просматривать, если мы zCore

	public static string raceRoomName;
	public static string raceMap;
	public static string racePass;

	public static string raceWName;
	public static string raceWTime;

    /// <summary>
    /// Writes defaults only for keys not yet present: nickname "player", zero points and one case
    /// of each kind; existing saved values are left as they are.
    /// </summary>
    public static void Start()
    {
        if (!PlayerPrefs.HasKey("nickname"))
        {
            PlayerPrefs.SetString("nickname", "player");
        }
        if (!PlayerPrefs.HasKey("bpoints"))
        {
            PlayerPrefs.SetInt("bpoints", 0);
        }
        if (!PlayerPrefs.HasKey("CasesI_count"))
        {
            PlayerPrefs.SetInt("CasesI_count", 1);
        }
        if (!PlayerPrefs.HasKey("CasesII_count"))
        {
            PlayerPrefs.SetInt("CasesII_count", 1);
        }
        if (!PlayerPrefs.HasKey("CasesIII_count"))
        {
            PlayerPrefs.SetInt("CasesIII_count", 1);
        }
        if (!PlayerPrefs.HasKey("CasesIV_count"))
        {
            PlayerPrefs.SetInt("CasesIV_count", 1);
        }
		// A missing key reads as 0, so AutoR stays off unless the stored value is exactly 1.
		if (PlayerPrefs.GetInt("enableAutoR") == 1) {
			AutoR = true;
		} else {	
			AutoR = false;
		}
        points = PlayerPrefs.GetInt("bpoints");
        CasesI_count = PlayerPrefs.GetInt("CasesI_count");
        CasesII_count = PlayerPrefs.GetInt("CasesII_count");
        CasesIII_count = PlayerPrefs.GetInt("CasesIII_count");
        CasesIV_count = PlayerPrefs.GetInt("CasesIV_count");
		// Flushes any defaults written above to disk.
		PlayerPrefs.Save ();
    }

    public static void receivePoints(int summ)
    {
        print("BP: " + summ);
        points += summ;
        PlayerPrefs.SetInt("bpoints", points);
        PlayerPrefs.Save();
    }

    public static void spendPoints(int summ)
    {
        // The balance is not checked here, so the in-memory and stored value can drop below zero;
        // whether a spend is allowed is left to the caller.
        points -= summ;
        PlayerPrefs.SetInt("bpoints", points);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The four case tiers share this pattern, each using a PlayerPrefs key equal to its field
    /// name.
    /// </summary>
    public static void receiveCasesI(int quant)
    {
        CasesI_count += quant;
        PlayerPrefs.SetInt("CasesI_count", CasesI_count);
        PlayerPrefs.Save();
    }

    public static void spendCasesI(int quant)
    {
        CasesI_count -= quant;
        PlayerPrefs.SetInt("CasesI_count", CasesI_count);
        PlayerPrefs.Save();
    }

    public static void receiveCasesII(int quant)
    {
        CasesII_count += quant;
        PlayerPrefs.SetInt("CasesII_count", CasesII_count);
        PlayerPrefs.Save();
    }

    public static void spendCasesII(int quant)
    {
        CasesII_count -= quant;
        PlayerPrefs.SetInt("CasesII_count", CasesII_count);
        PlayerPrefs.Save();
    }

    public static void receiveCasesIII(int quant)
    {
        CasesIII_count += quant;
        PlayerPrefs.SetInt("CasesIII_count", CasesIII_count);
        PlayerPrefs.Save();
    }

    public static void spendCasesIII(int quant)
    {
        CasesIII_count -= quant;
        PlayerPrefs.SetInt("CasesIII_count", CasesIII_count);
        PlayerPrefs.Save();
    }

    public static void receiveCasesIV(int quant)
    {
        CasesIV_count += quant;
        PlayerPrefs.SetInt("CasesIV_count", CasesIV_count);
        PlayerPrefs.Save();
    }

    public static void spendCasesIV(int quant)
    {
        CasesIV_count -= quant;
        PlayerPrefs.SetInt("CasesIV_count", CasesIV_count);
        PlayerPrefs.Save();
    }
	/// <summary>
	/// Returns the index of the last border that is not above rank. For rank 50: 50 is not below 0,
	/// 10 or 40, but is below 110 at i=3, so the result is 2. A rank of 2500 or more never breaks
	/// and ends at index 11; a negative rank breaks at i=0 and gives -1.
	/// </summary>
	public static int getRang(int rank){
		int ret = 0;
		for(int i=0;i<rang_borders.Length;i++){
			if(rank < rang_borders[i]){
				ret = i-1;
				break;
			}else if(i==rang_borders.Length-1){
				ret = i;
			}
		}
		return ret;
	}
}
