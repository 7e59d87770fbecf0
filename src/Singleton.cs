using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = (T) FindObjectOfType (typeof (T));
				if (instance == null)
					instance = new GameObject (typeof (T).Name).AddComponent<T> ();
			}
			return instance;
		}
	}

	// Kept across scene loads, so routines started here go on after Application.LoadLevel.
	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}
}
