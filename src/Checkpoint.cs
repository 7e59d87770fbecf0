using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	// The checkpoint the HUD measures distance to.
	public static Checkpoint current;

	void OnEnable ()
	{
		current = this;
	}
}
