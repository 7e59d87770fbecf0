using UnityEngine;

public class TrooperWaypoint : MonoBehaviour
{
}
