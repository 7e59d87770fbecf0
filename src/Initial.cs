public class Initial : IGameState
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
	}
}
