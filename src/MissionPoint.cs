/*
 * Marks a mission objective with an on-screen indicator during mission 0. When the player enters
 * its trigger, it hides itself and its indicator and asks its mission to run the next step.
 */
using UnityEngine;

public class MissionPoint : MonoBehaviour
{
	public bl_IndicatorInfo indicator;

	public Sprite indicatorSprite;

	private Color colorDefault = Color.white;

	public Mission myMission;

	private Vector2 newSize = new Vector2(50f, 60f);

	private void Start()
	{
		SetMission();
	}

	private void SetMission()
	{
		switch (Game.numMission)
		{
		case 0:
			indicator = bl_IndicatorUtils.SetIndicator(base.gameObject, true, indicatorSprite, colorDefault);
			indicator.Color = colorDefault;
			indicator.Size = newSize;
			indicator.ShowDistance = true;
			indicator.isInActiveAlphaDistance = true;
			indicator.hide = false;
			break;
		case 1:
			break;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			switch (Game.numMission)
			{
			case 0:
				// Because the delay is positive, Mission1Logic ignores the 2 and runs its stored
				// current step after one second.
				myMission.Mission1Logic(2, 1f);
				base.gameObject.SetActive(false);
				bl_IndicatorManager.Hide(ref indicator);
				break;
			}
		}
	}
}
