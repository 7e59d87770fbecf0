using UnityEngine;

/// <summary>
/// The start: builds the first scene, then plays as a user would and prints what the game shows.
/// </summary>
public static class Program
{
	public static void Main ()
	{
		Scenes.Register ();
		GameManager manager = Scenes.First (false);
		Engine.Run (200);
		bool menu = manager.stateManager.GetCurrentState () == manager.gameStates.initial && GameObject.Find ("WindowMainMenu(Clone)") != null;
		System.Console.WriteLine ((menu ? "Main menu reached" : "Main menu not reached") + ", play " + PlayerInfo.currentPlay + ", level " + manager.currentLevelIndex);

		manager.LoadLevel (manager.currentLevelIndex);
		Engine.Run (10);
		Input.held.Add (KeyCode.W);
		for (int second = 1; second <= 6; second++) {
			// Pulls up for the second and third seconds, once past half take-off speed.
			PlaneController.verticalTilt = second == 2 || second == 3 ? -0.5f : 0.0f;
			Engine.Run (50);
			System.Console.WriteLine (second + "s: altitude " + GameObject.Find ("Altitude").GetComponent<UILabel> ().text + ", distance " + GameObject.Find ("Distance").GetComponent<UILabel> ().text);
		}
	}
}
