using UnityEngine;

namespace GameEngine
{
	/// <summary>
	/// Base of the offer windows. Its buttons call Purchase and Close; canClose is false while a
	/// purchase is pending, so the window is not closed under it.
	/// </summary>
	public abstract class Offer : MonoBehaviour
	{
		public bool canClose = true;

		public abstract void Purchase(int index = 0);

		public abstract void Close(bool completed);
	}
}
