using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Photon;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;

public class BHopController : Photon.MonoBehaviour
{

	public GameObject hands;
	public GameObject handsKnife;
	public GameObject handsBayonet;
	public GameObject handsButterfly;
	public GameObject handsKarambit;
	public GameObject handsGlock18;
	public GameObject handsUSP;
	public GameObject handsAK47;
	public GameObject handsM4A1;
	public GameObject handsAWP;
	public GameObject countFPS;

	public ChatNewGui chatManager;

	public Text wrUI;

	public Camera main_cam;
	public CharacterController player;
	public Rigidbody player2;

	public Text secondsText;
	public Text speedText;

	public Vector3 velocity;

	public float defSpeed = 4f;
	public float gravity = 15f;
	public float surfgravity = 20f;
	public float sensitivity = 3f; // Чувствительность
	public float sensitivitysurf = 1.5f; //Чувствительность во время серфинга
	private float baseAngle = 30f;

	//Надбавка в скорости
	public float bonusSpeed = 7f;
	//Множитель скорости для быстрого переключения (B,N)
	public float rotQ = 1f;

	public float speed = 6.0f;

	//Булевые переменные для проверки текущего состояния игры - пауза, жива, финиш
	private bool isStarted;

	//Переменные для определения скина игрока
	private int curr_charID;
	private int curr_invID;
	private int curr_invIDGloves;

	public SkinnedMeshRenderer knife_vis;

	public SkinnedMeshRenderer bayonet1_vis;
	public SkinnedMeshRenderer bayonet2_vis;

	public SkinnedMeshRenderer butterfly_vis;
	public SkinnedMeshRenderer karambit_vis;

	public SkinnedMeshRenderer glock18_vis1;
	public SkinnedMeshRenderer glock18_vis2;

	public SkinnedMeshRenderer usp_vis1;
	public SkinnedMeshRenderer usp_vis2;

	public SkinnedMeshRenderer ak47_vis1;
	public SkinnedMeshRenderer ak47_vis2;

	public SkinnedMeshRenderer m4a1_vis1;
	public SkinnedMeshRenderer m4a1_vis2;

	public SkinnedMeshRenderer awp_vis1;
	public SkinnedMeshRenderer awp_vis2;

	public Material[] mats;

	//Материалы оружия
	public Material[] knife_invset;

	//Материалы перчаток
	public Material[] gloves_invset;

	//Текстуры персонажей
	public Texture[] character_textures;

	public GameObject player_body;

	public GameObject startText;
	public GameObject blackScreen;
	public GameObject deadScreen;
	public GameObject pauseScreen;
	public GameObject finishScreen;
	public GameObject hit_splash;

	public Button respButton;


	private int touches;
	private int lastTouchId;
	private bool leftBtn;
	private bool rightBtn;
	private bool isJumping;

	private bool isTeleport;
	private Vector3 tpPos;
	private Quaternion tpRot;

	//UI для финиша
	public Text yourtimeUI;
	public Text besttimeUI;
	public Text rewardUI;

	//Булевые переменные для выбора управления - гироскоп, перемещение пальцем или кнопки
	private bool useGyro;

	private bool useButtons;
	public GameObject useButtons_panel;

	private bool useJoystick;
	public GameObject useJoystick_panel;

	//Азбука говна
	public AdMobManager admob_manager;

	//Камеры (для обзора местности в сессионной игре)
	public Camera playa_cam;
	public Camera playa_cam2;
	public AudioListener playa_audio;
	public AudioSource audio_source;

	//Аниматор от предыдущей версии
	public AnimationControlling[] AnimControls;
	public AnimationControlling AnimCont;

	//float для воспроизведения звуков шагов
	private float footstepTime;
	//Ну, собственно, звук, который воспроизводится каждые n шагов
	public AudioClip footsteps_def;

	//toucheReset - необходимо для сброса скорости после определенного кол-ва карт у игрока
	//касающихся плоскости, флаг playFootsteps отвечает за проигрывание звуков шагов
	private bool toucheReset;
	private bool playFootsteps;

	//Флаг, был ли уже проигран звук приземления
	private bool landedSound = true;

	//Аниматор игрока
	public Animator pl_anim;
	
	//Локальное время для сессионной игры, до этого момента был глобальным
	public float local_time;

	//Никнейм для меппл-игроков
	public TextMesh txt_nickname;

	//ОХРЕНЕННЫЙ ОБРАБОТЧИК RPC, через него мы синхронизируем различные действия
	//(анимация, звуки, шаги, прыжок) для других игроков
	public RPCHandler RPC_Handler;

	//Переменные, отвечающие за свойства скрипта (для какой игры он написан - для суржика или бигуди)
	public bool isSpeedrun;
	public bool isVibro;

	//Гироскоп должен заново инициализироваться при каждом запуске карты
	//Эти переменные хранят изначальное положение камеры и телефона, чтобы выдавать конечный ответ
	//на акселерометр
	private Quaternion initQuat;
	private float initPos;

	//Спрайт с иконкой ранга игрока
	public SpriteRenderer _rankUI;

	//Спрайт с иконкой каждого ранга игрока
	public Sprite[] ranks_img;

	private float hackTimer;
	private float lastChSpeed;

	public bool issurfing;
	public bool flying;
	private Vector3 lastpoint;
	public float surfspeed;
	public float surfcoef = 10f;
	public float syrfstartspeed;

	private bool useSlide = true;

	//Парсер для параметров сложности и коэффициентов
	public ExcelParser excelpars;

	//Доска рекордов
	ILeaderboard highScoresBoard;

	//индекс игрока, чтобы по нему его скины определять вроде
	int myviewid;

	//текущая карта
	private int curscene;

	//Кол-во смертей текущих на карте
	public int curdies;

	void Awake(){
		if (photonView.isMine) {
			// The timescale is set almost to zero instead of 0 so the scene stays frozen until the
			// first touch in LateUpdate sets it back to 1. The same value is used on death and
			// finish.
			Time.timeScale = 0.0000001f;

			if (GameObject.Find ("CanvasChat") != null && PlayerPrefs.GetInt ("enableChat") == 1) {
				this.chatManager = GameObject.Find ("CanvasChat").GetComponent (typeof(ChatNewGui)) as ChatNewGui;
			}
		}
	}

	void Start ()
	{

		//переменная ник, которая присвается игорку, который есть на карте
		this.txt_nickname.text = photonView.owner.NickName;

		//код для того, что бы заспавнить имя игрока в списке игроков в комнате
		if (this.gameObject.name == "playa_local") {
			FindObjectOfType<raceController> ().curplayers = this.txt_nickname.text + " (you)" + ((FindObjectOfType<raceController> ().curplayers.Length > 0) ? "~" : string.Empty) + FindObjectOfType<raceController> ().curplayers;
		} else {
			// curplayers is a "~"-separated list of nicknames; the local player is put in front
			// with a " (you)" suffix, and every other player is appended with a separator once the
			// list is not empty.
			FindObjectOfType<raceController> ().curplayers = FindObjectOfType<raceController> ().curplayers + ((FindObjectOfType<raceController> ().curplayers.Length > 0) ? "~" : string.Empty) + txt_nickname.text;
		}

		//код для того, что бы удалить имя игрока из списка наблюдателей если он заходит на карту 
		FindObjectOfType<raceController> ().curspectators = FindObjectOfType<raceController> ().curspectators.Replace ((FindObjectOfType<raceController> ().curspectators.IndexOf (this.txt_nickname.text) > 0 ? "~" : string.Empty) + this.txt_nickname.text, string.Empty);

		//Считывание переменной, сессионная игра или нет
		this.isSpeedrun = Globals.isSpeedrun;

		//Установка персональных настроек камеры и чувствительности, если эти действия не были проведены в сэтингах
		//(напрямую в бигуди)
		if (!(this.isSpeedrun))
		{
			// These defaults are replaced by the PlayerPrefs values below, so only gravity,
			// bonusSpeed and defSpeed differ between the two modes here.
			this.defSpeed = 4f;
			this.gravity = 15f;
			this.sensitivity = 3f;
			this.bonusSpeed = 7f;
			this.rotQ = 1f;
		}
		if ((this.isSpeedrun))
		{
			this.defSpeed = 4f;
			this.gravity = 12f;
			this.sensitivity = 3f;
			this.bonusSpeed = 1f;
			this.rotQ = 1f;
		}

		//Установка чувствтельности и поля обзора игрока из настроек
		this.sensitivity = PlayerPrefs.GetFloat ("sensitivity");
		this.main_cam.fieldOfView = PlayerPrefs.GetFloat ("fieldofview");

		this.baseAngle = PlayerPrefs.GetFloat ("cameratilt");
		this.main_cam.transform.localRotation = Quaternion.Euler (this.baseAngle, 0f, 0f);

		//Сброс гироскопа если есть
		this.resetGyro ();
	}

	public void SStart()
	{
		excelpars = FindObjectOfType<ExcelParser>();
		// Build indices 0–2 are skipped, so the first level scene maps to row 0 of the parameter
		// table used for points, minimum time and map id.
		curscene = SceneManager.GetActiveScene ().buildIndex - 3;
		this.isSpeedrun = Globals.isSpeedrun;
		this.player = base.gameObject.GetComponent<CharacterController>();
		player2 = base.gameObject.GetComponent<Rigidbody>();
		this.secondsText = GameObject.Find("SecondsText").GetComponent<Text>();
		this.speedText = GameObject.Find("SpeedText").GetComponent<Text>();

		if (this.photonView.isMine)
		{
			if (GameObject.Find("gameCanvas/hitSplash"))
			{
				this.hit_splash = GameObject.Find("gameCanvas/hitSplash");
				this.hit_splash.SetActive(false);
			}
			//Сбрасываем стороние переменные и ставим текущее время карты на 0
			Globals.Dead = false;
			Globals.Paused = false;
			if (!Globals.isRace)
			{
				Globals.Finish = false;
			}
			Input.multiTouchEnabled = true;

			//сбрасываем счетчик нажатий и присваиваем первому нажатию номер 0
			this.touches = 0;
			this.lastTouchId = 0;
			this.leftBtn = false;
			this.rightBtn = false;
			this.isJumping = false;

			//Сохраняем последнюю карту чтобы на неё вернуться после смерти или выигрыша
			Globals.LastLevel = SceneManager.GetActiveScene().name;

			//Установка чувствтельности и поля обзора игрока из настроек
			this.sensitivity = PlayerPrefs.GetFloat("sensitivity");
			this.main_cam.fieldOfView = PlayerPrefs.GetFloat("fieldofview");

			//Получение выбранного (активного) скина игрока из настроек
			this.curr_charID = PlayerPrefs.GetInt("SelectedCharacterId");
			this.curr_invID = PlayerPrefs.GetInt("curr_invID");
			this.curr_invIDGloves = PlayerPrefs.GetInt("curr_invIDGloves");

			//Установка анимации в соответствии со скином игрока
			if (PlayerPrefs.GetInt ("showHands") == 1) 
			{
				setSkinsIDs (this.curr_charID, this.curr_invID, this.curr_invIDGloves, true);
				if (Globals.isMP_SpectatorHost) {
					this.photonView.RPC ("RPC_SyncSkins", PhotonTargets.Others, this.curr_charID, this.curr_invID, this.curr_invIDGloves, false);
					this.photonView.RPC ("RPC_SyncRank", PhotonTargets.Others, PlayerPrefs.GetInt ("rank"));
				}
			} 
			else
			{
				this.hands.SetActive (false);
			}

			//Установка показа FPS
			this.countFPS.SetActive (PlayerPrefs.GetInt ("showFPS") == 1);
			if (PlayerPrefs.GetInt ("enableSound") == 1)
			{
				this.playFootsteps = true;
			} 
			else
			{
				this.playFootsteps = false;
			}
			if (PlayerPrefs.GetInt ("enableSpeed") == 1)
			{
				this.speedText.gameObject.SetActive(true);
			} 
			else
			{
				this.speedText.gameObject.SetActive(false);
			}
			if (PlayerPrefs.GetInt ("enableVibro") == 1) {
				this.isVibro = true;
			} else {
				this.isVibro = false;
			}

			//Запущено ли нажатие на (...) начать
			this.isStarted = false;
			this.startText.SetActive(true);

			if (PlayerPrefs.GetInt ("useSwipe") == 1) {
				this.useSlide = true;
			} else {
				this.useSlide = false;
			}

			//Применение настроек управления (гироскоп, кнопки, стик)
			if (PlayerPrefs.GetInt ("useGyro") == 1)
			{
				this.useGyro = true;
				Input.gyro.enabled = true;

				this.resetGyro();
			}
			else
			{
				this.useGyro = false;
				Input.gyro.enabled = false;
			}
			// If both "useButtons" and "useJoystick" are 1, the joystick wins because it is
			// checked last; if neither is set, neither input mode becomes active.
			if (PlayerPrefs.GetInt ("useButtons") == 1)
			{
				this.useButtons = true;
				this.useButtons_panel.SetActive(true);
				this.useJoystick = false;
				this.useJoystick_panel.SetActive(false);
			}
			if (PlayerPrefs.GetInt ("useJoystick") == 1)
			{
				this.useJoystick = true;
				this.useJoystick_panel.SetActive(true);
				this.useButtons = false;
				this.useButtons_panel.SetActive(false);
			}

			if (Globals.isMP_SpectatorHost) {
				Globals.status_last = 0;
			}

			// The view id is cached because every frame's SyncAnim call passes it so remote
			// clients can find this player's animator.
			myviewid = GetComponent<PhotonView>().viewID;

			// Runs on the main thread: Unity's API and the label may not be touched from another.
			wrupdate ();
		}
		this.speed = this.defSpeed;
		this.animOff();

		//Сброс обзора гироскопа
		this.resetGyro();
	}

	private void wrupdate(){
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.LoadScores (
				get_MapId(),
				LeaderboardStart.TopScores,
				1,
				LeaderboardCollection.Public,
				LeaderboardTimeSpan.AllTime,
				(LeaderboardScoreData data) => {
					// Leaderboard values are read back as milliseconds and divided by 1000 to show
					// seconds with two decimals, e.g. 12345 shows as "12.35". An empty board shows
					// "-.--".
					wrUI.text = data.Scores.Length > 0 ? "WR: " + (data.Scores[0].value/1000f).ToString("F") : "WR: -.--";
				});
		}
		else{
			wrUI.text = "WR: -.--";
		}
	}

	void onLeaderboardLoadComplete(bool success) {
		Debug.Log("onLeaderboardLoadComplete: " + success);

		if (success) {
			// This path divides by 100 while wrupdate divides by 1000, so the two displays of the
			// same score differ by a factor of ten.
			float highScore = highScoresBoard.scores[0].value / 100f;
			wrUI.text = "WR: " + highScore.ToString("F");

			print("Score: " + highScore);
		} else {
			wrUI.text = "WR: -.--";

			print("Error with: " + highScoresBoard.id);
		}
	}

	void Dead ()
	{
		if (photonView.isMine)
		{
			curdies++;
			Globals.Dead = true;

			if (this.isVibro) {
				Handheld.Vibrate ();
			}

			//Сброс гироскопа
			this.resetGyro();

			//Останавливаем время карты, счетчик времени останавливаем
			Time.timeScale = 0.0000001f;
			if (Globals.isMP_SpectatorHost) {
				Globals.status_last = 3;
				this.RPC_Handler.TimeStop (Globals.Time);
			}
			this.speed = this.defSpeed;
			this.animOff();

			//При смерти +1 к кол-ву смертей, для определения показывать ли рекламу или нет
			Globals.adCount ++;

			//Если нет встроенных покупок и есть 9 смертей или запросов на перезапуск, то необходимо показать
			//рекламу либо не показывать её вообще (если есть встроенные покупки), показываем ещё меньше, чем
			//на ММ
			if (!Globals.noAds && Globals.adCount >= 9 && Globals.haveInternet) {
				admob_manager.GameOver ();
				RPC_Handler.WantForShow ();
				Globals.adCount = 0;

				StartCoroutine ("blackScreen_Off");

			} else {
				this.deadScreen.SetActive (true);

				// The chat opens only if the pause screen was not up; when it was, the pause
				// screen is hidden instead so the two do not overlap.
				if (!this.pauseScreen.activeInHierarchy) {
					if(chatManager != null){chatManager.openChat();}
				} else {
					this.pauseScreen.SetActive (false);
				}
				if (Globals.AutoR) {
					StartCoroutine ("autoR");
				}
			}

		} 
	}

	IEnumerator autoR() {
		if (photonView.isMine) {
			// Because timeScale is near zero after death, this scaled wait still lasts a
			// noticeable amount of real time before the respawn button is pressed automatically.
			yield return new WaitForSeconds(0.0000000019f);
			this.respButton.onClick.Invoke ();
		}
	}

	IEnumerator blackScreen_Off() {
		if (photonView.isMine) {
			this.touches = 0;
			this.lastTouchId = 0;
			this.leftBtn = false;
			this.rightBtn = false;
			this.isJumping = false;
			this.blackScreen.SetActive (true);
			yield return new WaitForSeconds (0.00000019f);
			this.blackScreen.SetActive (false);
			this.deadScreen.SetActive (true);
			if (chatManager != null) {
				chatManager.openChat ();
			}
		}
	}

	IEnumerator hitSplash() {
		this.hit_splash.SetActive (true);
		yield return new WaitForSeconds (1f);
		this.hit_splash.SetActive (false);
	}

	void Finish ()
	{
		if (photonView.isMine)
		{
			//При конце карты подсчитываем время прохождения и награждаем игрока монетами + опыт
			//(управляется переменной isMP_MasterHost, чтобы не было накруток)
			if ((!Globals.isRace))
			{
				//Метрика для конца самой карты, если карта обычная, а не сессионная
				MetricaEventController.SendEventStat("Gameplay/" + SceneManager.GetActiveScene().name + "/Finish: " + Globals.Time.ToString());
				MetricaEventController.SendEventStat("Gameplay/" + SceneManager.GetActiveScene().name + "/Dead: " + curdies.ToString());
			}
			curdies = 0;

			//Булевая переменная, флаг конца карты
			Globals.Finish = true;
			//Включение UI конца карты
			if (!Globals.isRace)
			{
				this.finishScreen.SetActive (true);
			}

			// A run only counts when its time is strictly greater than the per-map "Min time"
			// value; a time equal to or below it gets no best time, no rank point, no points and
			// no leaderboard score.
			bool flag_cheats = Globals.Time > get_MinRecords(); //Античит карты
			
			if (!Globals.isRace)
			{
				//Проверка, является ли время текущей игры лучшем за всю историю (сохранение или затирание переменной, антифея)
				//Переменная SceneManager.GetActiveScene().name используется чтобы сохранить данные для
				//каждой отдельной карты
				if (flag_cheats)
				{
					// The saved best is replaced when the new time is lower; a stored 0 means no
					// best exists yet, which is why the second check below writes the time when
					// the key reads 0.
					if (PlayerPrefs.GetFloat(SceneManager.GetActiveScene().name + "_sp") > Globals.Time)
					{
						// The best time is rounded to two decimals before saving, e.g. 12.3456 is
						// stored as 12.35.
						PlayerPrefs.SetFloat(SceneManager.GetActiveScene().name + "_sp", (float)Math.Round(Globals.Time, 2));
						print("fuck you boy3 " + Globals.Time);
					}
					if (PlayerPrefs.GetFloat(SceneManager.GetActiveScene().name + "_sp") == 0)
					{
						PlayerPrefs.SetFloat(SceneManager.GetActiveScene().name + "_sp", (float)Math.Round(Globals.Time, 2));
						print("fuck you boy4 " + Globals.Time);
					}
					print(PlayerPrefs.GetFloat(SceneManager.GetActiveScene().name + "_sp"));
					
					
				} else {
					MetricaEventController.SendEventStat("Gameplay/" + SceneManager.GetActiveScene().name + "/Cheater: " + this.txt_nickname.text);
					MetricaEventController.SendEventStat("Gameplay/Events/Cheater: " + this.txt_nickname.text);
				}

				this.besttimeUI.text = PlayerPrefs.GetFloat(SceneManager.GetActiveScene().name + "_sp").ToString() + " s";
			}

			if (flag_cheats) {
				//Награждение монетами и добавление 1 к опыту
				if (Globals.isRace) {
					// In a race, the reward passed to the race controller is double the map's
					// points.
					FindObjectOfType<raceController>().RaceWinnerSet(this.txt_nickname.text, this.secondsText.text, rewardCount(Globals.Time) * 2);
				}
				else {
					PlayerPrefs.SetInt("rank", PlayerPrefs.GetInt("rank") + 1);
				}
			}
			if (Globals.isRace)
			{
				// In a race, CheaterInform is called with 1 whenever racebegan is true, whether or
				// not the time passed the check; with 0 only when the race has not begun and the
				// check failed.
				if (FindObjectOfType<raceController>().racebegan)
				{
					FindObjectOfType<raceController>().CheaterInform(1);
				}
				else if (!flag_cheats)
				{
					FindObjectOfType<raceController>().CheaterInform(0);
				}
			}
			//Остановка таймера, если не администратор сессии
			if ((!Globals.isRace))
			{
				//Обновление UI
				this.yourtimeUI.text = this.secondsText.text;
				if (flag_cheats) {
					rewardUI.text = rewardCount(Globals.Time).ToString();
					Globals.receivePoints(rewardCount(Globals.Time));

					// The leaderboard takes a long, so seconds are sent as milliseconds: 12.345 s
					// is reported as 12345.
					Social.ReportScore((long)(Globals.Time * 1000),get_MapId(), success => {
					});

				} else {
					rewardUI.text = "0";
					//Кик с сервера
					FindObjectOfType<obmanka>().cheatInforming();
				}


				Time.timeScale = 0.0000001f;
				if (Globals.isMP_SpectatorHost) {
					Globals.status_last = 4;
					this.RPC_Handler.TimeStop (Globals.Time);
				}
			}

			//Сохраняем результаты, подсчитанные сверху
			PlayerPrefs.Save ();
		}
		if ((!Globals.isRace))
		{
			this.speed = this.defSpeed;
			this.animOff();
		}
	}

	public void openRecords() {
		if (photonView.isMine) {

			MetricaEventController.SendEventStat("LeaderboardsMenu/Show/" + get_MapId());

			PlayGamesPlatform.Instance.ShowLeaderboardUI (get_MapId());
		}
	}

	int rewardCount(float time) {
		int mapCoef = set_MapCoef();

		return mapCoef;
	}

	public void SetSurfcoef(Slider val) {
		surfcoef = val.value;
		val.gameObject.GetComponentInChildren<Text> ().text = "SurfCoef: " + Math.Round(val.value, 2).ToString();
	}

	public void SetGravity(Slider val) {
		surfgravity = val.value;
		val.gameObject.GetComponentInChildren<Text> ().text = "Gravity: " + Math.Round(val.value, 1).ToString();
	}
	public void SetSensivity(Slider val) {
		sensitivitysurf = val.value;
		val.gameObject.GetComponentInChildren<Text> ().text = "Sensivity: " + Math.Round(val.value, 1).ToString();
	}

	/// <summary>
	/// Surfing hands movement to the Rigidbody and disables the CharacterController; leaving surf
	/// mode gives the CharacterController back and adds an upward kick of 5.2 unless the joystick
	/// is in use.
	/// </summary>
	public void SurfEnable(bool val) {
		player2.isKinematic = !val;
		player2.useGravity = val;
		player2.freezeRotation = val;
		player.enabled = !val;
		// The capsule centre mirrors the controller's centre height: the same y while surfing and
		// negated otherwise.
		player.GetComponent<CapsuleCollider> ().center = new Vector3 (0, player.GetComponent<CharacterController> ().center.y * ((val) ? 1 : -1), 0);

		if (!val) {
			if(!useJoystick)
				velocity.y = 5.2f;
			issurfing = false;
			flying = false;
		}

	}

	void OnCollisionEnter(Collision hit) {
		if (Globals.isSurfMode && photonView.isMine) {
			RaycastHit hit2;
			Ray ray = new Ray (transform.position, transform.forward);
			//ГОвнокод, если мы вылетаем за пределы сурфинга, мы не боимся рэбана на панельках сурфинга, которые глубоко
			//в земле, мы просто устанавливаем его значение КОСТЫЛОМ в false
			bool flag = true;
			if (Physics.Raycast (ray, out hit2, 2f)) {
				if (hit2.collider.gameObject.tag == "SurfPlanka") {
					flag = false;
				}
			}
			// flag is false when a SurfPlanka lies within 2 units straight ahead, so touching a
			// ramp while another ramp is directly in front does not switch into surf mode.
			if (hit.transform.gameObject.CompareTag ("SurfPlanka") && flag) {
				issurfing = true;
				this.SurfEnable (true);

			} else {
				issurfing = false;
				this.SurfEnable (false);
			}
			// Every collision resets accumulated surf speed and starts from the current speed,
			// raised to at least defSpeed so a slow entry does not surf below walking pace.
			surfspeed = 0;
			syrfstartspeed = speed;
			if (syrfstartspeed < defSpeed) {
				syrfstartspeed = defSpeed;
			}



			//Действия игрока, если он коснулся стены (гибнет)
			if ((hit.collider.CompareTag("Deadly") && !Globals.Dead))
			{
				this.Dead();
			}

			if (hit.collider.CompareTag("Finish"))
			{
				print(Globals.Finish);
			}

			//Действия игрока, если он коснулся конца карты (выигрывает)
			if ((hit.collider.CompareTag("Finish") && !Globals.Finish))
			{
				this.Finish();
			}
		}
	}

	void OnCollisionStay(Collision col) {
		if (Globals.isSurfMode && photonView.isMine) {
			if (issurfing) {
				flying = false;
			}
			float boost = 0;
			if (touches > 0) {
				// While a control is held, moving downhill between contacts adds surfcoef and
				// moving uphill subtracts 1, each scaled by bonusSpeed and frame time; with no
				// control held, surf speed does not change.
				if (lastpoint.y > col.contacts[0].point.y) {
					boost = surfcoef;
				}
				else if (lastpoint.y < col.contacts[0].point.y) {
					boost = -1;
				}
			}
			surfspeed += boost * bonusSpeed * Time.deltaTime;
			lastpoint = col.contacts[0].point;
		}
	}

	void OnCollisionExit() {
		if (Globals.isSurfMode && photonView.isMine && issurfing) {
			surfspeed = 0;
			flying = true;
		}
	}

	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		landedSound = false;

		if (photonView.isMine) {

			if (Globals.isSurfMode) {
				RaycastHit hit2;
				Ray ray = new Ray (transform.position, transform.forward);
				//ГОвнокод, если мы вылетаем за пределы сурфинга, мы не боимся рэбана на панельках сурфинга, которые глубоко
				//в земле, мы просто устанавливаем его значение КОСТЫЛОМ в false
				bool flag = true;
				if (Physics.Raycast (ray, out hit2, 2f)) {
					if (hit2.collider.gameObject.tag == "SurfPlanka") {
						flag = false;
					}
				}
				if (hit.transform.gameObject.CompareTag ("SurfPlanka") && flag) {
					issurfing = true;
					this.SurfEnable (true);

				} else if (this.player.isGrounded) {
					issurfing = false;
					this.SurfEnable (false);
				}
				surfspeed = 0;
				syrfstartspeed = speed;
			}

			//Действия игрока, если он коснулся стены (гибнет)
			if ((hit.collider.CompareTag("Deadly") && !Globals.Dead))
			{
				this.Dead();
			}

			//Действия игрока, если он коснулся конца карты (выигрывает)
			if ((hit.collider.CompareTag("Finish") && !Globals.Finish))
			{
				this.Finish();
			}

			//Действия игрока, если он коснулся телепорта
			if (hit.collider.CompareTag ("Teleport")) {
				tpHandler teles = hit.collider.gameObject.GetComponent (typeof(tpHandler)) as tpHandler;

				isTeleport = true;
				tpPos = teles.dest_point.position;
				tpRot = teles.dest_point.rotation;
			}

			//Действия игрока, если он находится на линии карты
			// (то есть, игрок больше не находится на наклонной плоскости и касается "линии" карты - объекта управления скинами игрока)
			//Сбрасывается текущая скорость на 80% для того, чтобы игрок не мог бесконечно комбинировать нажатия A и D, нажатие кнопки поворота
			//Происходит только если игрок касался только линии карты, и при взаимодействии с другими поверхностями переменная сбрасывается
			if (hit.normal.y < 0.25f && toucheReset)
			{
				//С помощью бустов скорости игрок может не падать на пол долгое время и скорость у него накапливается, когда он падает
				//на линию карты, код нижу сбрасывает скорость до базовой (4), но усиляет невероятно
				if (speed >= 5f) {
					print ("yee");
					// When landing on a steep surface (normal.y below 0.25) at a speed of 5 or
					// more, the speed keeps 80%, e.g. 10 becomes 8. toucheReset is then cleared,
					// so only one cut happens until the next grounded frame sets it again.
					this.speed = this.speed / 100f * 80f;
					toucheReset = false;
				} else {
					// Below 5 the speed drops straight to defSpeed rather than being scaled.
					this.speed = this.defSpeed;
				}
			}
		} 
	}

	public void AddTouch()
	{
		this.touches += 1;
	}

	public void DropTouch()
	{
		if (this.touches > 0)
		{
			this.touches -= 1;
		}
	}

	public void lastTouch(int i)
	{
		this.lastTouchId = i;
	}

	public void leftStrafeOn()
	{
		this.leftBtn = true;
	}

	public void rightStrafeOn()
	{
		this.rightBtn = true;
	}

	public void leftStrafeOff()
	{
		this.leftBtn = false;
	}

	public void rightStrafeOff()
	{
		this.rightBtn = false;
	}

	public void Slash()
	{
		print ("here it");
		RaycastHit hit2;
		Ray ray = new Ray (transform.position, transform.forward);
		if (Physics.Raycast (ray, out hit2, 2f)) {
			if (hit2.collider.gameObject.tag == "Player") {
				hit2.collider.GetComponent<PhotonView> ().RPC ("RPC_TakeItBoy", hit2.collider.GetComponent<PhotonView> ().owner);
				print (hit2.collider.GetComponent<PhotonView> ().owner.NickName);
			}
		}
	}

	void LateUpdate()
	{
		if (photonView.isMine) {
			if (!this.isStarted) 
			{
				this.resetGyro();
				if (Input.touchCount > 0) 
				{
					this.isStarted = true;
					this.startText.SetActive (false);
					Time.timeScale = 1f;
					if (Globals.isMP_SpectatorHost) {
						Globals.status_last = 1;
						this.RPC_Handler.TimeStart (Globals.Time);
					}
				} 
				else if (Application.platform == RuntimePlatform.WindowsEditor     ||
							Application.platform == RuntimePlatform.OSXEditor)
				{
					if (Input.GetMouseButtonDown (0)) {
						this.isStarted = true;
						this.startText.SetActive (false);
						Time.timeScale = 1f;
						if (Globals.isMP_SpectatorHost) {
							Globals.status_last = 1;
							this.RPC_Handler.TimeStart (Globals.Time);
						}
					}
				}
			}
			if (Input.GetKeyDown (KeyCode.A)) {
				this.leftStrafeOn ();
				this.lastTouch (1);
				this.AddTouch ();
			}
			if (Input.GetKeyUp (KeyCode.A)) {
				this.leftStrafeOff ();
				this.DropTouch ();
			}
			if (Input.GetKeyDown (KeyCode.D)) {
				this.rightStrafeOn ();
				this.lastTouch (2);
				this.AddTouch ();
			}
			if (Input.GetKeyUp (KeyCode.D)) {
				this.rightStrafeOff ();
				this.DropTouch ();
			}
			if (Input.GetKey (KeyCode.W)) {
				this.velocity.y = 0;
			}

			//Действия игрока, если они управля (к)иком
			if (this.useButtons)
			{
				//Если все кнопки отпущены, переменная с последним нажатием сбрасывается (0)
				if (this.touches == 0)
				{
					this.lastTouchId = 0;
				}
				// With one control held, the player turns toward the held side; with two, the
				// player turns toward the most recently pressed one. In both cases speed builds
				// only while off a ramp or in the air.
				if (this.touches == 1)
				{
					if (this.leftBtn)
					{
						this.player.transform.Rotate(0f, -Time.deltaTime * (60f * this.sensitivity * rotQ), 0f);
					}
					if (this.rightBtn)
					{
						this.player.transform.Rotate (0f, Time.deltaTime * (60f * this.sensitivity * rotQ), 0f);
					}
					if (!issurfing || flying) {
						this.speed = this.speed + this.bonusSpeed * Time.deltaTime;
						// Sensitivity is read back from PlayerPrefs every frame outside surfing,
						// because sensitivitysurf overwrites it while surfing.
						this.sensitivity = PlayerPrefs.GetFloat("sensitivity");
					} else {
						this.sensitivity = sensitivitysurf;
					}
				}
				if (this.touches == 2)
				{
					if (this.lastTouchId == 1)
					{
						this.player.transform.Rotate (0f, -Time.deltaTime * (60f * this.sensitivity * rotQ), 0f);
					}
					if (this.lastTouchId == 2)
					{
						this.player.transform.Rotate (0f, Time.deltaTime * (60f * this.sensitivity * rotQ), 0f);
					}
					if (!issurfing || flying) {
						this.speed = this.speed + this.bonusSpeed * Time.deltaTime;
						this.sensitivity = PlayerPrefs.GetFloat("sensitivity");
					} else {
						this.sensitivity = sensitivitysurf;
					}
				}
				if (this.player.isGrounded) {
					animOn();
					if (!issurfing) {
						// In button mode, the jump is automatic: each grounded frame off a ramp
						// sets upward velocity to 5.2.
						this.velocity.y = 5.2f;
					}
					//Если мы на плоскости то воспроизводим звук шагов
					if (!landedSound) {
						if (this.playFootsteps)
						{
							this.audio_source.PlayOneShot (footsteps_def);
						}
						landedSound = true;
					}
					toucheReset = true;
				} else {
					landedSound = false;
				}
			}

			//Действия игрока при управлении джойстиком
			if (this.useJoystick)
			{
				this.player.transform.Rotate(0f, CrossPlatformInputManager.GetAxis("Horizontal") * Time.deltaTime * (60f * this.sensitivity), 0f);

				if (CrossPlatformInputManager.GetAxis("Horizontal") != 0f)
				{
					if (!issurfing || flying) {
						// The speed gain from the joystick is scaled by the "JoySens" value from
						// row 0, parsed on every frame the stick is off centre. A value that
						// cannot be parsed as a number throws.
						this.speed = this.speed + this.bonusSpeed * Time.deltaTime * float.Parse(excelpars.GetValueByKey("JoySens",0));
					}
				}
				if (this.player.isGrounded) {
					animOn();
					if (this.isJumping && !issurfing)
					{
						this.velocity.y = 5.2f;
						this.footstepTime = 0f;
					}
					landedSound = true;
					toucheReset = true;
				} else {
					landedSound = false;
				}
				this.footstepTime += Time.deltaTime;
				if (landedSound && footstepTime > 0.6f){
					if (this.playFootsteps)
					{
						this.audio_source.PlayOneShot (footsteps_def);
					}
					this.footstepTime = 0f;
				}
			}

			// The teleport is applied here instead of in the collision callback, because a
			// CharacterController's position set during its own Move would be overwritten.
			if (this.isTeleport) {
				this.isTeleport = false;
				this.transform.SetPositionAndRotation (this.tpPos, this.tpRot);
			}

			//Этот участок отвечает за движение игрока (управляется он или наблюдается, ведь ведает он,
			//что творит:))
			if (issurfing && Globals.isSurfMode) {
				// While surfing, the global Physics.gravity is changed: gravity when airborne and
				// surfgravity on a ramp. This affects every Rigidbody in the scene.
				Physics.gravity = (flying) ? new Vector3 (0, -gravity, 0) : new Vector3 (0, -surfgravity, 0);
				if (!flying) {
					// On a ramp, speed eases toward the entry speed plus the surf bonus at a rate
					// of 2 × bonusSpeed per second instead of jumping to it.
					this.speed = Mathf.Lerp (speed, syrfstartspeed +  surfspeed, Time.deltaTime * bonusSpeed * 2);
				}
				Vector3 nextPos = this.transform.TransformDirection (Vector3.forward) * this.speed;
				player2.velocity = new Vector3 (nextPos.x, player2.velocity.y, nextPos.z);
			} else {
				Vector3 nextPos = this.transform.TransformDirection (Vector3.forward) * this.speed;
				this.velocity.z = nextPos.z;
				this.velocity.x = nextPos.x;
				this.velocity.y -= this.gravity * Time.deltaTime;
				this.player.Move (this.velocity * Time.deltaTime);

				if (Globals.Dead) {
					RPC_Handler.SyncAnim ("death", myviewid);
				}
				else if (Globals.Finish || Globals.Paused) {
					RPC_Handler.SyncAnim ("idle", myviewid);
				}
				else if (velocity.y > 0) {
					RPC_Handler.SyncAnim ("jump", myviewid);
				}
				else {
					RPC_Handler.SyncAnim ("run", myviewid);
				}


			}

			//Этот участок отвечает за наклон камеры при использовании гироскопа
			if (this.useGyro)
			{
				Quaternion newQuat = Quaternion.Euler (baseAngle, 0f, 0f) * 
									this.initQuat * (Quaternion.Inverse(Input.gyro.attitude));
				// Zeroing y and z without renormalising leaves a quaternion that is not unit
				// length; only the pitch around x comes from the gyro.
				newQuat.y = 0f;
				newQuat.z = 0f;
				this.main_cam.transform.localRotation = newQuat;
			}

			//Обновляем время, если игрок не руководит сессионной игрой (в ней время считают участники сессии)
			if (Globals.isRace) {
				// In a race, time comes from the race controller so all clients show the same
				// clock; otherwise it adds up from scaled frame time, which stays near zero until
				// the run starts.
				Globals.Time = FindObjectOfType<raceController>().racingtimemain;
			}
			else {
				Globals.Time += Time.deltaTime;
			}

		}
		else {
			if (player.isGrounded) {
				animOn();
				if (!landedSound) {
					if (this.playFootsteps) {
						this.audio_source.PlayOneShot (footsteps_def);
					}
					landedSound = true;
				}
			} else {
				landedSound = false;
			}
		}
	}

	void FixedUpdate()
	{
		//Обновляем информацию на счетчиках скорости и текущего времени
		if (photonView.isMine && this.secondsText) {
			this.secondsText.text = Math.Round(Globals.Time, 2) + " s";
			this.speedText.text = "Speed: " + this.speed.ToString("F");
			this.RPC_Handler.SyncSpeed (this.speed);

		}

		if(this.useSlide)
		{
			if (Input.touchCount == 1) {
				Touch touch = Input.GetTouch (0);

				if (touch.phase == TouchPhase.Began) {
					rotQ = 1f;
				}

				if (touch.phase == TouchPhase.Moved) {
					if (useSlide) {
						// Vertical swipes in the middle 20% of the screen tilt the camera, with
						// each 15 pixels of movement giving 1 degree, clamped to ±90. Moves of 15
						// pixels or less per frame are ignored.
						if (touch.position.x > Screen.width * 0.4f) {
							if (touch.position.x < Screen.width * 0.6f) {
								if (touch.deltaPosition.y > 15.0f || touch.deltaPosition.y < -15.0f) {
									this.baseAngle -= touch.deltaPosition.y / 15;
									if (baseAngle > 90f) {
										baseAngle = 90f;
									}
									if (baseAngle < -90f) {
										baseAngle = -90f;
									}
								}
							}
						}
					}
					if (this.isSpeedrun && !this.useJoystick) {
						if (this.isSpeedrun) {
							if (touch.position.x < Screen.width * 0.4f) {
								// In speedrun mode, swiping outward on either side (left on the
								// left 40%, right on the right 40%) raises the turn multiplier by
								// 0.002 per pixel. It resets to 1 when a touch begins or ends, or
								// when there is not exactly one touch.
								if (touch.deltaPosition.x < 0) {
									rotQ += Mathf.Abs (touch.deltaPosition.x) * 0.002f;
								}
							}
						}
						if (this.isSpeedrun) {
							if (touch.position.x > Screen.width * 0.6f) {
								if (touch.deltaPosition.x > 0) {
									rotQ += Mathf.Abs (touch.deltaPosition.x) * 0.002f;
								}
							}
						}
					}
				}
				if (touch.phase == TouchPhase.Ended) {
					rotQ = 1f;
				}
			} else {
				rotQ = 1f;
			}
			main_cam.transform.localRotation = Quaternion.Euler (this.baseAngle, 0, 0);
		}
		

		// In speedrun mode, acceleration drops from 1 to 0.3 per second once speed passes 10,
		// overriding whatever bonusSpeed was set before.
		if (isSpeedrun) {
			if (this.speed > 10f) {
				bonusSpeed = 0.3f;
			}
			else {
				bonusSpeed = 1f;
			}
		}

		// hackTimer accumulates Time.deltaTime, which inside FixedUpdate is the fixed step, so the
		// 0.1 s window follows physics ticks and stops while timeScale is near zero.
		hackTimer += Time.deltaTime;
		if (hackTimer > 0.1f) {
			// Every 0.1 s of physics time, a rise of more than 10 in speed since the last sample
			// snaps speed back to defSpeed; lastChSpeed is then taken after any reset, so the next
			// window compares against the reset value.
			if (speed - lastChSpeed > 10f) {
				speed = defSpeed;
			}
			lastChSpeed = speed;

			hackTimer = 0f;
		}
	}


	//Сброс оборота гироскопа
	public void resetGyro()
	{
		this.rotQ = 1f;

		// The gyro reference is captured only when swipe tilt is off, since swipe mode drives
		// baseAngle itself.
		if (this.useGyro && !useSlide)
		{
			this.baseAngle = 30f;
			this.initQuat = Input.gyro.attitude;
			this.main_cam.transform.localRotation = Quaternion.Euler(this.baseAngle, 0f,0f);
		}
	}


	//Методы для определения взаимодействия с кнопкой "прыжка" при использовании джойстика
	public void joystickJump()
	{
		this.isJumping = true;
	}

	public void joystickNotJump()
	{
		this.isJumping = false;
	}


	//Анимация игрока, которая попала в AnimationControlling (устарело)
	public void animOn()
	{
		// animOn and animOff send the RPC handler's TimeStart and TimeStop with the current run
		// time; this is the same call used to start and stop the shared timer.
		this.RPC_Handler.TimeStart(Globals.Time);
	}

	public void animOff()
	{
		this.RPC_Handler.TimeStop(Globals.Time);
	}

	//При подключении игрока отправляем ему скин и ранг
	void OnPhotonPlayerConnected()
	{
		if (Globals.isMP_SpectatorHost && photonView.isMine) {
			this.photonView.RPC ("RPC_SyncSkins", PhotonTargets.Others, this.curr_charID, this.curr_invID, this.curr_invIDGloves, false); 
			this.photonView.RPC ("RPC_SyncRank", PhotonTargets.Others, PlayerPrefs.GetInt ("rank")); 
		}
	}




	void OnDestroy(){
		if (FindObjectOfType<raceController>() != null) {
			// The player's own entry is removed from curplayers, with its separator. The guard is
			// needed because raceController may already be destroyed when the scene is torn down.
			List<string> _players = new List<string> (FindObjectOfType<raceController>().curplayers.Split ('~'));
			_players.Remove (this.txt_nickname.text + (this.gameObject.name == "playa_local" ? " (you)" : string.Empty));
			FindObjectOfType<raceController>().curplayers = string.Join ("~", _players.ToArray ());
		}
	}

	void OnPhotonPlayerDisconnected()
	{
	}

	//Установка текстур (скинов) игроков для игрока и транслирование их остальным игрокам
	private void setSkinsIDs(int characterID, int knifeID, int glovesID, bool local)
	{
		if (!photonView.isMine || local)
		{ //Если запуск был произведен локально (для себя) или не локально (на других стороннних клиентах), именно из RPC метода
			this.AnimCont = (AnimControls [characterID]);
			//Задействованы новые аниматоры игроков для оптимизации производительности (устаревший функционал),
			//в которых хранятся все возможные анимации для скинов игрока и текущий запущенный
			for (int i = 0; i < AnimControls.Length; i++)
			{
				this.AnimControls[i].gameObject.SetActive(i == characterID);
			}

			//Сначала все объекты "скрываются/деактивируются", и ислключаются деактивированы, рук нет
			//на карте (рук нет, вместо руки веревка, произвол, непорядок)
			this.hands.SetActive (true);
			this.handsKnife.SetActive (false);
			this.handsBayonet.SetActive (false);
			this.handsButterfly.SetActive (false);
			this.handsKarambit.SetActive (false);
			// knifeID 0 leaves every weapon hidden and shows bare hands. IDs 1–30 select one
			// weapon group by range and index knife_invset and gloves_invset at the ID minus 1, so
			// glovesID must be at least 1 whenever a weapon is chosen.
			if (knifeID > 0 && knifeID <= 11) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsKnife.SetActive (true);
				this.AnimCont.ChangeWeapon ("Knife", knifeID - 1, glovesID - 1);
				this.mats = new Material[3];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.mats [1] = new Material (gloves_invset [glovesID - 1]);
				this.mats [2] = new Material (this.knife_vis.materials [2]);
				this.mats [2].SetTexture ("_MainTex", this.character_textures[characterID]);
				this.knife_vis.materials = this.mats;
				this.knife_vis.UpdateGIMaterials ();
			}
			if (knifeID > 11 && knifeID <= 14) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsBayonet.SetActive (true);
				this.AnimCont.ChangeWeapon ("Bayonet", knifeID - 1, glovesID - 1);
				this.mats = new Material[1];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.bayonet1_vis.materials = this.mats;

				this.mats = new Material[2];
				this.mats [0] = new Material (gloves_invset [glovesID - 1]);
				this.mats [1] = new Material (this.bayonet2_vis.materials [1]);
				this.mats [1].SetTexture("_MainTex", this.character_textures[characterID]);
				this.bayonet2_vis.materials = this.mats;
				this.bayonet2_vis.UpdateGIMaterials ();
			}
			if (knifeID > 14 && knifeID <= 17) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsButterfly.SetActive (true);
				this.AnimCont.ChangeWeapon ("Butterfly", knifeID - 1, glovesID - 1);
				this.mats = new Material[3];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.mats [1] = new Material (gloves_invset [glovesID - 1]);
				this.mats [2] = new Material (this.butterfly_vis.materials [2]);
				this.mats [2].SetTexture ("_MainTex", this.character_textures [characterID]);
				this.butterfly_vis.materials = this.mats;
				this.butterfly_vis.UpdateGIMaterials ();
			}
			if (knifeID > 17 && knifeID <= 20) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsKarambit.SetActive (true);
				this.AnimCont.ChangeWeapon ("Karambit", knifeID - 1, glovesID - 1);
				this.mats = new Material[3];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.mats [1] = new Material (gloves_invset [glovesID - 1]);
				this.mats [2] = new Material (this.karambit_vis.materials [2]);
				this.mats [2].SetTexture ("_MainTex", this.character_textures [characterID]);
				this.karambit_vis.materials = this.mats;
				this.karambit_vis.UpdateGIMaterials ();
			}
			if (knifeID > 20 && knifeID <= 22) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsGlock18.SetActive (true);
				this.AnimCont.ChangeWeapon ("Glok", knifeID - 1, glovesID - 1);
				this.mats = new Material[1];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.glock18_vis1.materials = this.mats;

				this.mats = new Material[2];
				// Unlike most groups, the Glock and USP glove slot uses the shared asset directly
				// rather than a new Material copy, so changes made through it reach every user of
				// that material.
				this.mats [0] = gloves_invset [glovesID - 1];
				this.mats [1] = new Material (this.glock18_vis2.materials [1]);
				this.mats [1].SetTexture("_MainTex", this.character_textures[characterID]);
				this.glock18_vis2.materials = this.mats;
				this.glock18_vis2.UpdateGIMaterials ();
			}
			if (knifeID > 22 && knifeID <= 24) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.AnimCont.ChangeWeapon ("USP", knifeID - 1, glovesID - 1);
				this.handsUSP.SetActive (true);
				// USP keeps the renderer's existing material array and swaps only slot 0; the
				// other groups build a new array.
				this.mats = this.usp_vis1.materials;
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.usp_vis1.materials = this.mats;

				this.mats = new Material[2];
				this.mats [0] = gloves_invset [glovesID - 1];
				this.mats [1] = new Material (this.usp_vis2.materials [1]);
				this.mats [1].SetTexture ("_MainTex", this.character_textures [characterID]);
				this.usp_vis2.materials = this.mats;
				this.usp_vis2.UpdateGIMaterials ();
			}
			if (knifeID > 24 && knifeID <= 26) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.AnimCont.ChangeWeapon ("AK47", knifeID - 1, glovesID - 1);
				this.handsAK47.SetActive (true);
				this.mats = new Material[1];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.ak47_vis1.materials = this.mats;
				for (int i = 0; i < this.ak47_vis1.transform.childCount; i++)
				{
					this.ak47_vis1.transform.GetChild (i).GetComponent<MeshRenderer>().materials = this.mats;
				}

				this.mats = new Material[2];
				this.mats [0] = new Material (gloves_invset [glovesID - 1]);
				this.mats [1] = new Material (this.ak47_vis2.materials [1]);
				this.mats [1].SetTexture ("_MainTex", this.character_textures [characterID]);
				this.ak47_vis2.materials = this.mats;
				this.ak47_vis2.UpdateGIMaterials ();
			}
			if (knifeID > 26 && knifeID <= 28) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsM4A1.SetActive (true);
				this.AnimCont.ChangeWeapon ("M4A1", knifeID - 1, glovesID - 1);
				this.mats = new Material[1];
				this.mats [0] = knife_invset [knifeID - 1];
				this.m4a1_vis1.materials = this.mats;

				this.mats = new Material[2];
				this.mats [0] = new Material (gloves_invset [glovesID - 1]);
				this.mats [1] = new Material (m4a1_vis2.materials [1]);
				this.mats [1].SetTexture ("_MainTex", this.character_textures [characterID]);
				this.m4a1_vis2.materials = this.mats;
				this.m4a1_vis2.UpdateGIMaterials ();
			}
			if (knifeID > 28 && knifeID <= 30) //0-11 = нож, остальное: 11-14 = штык, 14-17 = бабочка и т.д.
			{
				//После того, как переключились на конкретный скин, руки всё-таки появляются
				//и материал тела выбирается исходя из ID скина
				this.handsAWP.SetActive (true);
				this.AnimCont.ChangeWeapon ("AWP", knifeID - 1, glovesID - 1);
				this.mats = new Material[2];
				this.mats [0] = this.knife_invset [knifeID - 1];
				this.mats [1] = (this.awp_vis1.materials [1]);
				this.awp_vis1.materials = this.mats;

				this.mats = new Material[2];
				this.mats [0] = new Material (gloves_invset [glovesID - 1]);
				this.mats [1] = new Material (this.awp_vis2.materials [1]);
				this.mats [1].SetTexture ("_MainTex", this.character_textures [characterID]);
				this.awp_vis2.materials = this.mats;
				this.awp_vis2.UpdateGIMaterials ();
			}
		}
	}

	//Установка спрайтов ранга игрока для игрока и транслирование их остальным игрокам
	private void setRankIDs(int rankID)
	{
		if (!photonView.isMine)
		{
			int rang = Globals.getRang(rankID);
			// The rank sprite is set only when the rank index maps into ranks_img; rank_img itself
			// does no such check.
			if (rang >= 0 && rang < this.ranks_img.Length)
			{
				this._rankUI.sprite = this.rank_img(rankID);
			}
		}
	}

	//Спрайт иконки по количеству очков ранга
	public Sprite rank_img(int rank)
	{
		int rang = Globals.getRang(rank);
		return this.ranks_img[rang];
	}


	//RPC-метод для синхронизации игроков, сверху смотрите описание подробнее
	[PunRPC]
	private void RPC_SyncSkins(int charID, int knifeID, int glovesID, bool local)
	{
		if (!photonView.isMine && skinsInRange(charID, knifeID, glovesID))
		{
			setSkinsIDs(charID, knifeID, glovesID, local);
		}
	}

	//Проверка, что полученные ID скинов попадают в пределы массивов
	private bool skinsInRange(int charID, int knifeID, int glovesID)
	{
		// Incoming RPC IDs are checked against the local arrays before use, so a remote client
		// with a bad character, knife or glove ID cannot index out of range. IDs above 30 pass and
		// simply show no weapon.
		if (charID < 0 || charID >= this.AnimControls.Length || charID >= this.character_textures.Length)
		{
			return false;
		}
		if (knifeID > 0 && knifeID <= 30)
		{
			return knifeID <= this.knife_invset.Length && glovesID >= 1 && glovesID <= this.gloves_invset.Length;
		}
		return true;
	}

	//RPC-метод для синхронизации игроков, сверху смотрите описание подробнее
	[PunRPC]
	private void RPC_SyncRank (int rankID) {
		if (!this.photonView.isMine) {
			setRankIDs (rankID);
		}
	}

	[PunRPC]
	private void RPC_TakeItBoy () {
		if (this.photonView.isMine) {
			// Being hit moves the hit player up one unit in local space and flashes the splash for
			// one second of scaled time.
			transform.Translate (new Vector3 (0f, 1f, 0f));
			print ("take it");
			StartCoroutine ("hitSplash");
		}
	}

	private int set_MapCoef() {
		// These values are parsed from the table row for the current map; a row with a missing or
		// non-numeric cell throws here.
		return int.Parse(excelpars.GetValueByKey("Bunny Points",curscene));
	}

	private int get_MinRecords() {
		return int.Parse(excelpars.GetValueByKey("Min time",curscene));
	}

	private string get_MapId() {
		return excelpars.GetValueByKey("Map id",curscene);
	}
}
