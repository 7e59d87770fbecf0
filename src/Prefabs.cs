using UnityEngine;

[System.Serializable]
public class Prefabs
{
	public GameObject windowMainMenu;
	public GameObject windowLevelSelection;
	public GameObject windowVictory;
	public GameObject windowEndGame;
	public GameObject windowFailure;
	public GameObject windowPreClose;
}
