using UnityEngine;

namespace GameEngine
{
	/// <summary>
	/// On-screen tutorial hints. group holds the whole tutorial overlay, steps one hint each;
	/// Next shows the overlay with only the given step's hint. The tutorial mission hides the
	/// group when the game starts.
	/// </summary>
	public class Tutorial : MonoBehaviour
	{
		public GameObject group;
		public GameObject[] steps = new GameObject[0];

		public void Next(int step)
		{
			group.SetActive(true);
			for (int i = 0; i < steps.Length; i++)
			{
				steps[i].SetActive(i == step);
			}
		}
	}
}
