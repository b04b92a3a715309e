namespace GameEngine
{
	/// <summary>
	/// A game window that UI.HideGameWindow can close (UI.currentWindow).
	/// </summary>
	public interface IGameWindow
	{
		void Hide();
	}
}
