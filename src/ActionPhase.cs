using UnityEngine;

public class ActionPhase : IGameState
{
	public void Initialize (int index){

	}

	public void OnEnter ()
	{
	}

	public void OnExit ()
	{
	}

	public void Update ()
	{
		// The run's clock stops at exactly 0, where GameManager ends the run in defeat.
		GameManager manager = Singleton<GameManager>.Instance;
		manager.gameTimer = Mathf.Max (manager.gameTimer - Time.deltaTime, 0.0f);
	}
}
