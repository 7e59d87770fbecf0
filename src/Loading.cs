/*
 * Shows an interstitial once one is pending and AdmobAdListener reports it ready. It then clears
 * the pending flag, which ends the wait in GameManager's loading coroutines.
 */
using UnityEngine;

public class Loading : IGameState
{
	public void Initialize (int index){

	}
	
	public void OnEnter ()
	{

			if (Singleton<GameManager>.Instance.isInterstitialPending() && AdmobAdListener._advertIsReady) {
				AdmobAdAndroid.Instance().ShowInterstitialAd();
				Singleton<GameManager>.Instance.setInterstitialPending(false);
			} 
	}

	public void OnExit ()
	{
			
	}
	
	public void Update ()
	{
		if (Singleton<GameManager>.Instance.isInterstitialPending() && AdmobAdListener._advertIsReady) {
				AdmobAdAndroid.Instance().ShowInterstitialAd ();
				Singleton<GameManager>.Instance.setInterstitialPending (false);
		}
	}
}
