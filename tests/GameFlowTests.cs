/*
 * Runs the game's start-up, loading, level loading and end-of-run states and checks the windows,
 * the saved settings, the time scale and the interstitial ads that each one leads to. Many tests
 * call Boot more than once, and PlayerPrefs survive those boots, so later boots read what earlier
 * ones saved. The frame counts fit 50 frames per second: 50 frames take one second off gameTimer,
 * and defeat comes between 14900 and 15100 frames after loading, about 300 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameFlowTests : Fixture
{
	[Fact]
	public void StartReachesTheMainMenu ()
	{
		Boot ();
		Engine.Run (10);
		Assert.Equal (1, Count ("WindowMainMenu(Clone)"));
		Assert.Null (GameObject.FindGameObjectWithTag ("LOADING"));
		Assert.Same (manager.gameStates.initial, State);
		Assert.False (manager.isInterstitialPending ());
		Assert.Equal (1, AdmobAdAndroid.Instance ().interstitialsShown);
		Assert.Equal (1, PlayerInfo.currentPlay);
		// Start is expected to write the play counter to PlayerPrefs.txt, not just keep it in
		// memory.
		Assert.Contains ("currentPlay=1", System.IO.File.ReadAllText ("PlayerPrefs.txt"));
		Assert.Equal (PlayerInfo.currentUnlockedLevel, manager.currentLevelIndex);
	}

	[Fact]
	public void StartReadsAndSavesTheSettings ()
	{
		List<int> plays = new List<int> ();
		for (int i = 0; i < 5; i++) {
			Boot ();
			plays.Add (PlayerPrefs.GetInt ("currentPlay"));
		}
		// The play counter goes 1, 2, 3, 4 and is expected to wrap back to 1 on the fifth boot.
		Assert.Equal (new[] { 1, 2, 3, 4, 1 }, plays);

		PlayerPrefs.SetInt ("soundOn", 0);
		PlayerPrefs.SetInt ("currentUnlockedLevel", 5);
		Boot ();
		// The three volumes are each expected to be 0 with soundOn 0 and 1 with soundOn 1, so
		// their sums are 0 and 3.
		Assert.Equal (0, NGUITools.soundVolume + AudioListener.volume + manager.soundVolume);
		Assert.Equal (5, manager.currentLevelIndex);
		Assert.Equal ("touch", GameManager.controlType);
		PlayerPrefs.SetInt ("soundOn", 1);
		PlayerPrefs.SetInt ("ctrtype", 2);
		Boot ();
		Assert.Equal (3, NGUITools.soundVolume + AudioListener.volume + manager.soundVolume);
		Assert.Equal ("accelerometer", GameManager.controlType);
		PlayerPrefs.SetInt ("ctrtype", 1);
		Boot ();
		Assert.Equal ("touch", GameManager.controlType);
	}

	[Fact]
	public void LoadingScreenShowsThePendingInterstitialOrWaitsThreeSeconds ()
	{
		Boot ();
		Assert.Equal (1, AdmobAdAndroid.Instance ().interstitialsShown);
		// An ad that is ready is shown at boot, and the main menu follows within 3 frames.
		Engine.Run (3);
		Assert.Equal (1, Count ("WindowMainMenu(Clone)"));

		AdmobAdListener._advertIsReady = false;
		Boot ();
		// With no ad ready, the menu must still be missing after 140 frames (2.8 s) and appear by
		// 160 frames (3.2 s), the three-second wait, with the ad left pending.
		Engine.Run (140);
		Assert.Equal (0, Count ("WindowMainMenu(Clone)"));
		Engine.Run (20);
		Assert.Equal (1, Count ("WindowMainMenu(Clone)"));
		Assert.True (manager.isInterstitialPending ());

		Boot ();
		Engine.Run (50);
		// The ad turns ready partway through the wait, and it is expected to be shown within 3
		// frames, clearing the pending flag and bringing the count to 2.
		AdmobAdListener._advertIsReady = true;
		Engine.Run (3);
		Assert.Equal (1, Count ("WindowMainMenu(Clone)"));
		Assert.Equal (2, AdmobAdAndroid.Instance ().interstitialsShown);
		Assert.False (manager.isInterstitialPending ());
	}

	[Fact]
	public void SkipStartGoesStraightToPlay ()
	{
		Boot (true);
		Engine.Run (10);
		Assert.Same (manager.gameStates.actionPhase, State);
		// Skipping the start must neither count a play nor build the loading scene.
		Assert.False (PlayerPrefs.HasKey ("currentPlay"));
		Assert.Equal (0, Count ("Loading"));
	}

	[Fact]
	public void LoadLevelResetsTheRunAndLoadsItsScenes ()
	{
		List<string> loaded = new List<string> ();
		// LoadLevel (7) asks for the scene named Level007, and this entry makes it build the
		// Level001 layout.
		Engine.scenes["Level007"] = Scenes.Level001;
		foreach (string scene in new[] { "Loading", "MapContain", "Level007" }) {
			// The old builder is taken before the entry is replaced, so the wrapper calls it and
			// not itself; each wrapper keeps its own scene, because a foreach variable is new on
			// each pass.
			System.Action build = Engine.scenes[scene];
			Engine.scenes[scene] = () => {
				loaded.Add (scene);
				build ();
			};
		}
		Boot ();
		Engine.Run (10);
		manager.score = manager.carsCrashed = manager.currentGear = 3;
		manager.accelerating = manager.wheelie = manager.breaking = true;
		manager.acumWheelRotation = 3;
		manager.SetCurrentTime (3);
		manager.gameTimer = 3;
		loaded.Clear ();
		manager.LoadLevel (7);
		Engine.Run (5);
		Assert.Equal (new[] { "Loading", "MapContain", "Level007" }, loaded);
		Assert.Equal (0, manager.score + manager.carsCrashed + manager.currentGear + manager.acumWheelRotation + manager.GetCurrentTime ());
		Assert.False (manager.accelerating || manager.wheelie || manager.breaking);
		// gameTimer is expected back near 300 after loading, and five frames at 0.02 s leave it
		// above 299.
		Assert.True (manager.gameTimer > 299.0f);
		Assert.False (Plane ().rigidbody.isKinematic);
		Assert.Null (GameObject.FindGameObjectWithTag ("LOADING"));
		Assert.Same (manager.gameStates.actionPhase, State);
	}

	[Fact]
	public void BackToMenuShowsLevelSelectionAndHidesTheBanner ()
	{
		Boot ();
		Engine.Run (10);
		manager.LoadLevel (1);
		Engine.Run (5);
		Assert.True (AdmobAdAndroid.Instance ().bannerShown);
		manager.BackToMenu ();
		Engine.Run (5);
		Assert.Equal (1, Count ("WindowLevelSelection(Clone)"));
		Assert.Equal (0, Count ("WindowMainMenu(Clone)"));
		Assert.Same (manager.gameStates.initial, State);
		Assert.Null (GameObject.FindGameObjectWithTag ("VEHICLE"));
		Assert.False (AdmobAdAndroid.Instance ().bannerShown);
	}

	[Fact]
	public void IncrementLevelUnlocksAndSavesOnlyNewLevels ()
	{
		Boot ();
		manager.IncrementLevel ();
		Assert.Equal (2, manager.currentLevelIndex);
		Assert.Equal (2, PlayerPrefs.GetInt ("currentUnlockedLevel"));
		manager.currentLevelIndex = 0;
		// Raising a level index of 0 to 1 is expected to leave the saved unlocked level at 2.
		manager.IncrementLevel ();
		Assert.Equal (2, PlayerInfo.currentUnlockedLevel);
		Boot ();
		Assert.Equal (2, manager.currentLevelIndex);
	}

	[Fact]
	public void RunEndsInDefeatOnceAfterThreeHundredSeconds ()
	{
		Fly ();
		SoundManager.Instance.GetComponent<AudioSource> ().Play ();
		manager.SetCurrentCameraIndex (2);
		// 14900 frames is 298 seconds, still in play; 200 more frames pass 300 seconds, and defeat
		// is expected only once, with defeatCrashAmount 1.
		Engine.Run (14900);
		Assert.Same (manager.gameStates.actionPhase, State);
		Engine.Run (200);
		Assert.Same (manager.gameStates.defeat, State);
		Assert.Equal (1, Count ("WindowFailure(Clone)"));
		Assert.Equal (1, manager.defeatCrashAmount);
		Assert.False (SoundManager.Instance.GetComponent<AudioSource> ().isPlaying);
		// Defeat is expected to reset the camera index set above from 2 back to 0.
		Assert.Equal (0, manager.GetCurrentCameraIndex ());
	}

	[Fact]
	public void PauseFreezesTimeUntilPopped ()
	{
		Fly ();
		float timer = manager.gameTimer;
		manager.stateManager.PushState (manager.gameStates.pause);
		Engine.Run (100);
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (timer, manager.gameTimer);
		manager.stateManager.PopState ();
		Engine.Run (50);
		Assert.Same (manager.gameStates.actionPhase, State);
		Assert.Equal (timer - 1.0f, manager.gameTimer, 2);
	}

	[Fact]
	public void DefeatFreezesTimeAndQueuesAnAdEveryThirdTime ()
	{
		Fly ();
		for (int defeat = 1; defeat <= 3; defeat++) {
			AdmobAdListener._advertIsReady = false;
			manager.stateManager.PushState (manager.gameStates.defeat);
			Assert.Equal (0, Time.timeScale);
			Assert.Equal (1, Count ("WindowFailure(Clone)"));
			Assert.Equal (defeat, manager.defeatCrashAmount);
			// Only the third defeat is expected to queue an ad, marking it pending and ready, and
			// the LoadLevel after it shows that one ad.
			Assert.Equal (defeat == 3, manager.isInterstitialPending () && AdmobAdListener._advertIsReady);
			manager.LoadLevel (1);
			Engine.Run (5);
			Assert.Equal (1, Time.timeScale);
		}
		Assert.Equal (1, AdmobAdAndroid.Instance ().interstitialsShown);

		// With an ad already pending, a further defeat at count 5 is expected not to make the
		// advert ready.
		manager.defeatCrashAmount = 5;
		manager.setInterstitialPending (true);
		AdmobAdListener._advertIsReady = false;
		manager.stateManager.PushState (manager.gameStates.defeat);
		Assert.False (AdmobAdListener._advertIsReady);
	}

	[Fact]
	public void VictoryShowsItsWindowAndQueuesAnAdForTheNextLoading ()
	{
		Fly ();
		SoundManager.Instance.GetComponent<AudioSource> ().Play ();
		AdmobAdListener._advertIsReady = false;
		manager.currentLevelIndex = 21;
		manager.stateManager.PushState (manager.gameStates.victory);
		Assert.Equal (1, Count ("WindowVictory(Clone)"));
		Assert.Equal (0, Time.timeScale);
		Assert.False (SoundManager.Instance.GetComponent<AudioSource> ().isPlaying);
		Assert.True (manager.isInterstitialPending () && AdmobAdListener._advertIsReady);
		manager.LoadLevel (22);
		// The Level022 builder is added after LoadLevel is called but before any frame runs, which
		// the test expects to be early enough.
		Engine.scenes["Level022"] = Scenes.Level001;
		Engine.Run (5);
		Assert.Equal (1, AdmobAdAndroid.Instance ().interstitialsShown);
		Assert.Equal (1, Time.timeScale);

		manager.setInterstitialPending (true);
		AdmobAdListener._advertIsReady = false;
		manager.stateManager.PushState (manager.gameStates.victory);
		// A second victory with an ad already pending is expected to open the end-game window and
		// to leave the advert unready.
		Assert.Equal (1, Count ("WindowEndGame(Clone)"));
		Assert.False (AdmobAdListener._advertIsReady);
	}

	[Fact]
	public void EscapeOpensThePreCloseWindowOnceWhilePlaying ()
	{
		Boot ();
		Engine.Run (10);
		// In the main menu, Escape held for two frames must not open the pre-close window.
		Input.held.Add (KeyCode.Escape);
		Engine.Run (2);
		Assert.Equal (0, Count ("WindowPreClose(Clone)"));
		Input.held.Clear ();

		Fly ();
		Engine.Run (5);
		Assert.True (AdmobAdAndroid.Instance ().bannerShown);
		// Escape is released between the two presses so that each counts as a new press, since a
		// key only counts as down on the frame it was not held before; the second press is
		// expected not to open a second window.
		for (int press = 0; press < 2; press++) {
			Input.held.Add (KeyCode.Escape);
			Engine.Run (2);
			Input.held.Clear ();
			Engine.Run (2);
		}
		Assert.Equal (1, Count ("WindowPreClose(Clone)"));
		Assert.True (manager.isPreCloseOpen ());
		Assert.Equal (0, Time.timeScale);
		Assert.False (AdmobAdAndroid.Instance ().bannerShown);
	}
}
