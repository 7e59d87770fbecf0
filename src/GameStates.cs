public struct GameStates
{
	public IGameState initial;
	public IGameState actionPhase;
	public IGameState pause;
	public IGameState victory;
	public IGameState defeat;
	public IGameState loading;
}
