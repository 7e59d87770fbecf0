using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;
	public Vector3 lookOffset;
	// A speed of 0 places or turns the camera at once.
	public float positionSpeed;
	public float rotationSpeed;

	void LateUpdate ()
	{
		if (target == null)
			return;
		Vector3 goal = target.position - target.forward * offset.z + Vector3.up * offset.y + target.right * offset.x;
		transform.position = positionSpeed == 0 ? goal : Vector3.Lerp (transform.position, goal, positionSpeed * Time.deltaTime);
		Quaternion look = Quaternion.LookRotation (target.position + lookOffset - transform.position);
		transform.rotation = rotationSpeed == 0 ? look : Quaternion.Slerp (transform.rotation, look, rotationSpeed * Time.deltaTime);
	}
}
