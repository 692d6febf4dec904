/*
 * Runs a Photon race cycle. A start timestamp travels in the room property "val", and each client
 * measures elapsed time against PhotonNetwork.time. On the host-side view the countdown lasts
 * maxtime seconds and then calls RaceBegin. The winning client publishes a new timestamp and
 * broadcasts RaceFinish by RPC, which drives the result screen and map restart in Update.
 * racebegan is true during the countdown and false while racing. raceUIs is used by index: 0
 * countdown, 1 fading message, 2 player count, 3 name list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class raceController : Photon.MonoBehaviour
{

	public string curplayers;
	public string curspectators;
	public float animatespeed;

	public Text[] raceUIs;

	public float racingtimemain;
	/// <summary>
	/// Start timestamp in PhotonNetwork.time seconds; racetimer2 holds the seconds elapsed since
	/// it.
	/// </summary>
	double racetimer;
	double racetimer2;

	bool thisWinner;
	int WinnerBP;

	public bool racebegan;

	gameManager gm;

	double maxtime = 30; //сколько длится раса
	float localresettimer = -1; //фейковый таймер для локальной перезагрузки карты, а не через префаб
	/// <summary>
	/// One-shot flag, so spectator view shows "Race started!" only once per component lifetime.
	/// </summary>
	int racestartedwinact = 1;

	float updtaeinfotimer = 1;

	void Start ()
	{
		gm = FindObjectOfType<gameManager> ();
		racebegan = Globals.isRace;
		//локальная автоаткивация старта гонки у зрителей
		if (Globals.isRace && Globals.isMP_SpectatorView) {
			Time.timeScale = 1;
		}

	}

	public void OnPhotonCustomRoomPropertiesChanged (ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{

		if (Globals.isRace) {
			if (propertiesThatChanged.ContainsKey ("val")) {

				// The value is always written with PhotonNetwork.time.ToString() in this class, so
				// it is parsed back as a double.
				racetimer = double.Parse (propertiesThatChanged ["val"].ToString ());

			}
		}

	}

	void Update ()
	{
		//локальная автоаткивация инфо о гонке у зрителей
		if (Globals.isRace)
		    if ((raceUIs[2] != null) && (!raceUIs[2].gameObject.activeInHierarchy)) {
			raceUIs[2].gameObject.SetActive (true);
			 
		}

		//локальная автоаткивация обратного отсчёта во время готовности
		if (Globals.isRace && Globals.isMP_SpectatorHost && racebegan)
		    if ((raceUIs[0] != null) && (!raceUIs[0].gameObject.activeInHierarchy)) {
			raceUIs[0].gameObject.SetActive (true);
			raceUIs[0].transform.parent.gameObject.SetActive (true);

		}

		if (Globals.isRace) {

			//локальная деактиация после 2 секунд текста старта для зрителей
			if (Globals.isMP_SpectatorView && (racestartedwinact > 0) &&
				(raceUIs[1] != null) && (!raceUIs[1].gameObject.activeInHierarchy)) {
				gm.startText.SetActive(false);
				raceUIs[1].gameObject.SetActive (true);
				raceUIs[1].text = "Race started!";
				raceUIs[1].color = new Color(raceUIs[1].color.r,raceUIs[1].color.g,raceUIs[1].color.b,1);
				racestartedwinact = 0;
			}

			//локальный update списка участников
			if(PhotonNetwork.room!=null)
			if (raceUIs[2] != null) {
				
				//каждую секунду
				updtaeinfotimer+=Time.deltaTime;
				if(updtaeinfotimer>1){
					string[] playerNames = new string[0];
					if (curplayers.Length > 0)
						playerNames = curplayers.Split ('~');
					string[] spectatorNames = new string[0];
					if (curspectators.Length > 0) {
						spectatorNames = curspectators.Split ('~');
					}
					int countn = playerNames.Length + spectatorNames.Length;
					raceUIs[2].text = "Players: " + countn;

					// Every name ends with a newline, so splitting gives one extra empty entry.
					// For 2 players and 1 spectator the list is rebuilt unless the text splits
					// into 4 parts.
					if (raceUIs [3].text.Split ('\n').Length != (countn + 1)) {
						raceUIs [3].text = string.Empty;
						for (int i = 0; i < playerNames.Length; i++)
							raceUIs[3].text += playerNames [i] + "\n";
						for (int i = 0; i < spectatorNames.Length; i++)
							raceUIs[3].text += spectatorNames [i] + " (spectator)\n";
					}

					// The timer resets only once some name is known, so with both strings empty
					// the count refreshes every frame.
					if (curplayers.Length > 0 || curspectators.Length > 0) {
						updtaeinfotimer = 0;
					}
				}

			}
				
			// CheaterInform sets this to 1.1, so the map restarts about a tenth of a second later;
			// -1 turns it off.
			if (localresettimer > 0 && Globals.isMP_SpectatorHost) {
				localresettimer -= Time.deltaTime;
				if (localresettimer < 1) {
					gm.gameRestart ();
					localresettimer = -1;
				}
			}

			// RaceFinish sets this to 1.1. Once it falls below 1, the results are shown once and
			// it is parked at -1.
			if (Globals.raceresettime > 0 && Globals.isMP_SpectatorHost &&
								(raceUIs[0] != null)) {
				Time.timeScale = 1;
				Globals.raceresettime -= Time.deltaTime;
                if (Globals.raceresettime < 1) {
                    //show results
                    raceUIs [0].gameObject.SetActive (true);
                    raceUIs [0].transform.parent.gameObject.SetActive (true);
                    raceUIs [1].gameObject.SetActive (true);
                    raceUIs [1].transform.parent.gameObject.SetActive (true);
                    raceUIs[1].color = new Color(raceUIs[1].color.r,raceUIs[1].color.g,raceUIs[1].color.b,1);
                    // WinnerBP is -1 when the lone-player branch below declared the winner, so no
                    // points are shown.
                    if (thisWinner) {
                        if (WinnerBP > 0)
                            raceUIs [1].text = "You win!!!\nTime: " + Globals.raceWTime + "\nYou earned: " + WinnerBP + " BP";
                        else
                            raceUIs [1].text = "You win!\nEveryone left the map.";
                    } else
                        raceUIs [1].text = Globals.raceWName + " wins!!!\nTime: " + Globals.raceWTime;
                    gm.startText.SetActive(false);
                    //load map
                    if (gm.playerLocal != null) {
                        gm.gameRestart();

                    }
                    Globals.raceresettime = -1;
                }
			}
		}

		//локальная деактиация текста
		if (Globals.isRace && (raceUIs[1] != null) && raceUIs [1].gameObject.activeInHierarchy) {
			// Fades the alpha by animatespeed per second; at or below 0.3 the text and its parent
			// are hidden.
			if (raceUIs [1].color.a > 0.3f) {
				raceUIs [1].color -= new Color (0, 0, 0, Time.deltaTime * animatespeed);
			} else {
				raceUIs[1].gameObject.SetActive (false);
				raceUIs [1].transform.parent.gameObject.SetActive (false);
			}
		}

		//часы для гонщиков
		if (Globals.isMP_SpectatorHost) {
			if (racebegan) {
				racingtimemain = 0;
				if (PhotonNetwork.room != null) {
					racetimer2 = PhotonNetwork.time - racetimer;
					//UI Text
					if (raceUIs [0] != null){
                         // The freeze and the bare number apply only in the last 5 seconds, and
                         // only with more than one player.
                         bool lastSeconds = maxtime - racetimer2 < 5 && PhotonNetwork.playerList.Length > 1;   

						RaceReady (lastSeconds);
					// With maxtime 30 and 27.3 s elapsed, 2.7 s remain and the text is "3". At 20
					// s elapsed it reads "Race starts in: 10", and under 0.2 s left it reads
					// "START".
					raceUIs [0].text =  ( lastSeconds ? string.Empty : "Race starts in: " ) + ((maxtime - racetimer2 < 0.2 && lastSeconds) ? "START" : System.Math.Ceiling (maxtime - racetimer2).ToString ());
                    }


					if (racetimer2 > maxtime) {	
						// More than one second past the deadline, obmanka changes mode instead.
						if (racetimer2 - maxtime > 1) {
							if (Globals.isMP_SpectatorHost)
								FindObjectOfType<obmanka> ().changeMode ();
						} else {
							if(PhotonNetwork.playerList.Length>1)
							RaceBegin ();
							else{
								// When the player is alone, the start is reset to now and
								// republished, so the countdown restarts on every client.
								racetimer = PhotonNetwork.time;
								//защита от быстрого старта при одном игроке
								if (PhotonNetwork.room != null)
								{

									ExitGames.Client.Photon.Hashtable _ht = new ExitGames.Client.Photon.Hashtable();
									// The map value is the scene name, ":", raceMap, plus
									// "private:" and the password when one is set; RaceWinnerSet
									// uses the same format.
									_ht.Add("map", Globals.isRace ? (SceneManager.GetActiveScene().name + ":" + Globals.raceMap + (Globals.racePass.Length>0?"private:"+Globals.racePass:string.Empty)) : SceneManager.GetActiveScene().name);
									_ht.Add("val", PhotonNetwork.time.ToString());
									Room _currentRoom = PhotonNetwork.room;
									_currentRoom.SetCustomProperties(_ht);
								}
							}
						}
					}
				}
			} else {
				if (Globals.isRace) {
					// A single entry in the player list is declared winner with BP -1, which ends
					// the race for the room.
					if (curplayers.Split ('~').Length == 1) {
						RaceWinnerSet (curplayers.Split ('~') [0], Globals.Time.ToString (), -1);
					}
					// Seconds spent racing: time elapsed since the start stamp, minus the
					// countdown.
					racingtimemain = (float)(PhotonNetwork.time - racetimer - maxtime);
				}

			}
		}



	}

	/// <summary>
	/// When v is true (the last seconds), this clears overlays, puts the local player back at its
	/// start pose, switches to layout 1 and freezes time. Otherwise time resumes, with layout 0
	/// while the message shows and 2 when it does not.
	/// </summary>
	void RaceReady (bool v)
	{
		if (v) {
            if (gm.deadScreen.activeInHierarchy) {
                gm.deadScreen.SetActive (false);
            }

			if ( (raceUIs [4] != null) && raceUIs[4].gameObject.activeInHierarchy) {
				raceUIs[4].gameObject.SetActive (false);
			}
			if ((raceUIs[1] != null) && raceUIs[1].gameObject.activeInHierarchy) {
				raceUIs[1].gameObject.SetActive (false);
				raceUIs[1].transform.parent.gameObject.SetActive (false);
			}
			if(gm.playerLocal!=null){
				gm.playerLocal.transform.position = gm.playerStartPos;
				gm.playerLocal.transform.rotation = gm.playerStartRot;
			}
			SetRaceLayout (1);
			//nolive
			if (Time.timeScale > 0) {
				Time.timeScale = 0;
			}
		} else {
			if (Time.timeScale == 0) {
				Time.timeScale = 1;
			}	
			SetRaceLayout (raceUIs[1].gameObject.activeInHierarchy?0:2);

		}
	}

	 /// <summary>
	 /// G is the grandparent of the countdown text. Types 0 and 1 turn on only the child with that
	 /// index and set minHeight to 100 or 150. Any other type leaves the children as they are and
	 /// sets 50.
	 /// </summary>
	 void SetRaceLayout(int type)
	{

			GameObject G = raceUIs [0].transform.parent.parent.gameObject;
			if (type == 0 || type == 1) {
				for (int i = 0; i < G.transform.childCount; i++) {	
					G.transform.GetChild (i).gameObject.SetActive (i == type);		
				}	
				G.GetComponent<LayoutElement>().minHeight = 100+50*type;
			} else
				G.GetComponent<LayoutElement>().minHeight = 50;


	}


	/// <summary>
	/// Setting racebegan to false stops the countdown branch in Update; the countdown and message
	/// UI are hidden and the map restarts.
	/// </summary>
	void RaceBegin ()
	{
		racebegan = false;
		thisWinner = false;

		raceUIs [0].gameObject.SetActive (false);
		raceUIs [0].transform.parent.gameObject.SetActive (false);
		raceUIs [1].gameObject.SetActive (false);
		raceUIs [1].transform.parent.gameObject.SetActive (false);
		raceUIs [4].gameObject.SetActive (false);

        SetRaceLayout (2);

		gm.gameRestart ();
	}

	/// <summary>
	/// Shows a full-opacity message, "Unreal time" for type 0 and "Wait for start" for any other
	/// type, then schedules a local restart.
	/// </summary>
	public void CheaterInform (int inftype)
	{
		raceUIs[1].gameObject.SetActive (true);
		raceUIs[1].transform.parent.gameObject.SetActive (true);
		raceUIs[1].color = new Color(raceUIs[1].color.r,raceUIs[1].color.g,raceUIs[1].color.b,1);
		if (inftype == 0) {
			raceUIs [1].text = "Unreal time, try again!";
		} else {
			raceUIs[1].text = "Wait for start!";
		}


		localresettimer = 1.1f;

	}

	/// <summary>
	/// Points are credited only when BP is positive. The new "val" reaches every client through
	/// OnPhotonCustomRoomPropertiesChanged and restarts their countdown.
	/// </summary>
	public void RaceWinnerSet (string winnername, string winnertime, int BP)
	{
		//появляется только на 1 клиенте
		thisWinner = true;
		WinnerBP = BP;
		if (BP > 0)
			Globals.receivePoints(BP);
		racetimer = PhotonNetwork.time;

		//переход всех игроков игры на новую карту
		ExitGames.Client.Photon.Hashtable _ht = new ExitGames.Client.Photon.Hashtable();
		_ht.Add("map", Globals.isRace?( SceneManager.GetActiveScene().name + ":" + Globals.raceMap + (Globals.racePass.Length>0?"private:"+Globals.racePass:string.Empty)) : SceneManager.GetActiveScene().name);
		_ht.Add("val", PhotonNetwork.time.ToString());
		Room _currentRoom = PhotonNetwork.room;
		_currentRoom.SetCustomProperties(_ht);

		GetComponent<PhotonView>().RPC ("RaceFinish", PhotonTargets.All,winnername,winnertime);

	}

	/// <summary>
	/// Runs on every client. It stores the winner for the results text, starts the 1.1 s result
	/// delay and returns to the countdown phase. Spectator-view clients also call sendExit, then
	/// changeMode, on obmanka2.
	/// </summary>
	[PunRPC]
	public void RaceFinish (string winnername, string winnertime)
	{
		Globals.raceWName = winnername;
		Globals.raceWTime = winnertime;
		Globals.raceresettime = 1.1f;
		racebegan = true;
		if (Globals.isMP_SpectatorView) {
			FindObjectOfType<obmanka2> ().sendExit ();
			FindObjectOfType<obmanka2> ().changeMode ();
		}
			

	}


}
