public interface IGameState
{
	void Initialize (int index);

	void OnEnter ();

	void OnExit ();

	void Update ();
}
