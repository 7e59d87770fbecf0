using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class SoundManager : Singleton<SoundManager>
{
	public void StopLoopedSound ()
	{
		GetComponent<AudioSource> ().Stop ();
	}
}
