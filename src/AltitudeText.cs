/*
 * Each frame, writes PlaneController.altitude, converted to feet, into the attached label.
 */
using UnityEngine;

public class AltitudeText : MonoBehaviour {
	private UILabel label;

	void Start () {
		label = GetComponent<UILabel>();
	}
	
	void Update () {
		// Rounding happens before the 1000 offset, so the text shows a whole number.
		label.text = Mathf.Round(PlaneController.altitude * 3.28f) - 1000f + "ft";
	}
}
