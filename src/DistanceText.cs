/*
 * Shows PlaneController.distance, scaled, as metres on this object's UILabel each frame.
 */
using UnityEngine;

public class DistanceText : MonoBehaviour
{
    UILabel label;

    void Start()
    {
        label = GetComponent<UILabel>();
    }

    void Update()
    {
        // Distance 1000 gives 10 × 0.54, shown as "5.40m".
        label.text = ((PlaneController.distance / 100) * 0.54f).ToString("n2") + "m";
    }
}
