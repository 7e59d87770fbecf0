// Stand-in for NGUI: a label that holds its text, and the UI's sound volume.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public static class NGUITools
{
	public static float soundVolume = 1.0f;
}
