/*
 * Game-over state: it freezes time, opens the failure window and counts the defeat. Every
 * defeatInterstitialAmount defeats, when no advert is already pending, it requests one and flags
 * it pending. Leaving the state restores time.
 */
using UnityEngine;

public class Defeat : IGameState
{

	public void Initialize (int index){
		
	}
	
	public void OnEnter ()
	{
			Time.timeScale = 0.0f;
			Object.Instantiate (Singleton<GameManager>.Instance.prefabs.windowFailure);
			Singleton<GameManager>.Instance.IncDefeatCount();

			if(Singleton<GameManager>.Instance.ShowDefeatInterstitial() && Singleton<GameManager>.Instance.isInterstitialPending() == false)
			{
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
