/*
 * Freezes time, shows the victory or end-game window and stops looped sound. If no advert is
 * pending, it requests one and flags it pending. Leaving the state restores time.
 */
using UnityEngine;

public class Victory : IGameState
{
	public void Initialize (int index){

	}
	
	public void OnEnter ()
	{
		Time.timeScale = 0.0f;

		// Levels up to 21 get the victory window; level 22 and above get the end-game window.
		if (Singleton<GameManager>.Instance.currentLevelIndex <= 21)
			Object.Instantiate (Singleton<GameManager>.Instance.prefabs.windowVictory);
		else
			Object.Instantiate (Singleton<GameManager>.Instance.prefabs.windowEndGame);
		
		SoundManager.Instance.StopLoopedSound ();
	
		if (Singleton<GameManager>.Instance.isInterstitialPending() == false) {

			AdmobAdListener.DisplayAdvert();
			Singleton<GameManager>.Instance.setInterstitialPending(true);
		}
	}
	
	public void OnExit ()
	{
			Time.timeScale = 1;
	}
	
	public void Update ()
	{
	}
}
