namespace GameEngine
{
	/// <summary>
	/// An object the player can use with the interactive button while standing in its trigger.
	/// </summary>
	public interface IInteractive
	{
		/// <summary>
		/// False while the object cannot be used; the button is then not shown.
		/// </summary>
		bool Available();

		void OnUse();
	}
}
