using UnityEngine;

public class Troop : MonoBehaviour
{
	public int index;
	// 0: dropped, moving only by the velocity it was given. 1: walks to its waypoint and boards.
	public int mode;
	public TrooperWaypoint waypoint;

	void Update ()
	{
		if (mode != 1)
			return;
		transform.position = Vector3.MoveTowards (transform.position, waypoint.transform.position, 10.0f * Time.deltaTime);
		if (transform.position == waypoint.transform.position) {
			PlaneController.AddTroop (index);
			Destroy (gameObject);
		}
	}
}
