using UnityEngine;

public class Pause : IGameState
{
	public void Initialize (int index){

	}

	public void OnEnter ()
	{
		Time.timeScale = 0.0f;
	}

	public void OnExit ()
	{
		Time.timeScale = 1;
	}

	public void Update ()
	{
	}
}
