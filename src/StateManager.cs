using System.Collections.Generic;

public class StateManager
{
	private Stack<IGameState> states = new Stack<IGameState> ();

	public void SetState (IGameState state)
	{
		foreach (IGameState left in states)
			left.OnExit ();
		states.Clear ();
		states.Push (state);
		state.OnEnter ();
	}

	public void PushState (IGameState state)
	{
		if (GetCurrentState () == state)
			return;
		if (states.Count > 0)
			states.Peek ().OnExit ();
		states.Push (state);
		state.OnEnter ();
	}

	public void PopState ()
	{
		states.Pop ().OnExit ();
		if (states.Count > 0)
			states.Peek ().OnEnter ();
	}

	public IGameState GetCurrentState ()
	{
		return states.Count > 0 ? states.Peek () : null;
	}

	public void Update ()
	{
		if (states.Count > 0)
			states.Peek ().Update ();
	}
}
