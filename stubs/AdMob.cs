// Stand-in for the AdMob plugin: no ads are shown or fetched. An interstitial is ready when the app
// starts and each one asked for is ready at once; shown interstitials are counted, the banner is a flag.
public class AdmobAdListener
{
	public static bool _advertIsReady = true;

	public static void DisplayAdvert ()
	{
		_advertIsReady = true;
	}
}

public class AdmobAdAndroid
{
	static AdmobAdAndroid instance = new AdmobAdAndroid ();
	public int interstitialsShown;
	public bool bannerShown;

	public static AdmobAdAndroid Instance ()
	{
		return instance;
	}

	public void ShowInterstitialAd ()
	{
		interstitialsShown++;
		AdmobAdListener._advertIsReady = false;
	}

	public void ShowBannerAd ()
	{
		bannerShown = true;
	}

	public void HideBannerAd ()
	{
		bannerShown = false;
	}
}
