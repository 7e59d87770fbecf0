/*
 * Singleton that owns the state machine, sets up the player session, loads scenes and holds the
 * flags and counters the game states read. Start builds each state object, applies saved player
 * settings and starts coroutines that fetch banner data and run the first load. Update drives the
 * state machine every frame. Each scene change follows the same steps: push Loading, load the
 * Loading scene, wait for a pending interstitial to be shown or about three seconds to pass, load
 * the target scenes additively, then destroy the loading object. The Defeat, Victory and Loading
 * states set and clear interstitialPending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class GameManager : Singleton<GameManager>
{
		private const float MIN_LOADING_TIME = 0.1f;
		
		/// <summary>
		/// FetchBannerData compares the last character of each slot id against one character of
		/// this string, chosen at random.
		/// </summary>
		const string adCode = "-abcdef";
		const string url = "http://ads.example/ad/47.json";
		const string gameName = "";

		public bool skipStart = false;
		public Prefabs prefabs;
		public int currentLevelIndex = 0;
		public int currentVehicleIndex = 0;

		private int currentCameraIndex = 0;
		private int currentColorIndex = 0;

		
		public int currentGear = 0;
		public float acumWheelRotation;
		public bool accelerating = false;
		public bool wheelie = false;
		public bool nitro = false;
		public float wheelieRecharge = 0.0f;
		public bool breaking = false;
		public float soundVolume = 1.0f;
		private float currentTime = 0.0f;

	
		public int score = 0;
		public int carsCrashed = 0;
		//Controle de estado do jogo.
		public StateManager stateManager;
		public GameStates gameStates;


		// PRE-CLOSE STATUS
		private bool preCloseStatus = false;

		private bool interstitialPending = false;

		/// <summary>
		/// Four pre-close slots, indexed by the final digit of a slot id; digits above 3 are
		/// ignored.
		/// </summary>
		private string[] preBannerURL = new string[]{string.Empty,string.Empty,string.Empty,string.Empty};
		private string[] preBannerImageURL = new string[]{string.Empty,string.Empty,string.Empty,string.Empty};
		private Texture[] preBannerTextures = new Texture[4]; 


		/// <summary>
		/// Five banner slots, indexed by the second-to-last digit of a slot id, so 0 to 4.
		/// </summary>
		private string[] bannerURL = new string[]{string.Empty,string.Empty,string.Empty,string.Empty,string.Empty};
		private string[] bannerImageURL = new string[]{string.Empty,string.Empty,string.Empty,string.Empty,string.Empty};
		private Texture[] bannerTextures = new Texture[5]; 

		public bool allowLevelSelectSkip = true;

		public int defeatCrashAmount = 0;
		/// <summary>
		/// ShowDefeatInterstitial is true when the defeat count is a multiple of this; with 3,
		/// defeats 3, 6 and 9 qualify.
		/// </summary>
		public int defeatInterstitialAmount = 3;
		public float gameTimer = 300.0f;
		/// <summary>
		/// Stays "touch" unless Start finds a saved ctrtype preference.
		/// </summary>
		public static string controlType = "touch";

		//Objetos que precisarão ser destruidos na transição de fase
		public List<Transform> goalAreas = new List<Transform>();
		public int currentGoals = -1;

		public float steer = 100.0f;

		public GameObject[] troops;

		/// <summary>
		/// Instantiates troops[index] at pos with no rotation and copies index, mode and waypoint
		/// into its Troop component; index must lie within troops and the prefab must carry a
		/// Troop.
		/// </summary>
		public GameObject SpawnTrooper (int index, int mode, Vector3 pos, TrooperWaypoint waypoint)
		{
			GameObject trooper = (GameObject) Object.Instantiate(troops[index], pos, Quaternion.identity);
			trooper.GetComponent<Troop>().index = index;
			trooper.GetComponent<Troop>().mode = mode;
			trooper.GetComponent<Troop>().waypoint = waypoint;
			
			return trooper;
		}

		/// <summary>
		/// The state objects are created before the branch so that both startup paths can use
		/// gameStates.
		/// </summary>
		void Start ()
		{

				//Controle de estados
				stateManager = new StateManager ();
				gameStates.initial = new Initial ();
				gameStates.actionPhase = new ActionPhase ();
				gameStates.pause = new Pause ();
				gameStates.victory = new Victory ();
				gameStates.defeat = new Defeat ();
				gameStates.loading = new Loading();

				if (!skipStart) {
						
						Screen.sleepTimeout = SleepTimeout.NeverSleep;
						PlayerInfo.Init();
						// currentPlay cycles from 1 to 4: a saved 4 becomes 5 here and wraps back
						// to 1 before saving.
						PlayerInfo.currentPlay++;
						
						if(PlayerInfo.currentPlay > 4)
								PlayerInfo.currentPlay = 1;
						PlayerInfo.SaveValues();
						
						// The sound setting is applied to NGUI, the AudioListener and soundVolume
						// together, so all three agree.
						if (PlayerInfo.soundOn) {
								NGUITools.soundVolume = 1.0f;
								AudioListener.volume = 1.0f;
								this.soundVolume = 1.0f;
						} else {
								NGUITools.soundVolume = 0.0f;
								AudioListener.volume = 0.0f;
								this.soundVolume = 0.0f;
						}
						currentLevelIndex = PlayerInfo.currentUnlockedLevel;
						//Ao iniciar, definimos inicialmente o estado inicial(Initial) e em seguida empilhando o estado de Loading.
						stateManager.SetState (gameStates.initial);
						
						// Forces a pending interstitial at launch, so the Loading state pushed by
						// InitialLoading tries to show one and the load waits for it.
						if(!isInterstitialPending())
								setInterstitialPending(true);

						// Both banner fetches run alongside the first load and fill the arrays
						// that the Get accessors read later.
						StartCoroutine(FetchBannerData());
						StartCoroutine(FetchPreCloseBannerData());
						
						StartCoroutine (InitialLoading ());
				} else {//Se este script for carregado na Stage 1 para testes diretamente, pula a inicialização do jogo e carrega a Stage
						
						stateManager.SetState (gameStates.actionPhase);
				}
				
				// A saved ctrtype of 1 selects touch; any other saved value selects accelerometer.
				if (PlayerPrefs.HasKey ("ctrtype"))
						controlType = (PlayerPrefs.GetInt ("ctrtype") == 1) ? "touch" : "accelerometer";
		}

		/// <summary>
		/// Refetches only the main banners; the pre-close banners are fetched once, in Start.
		/// </summary>
		public void resetBannerData(){
			StartCoroutine(FetchBannerData());
		}
		
		
		/// <summary>
		/// Downloads the slot list, keeps slots whose id ends in the randomly chosen adCode
		/// character and stores their ad and image URLs by slot, then downloads the images. If the
		/// response can't be parsed, the coroutine ends and leaves the arrays unchanged.
		/// </summary>
		IEnumerator FetchBannerData()
		{
				WWW wwwJSON = new WWW(url);

				yield return wwwJSON;
				var rootNode = JSON.Parse(wwwJSON.text);
				if(rootNode == null)
				{
						wwwJSON.Dispose ();
						yield break;
				}
				// The integer Random.Range excludes its maximum, so randomVal is 1 to 4 and
				// adCode[0] is never picked.
				int randomVal = Random.Range(1,5);

				foreach(var node in rootNode["slots"].AsArray)
				{
						string slotid = node["slotid"];
						if(slotid == null || slotid.Length < 2)
								continue;
						if(slotid[slotid.Length-1] == adCode[randomVal])
						{
						
								int bannerID;
								// The character before the matched one picks the slot: an id whose
								// second-to-last character is 2 fills slot 2. Non-digits and
								// digits above 4 are skipped.
								if(!int.TryParse(new string(slotid[slotid.Length-2],1), out bannerID) || bannerID < 0 || bannerID >= bannerURL.Length)
										continue;
						
								bannerURL[bannerID] = node["adurl"];
								bannerImageURL[bannerID] = node["imgurl"];
								// The query string is stripped from the image URL, so a.png?v=1
								// becomes a.png.
								int queryIndex = bannerImageURL[bannerID].IndexOf("?");
								if(queryIndex >= 0)
										bannerImageURL[bannerID] = bannerImageURL[bannerID].Substring(0, queryIndex);
						}
				}
				
				wwwJSON.Dispose ();

				// Images download one at a time for slots 1 to 4. Slot 0 is never downloaded, and
				// a failed download keeps the texture already stored.
				for(int i = 1; i < bannerTextures.Length; i++)
				{
						WWW wwwImage = new WWW (bannerImageURL[i]);
						yield return wwwImage;
						if(string.IsNullOrEmpty(wwwImage.error))
								bannerTextures[i] = wwwImage.texture;
						wwwImage.Dispose();
				}
		}


		/// <summary>
		/// Same steps as FetchBannerData, but with no random filter: every slot whose id ends in a
		/// digit from 0 to 3 is stored under that digit.
		/// </summary>
		IEnumerator FetchPreCloseBannerData()
		{
				WWW wwwJSON = new WWW("http://ads.example/ad/2.json");
				yield return wwwJSON;
				
				var rootNode = JSON.Parse(wwwJSON.text);
				if(rootNode == null)
				{
						wwwJSON.Dispose ();
						yield break;
				}
				
				
				foreach(var node in rootNode["slots"].AsArray)
				{
						string slotid = node["slotid"];
						
						if(slotid == null || slotid.Length < 1)
								continue;
						
						int bannerID;
						if(!int.TryParse(new string(slotid[slotid.Length-1],1), out bannerID) || bannerID < 0 || bannerID >= preBannerURL.Length)
								continue;
						
						preBannerURL[bannerID] = node["adurl"];
						preBannerImageURL[bannerID] = node["imgurl"];
						int queryIndex = preBannerImageURL[bannerID].IndexOf("?");
						if(queryIndex >= 0)
								preBannerImageURL[bannerID] = preBannerImageURL[bannerID].Substring(0, queryIndex);
						
				}
				
				wwwJSON.Dispose ();
				
				// Only slots 1 to 3 are downloaded, so slot 0 is never filled. A failed download
				// leaves the previous texture in place.
				for(int i = 1; i < preBannerTextures.Length; i++)
				{
						WWW wwwImage = new WWW (preBannerImageURL[i]);
						yield return wwwImage;
						if(string.IsNullOrEmpty(wwwImage.error))
								preBannerTextures[i] = wwwImage.texture;
						wwwImage.Dispose();
				}
		}






		void Update ()
		{

				// When the timer reads exactly zero, the defeat state is pushed, looped sound
				// stops and the camera index returns to 0.
				if (gameTimer == 0.0f) {
						Singleton<GameManager>.Instance.stateManager.PushState (Singleton<GameManager>.Instance.gameStates.defeat);
						SoundManager.Instance.StopLoopedSound ();
						Singleton<GameManager>.Instance.SetCurrentCameraIndex (0);
				}

				if (wheelieRecharge > 0.0f)
						wheelieRecharge -= Time.deltaTime;
			

				// Escape during the action phase opens the pre-close window once. The preClose
				// flag blocks a second window until setPreClose(false) is called. Time stays
				// frozen and the banner stays hidden while the window is open.
				if ((stateManager.GetCurrentState () == gameStates.actionPhase) && Input.GetKeyDown(KeyCode.Escape) && !isPreCloseOpen()) {
						Instantiate (Singleton<GameManager>.Instance.prefabs.windowPreClose);
						setPreClose(true);
						Time.timeScale = 0;
						AdmobAdAndroid.Instance().HideBannerAd();
				}

				stateManager.Update ();
		}

		//Inicia o processo de carregamento do jogo
		IEnumerator InitialLoading ()
		{
				// Loading is pushed before its scene loads, so its OnEnter can show a pending
				// interstitial at once.
				stateManager.PushState (gameStates.loading);
				
				Application.LoadLevel ("Loading");
				yield return null;

				float loadingTime = 0;
				
				// Waits until the Loading state clears interstitialPending or about three seconds
				// of scaled time pass.
				if (interstitialPending) {
						
						do {
								loadingTime += Time.deltaTime;
								yield return null;
						} while (loadingTime < 3.0f && interstitialPending);
				}
				
				//Carrega o MainMenu em Additive, isso é necessário para que a tela de perda de recursos ainda continue exibida até que o MainMenu esteja totalmente carregado.
				AsyncOperation async = Application.LoadLevelAdditiveAsync ("MainMenu");
				
				do {
						
						loadingTime += Time.deltaTime;
						yield return null;
				} while (!async.isDone);

				//Remove a cena de loading
				Object.DestroyImmediate (GameObject.FindGameObjectWithTag ("LOADING"));
				
				// The main menu window is opened before Loading is popped off the state stack.
				Instantiate (prefabs.windowMainMenu);
				stateManager.PopState ();
		}
		
		
		/// <summary>
		/// Resets the timer to 300 seconds and clears goalAreas before the load starts, so goals
		/// from the previous level are not kept.
		/// </summary>
		public void LoadLevel (int levelIndex)
		{
				allowLevelSelectSkip = false;
				Singleton<GameManager>.Instance.currentLevelIndex = levelIndex;
				gameTimer = 300.0f;
				Singleton<GameManager>.Instance.goalAreas.Clear ();
				StartCoroutine (LoadLevelRoutine ());
		}
		
		
		
		/// <summary>
		/// Clears the per-run driving and score values, then loads Loading, MapContain and the
		/// level scene, in that order. The level scene name pads the index to three digits, so
		/// index 7 loads Level007.
		/// </summary>
		IEnumerator LoadLevelRoutine ()
		{
				currentGear = 0;
				score = 0;
				carsCrashed = 0;
				accelerating = false;
				wheelie = false;
				breaking = false;
				acumWheelRotation = 0.0f;
				currentTime = 0.0f;
				
				stateManager.PushState (gameStates.loading);
				
				Application.LoadLevel ("Loading");
				
				yield return null;

				
				float loadingTime = 0;
				
				
				if (interstitialPending) {
						do {
				
								loadingTime += Time.deltaTime;
								yield return null;
						} while (loadingTime < 3.0f && interstitialPending);
				}

				
				
				//Carrega em Additive, isso é necessário para que a tela de perda de recursos ainda continue exibida até que a Stage esteja totalmente carregada.
				AsyncOperation async = Application.LoadLevelAdditiveAsync ("MapContain");
				
				do {

						loadingTime += Time.deltaTime;
						yield return null;
				} while (!async.isDone);
				//Após carregarmos o map em Additive, carregamos a stage propriamente dita.
				
				async = Application.LoadLevelAdditiveAsync ("Level" + Singleton<GameManager>.Instance.currentLevelIndex.ToString ("000"));
				
				do {

						loadingTime += Time.deltaTime;
						yield return null;
				} while (!async.isDone);
				// Vehicle physics is switched on only after the level has fully loaded; this needs
				// a VEHICLE-tagged object that has a rigidbody.
				GameObject.FindGameObjectWithTag ("VEHICLE").rigidbody.isKinematic = false;
				//Remove a cena de loading
				Object.DestroyImmediate (GameObject.FindGameObjectWithTag ("LOADING"));
				//Pus aqui e não em OnEnter ActionPhase pq em OnEnter as vezes ele não fazia o fadeOut antes de iniciar o fadeIn
				//do status Action Phase, como não tinhamos a referencia do tweener do EnterScreen, emitiamos um som de errado na
				//tela   
				
				stateManager.PushState (gameStates.actionPhase);
		}

		public void BackToMenu ()
		{
				StartCoroutine (BackToMenuRoutine ());
		}

		/// <summary>
		/// Same steps as InitialLoading, but it ends by calling SetState with the initial state
		/// instead of popping, and opens level selection instead of the main menu.
		/// </summary>
		IEnumerator BackToMenuRoutine ()
		{
				stateManager.PushState (gameStates.loading);
				
				Application.LoadLevel ("Loading");
				
				yield return null;


				float loadingTime = 0;
				
				if (interstitialPending) {
						do {
				
								loadingTime += Time.deltaTime;
								yield return null;
						} while (loadingTime < 3.0f && interstitialPending);
				}

				
				
				AsyncOperation async = Application.LoadLevelAdditiveAsync ("MainMenu");
				
				do {

						loadingTime += Time.deltaTime;
						yield return null;
				} while (!async.isDone);
				//Remove a cena de loading
				Object.DestroyImmediate (GameObject.FindGameObjectWithTag ("LOADING"));
				

				stateManager.SetState (gameStates.initial);
				
				Instantiate (prefabs.windowLevelSelection);
		}
		/// <summary>
		/// Raises and saves the unlocked level only when the player passes it. With 5 unlocked,
		/// finishing level 5 saves 6; replaying level 3 and moving to 4 saves nothing.
		/// </summary>
		public void IncrementLevel ()
		{
				currentLevelIndex++;
				if (currentLevelIndex > PlayerInfo.currentUnlockedLevel) {
						PlayerInfo.currentUnlockedLevel = currentLevelIndex;
						PlayerInfo.SaveValues ();
				}
				
		}
		public bool isPreCloseOpen(){
				return preCloseStatus;
		}
		
		public void setPreClose(bool state){
				preCloseStatus = state;
		}

		public bool isInterstitialPending(){
				return interstitialPending;
		}
		
		public void setInterstitialPending(bool state){
				interstitialPending = state;
		}

		/// <summary>
		/// There is no range check: pre-close indexes must be 0 to 3, or an
		/// IndexOutOfRangeException is thrown.
		/// </summary>
		public string GetPreAdURL (int bannerIndex)
		{
				return preBannerURL [bannerIndex];
		}


		public Texture GetPreBannerTexture(int bannerIndex)
		{
				return preBannerTextures[bannerIndex];
		}
		
		/// <summary>
		/// Banner indexes must be 0 to 4.
		/// </summary>
		public string GetAdURL(int bannerIndex) {
				return bannerURL[bannerIndex];
		}

		public Texture GetBannerTexture(int bannerIndex)
		{
				return bannerTextures[bannerIndex];
		}

		public int GetCurrentCameraIndex ()
		{
				return currentCameraIndex;
		}
		
		public void SetCurrentCameraIndex (int index)
		{
				this.currentCameraIndex = index;
		}
		
		public int GetVehicleCurrentColor ()
		{
				return currentColorIndex;
		}
	
		public void SetVehicleCurrentColor (int colorIndex)
		{
				this.currentColorIndex = colorIndex;
		}
		
		public float GetCurrentTime ()
		{
				return (currentTime);
		}
		
		public void SetCurrentTime (float newTime)
		{
				currentTime = newTime;
		}
		
	public void IncDefeatCount(){
			defeatCrashAmount++;
	}
		
	/// <summary>
	/// Defeat.OnEnter calls IncDefeatCount first, so the first defeat is tested with a count of 1.
	/// </summary>
	public bool ShowDefeatInterstitial(){
			if(defeatCrashAmount % defeatInterstitialAmount == 0)
					return true;
			else
					return false;
	}	
}
