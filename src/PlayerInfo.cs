using UnityEngine;

public static class PlayerInfo
{
	public static int currentPlay = 0;
	public static int currentUnlockedLevel = 1;
	public static bool soundOn = true;

	public static void Init ()
	{
		currentPlay = PlayerPrefs.GetInt ("currentPlay", 0);
		currentUnlockedLevel = PlayerPrefs.GetInt ("currentUnlockedLevel", 1);
		soundOn = PlayerPrefs.GetInt ("soundOn", 1) == 1;
	}

	public static void SaveValues ()
	{
		PlayerPrefs.SetInt ("currentPlay", currentPlay);
		PlayerPrefs.SetInt ("currentUnlockedLevel", currentUnlockedLevel);
		PlayerPrefs.SetInt ("soundOn", soundOn ? 1 : 0);
		PlayerPrefs.Save ();
	}
}
