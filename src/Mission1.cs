/*
 * Runs a shorter step sequence on its own: Start schedules step 0 ten seconds ahead, and Update
 * counts the delay down before running the stored step.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission1 : MonoBehaviour
{
	private MissionController missionController;

	private SpawnEnemyByPoints spawnEnemyByPoints;

	public Transform startPoint;

	public GameObject firstMissionPoint;

	private bool isCooldown;

	private float timer;

	private int currentLogicStep;

	public List<GameObject> dialogs;

	private void Start()
	{
		missionController = GetComponentInParent<MissionController>();
		spawnEnemyByPoints = FindObjectOfType<SpawnEnemyByPoints>();
		MissionLogic(0, 10f);
	}

	private void OpenDialog(int numDialog)
	{
		dialogs[numDialog].SetActive(true);
	}

	public void MissionLogic(int num, float time = 0f)
	{
		// A delayed call records num as the step to run. Nothing here advances currentLogicStep,
		// so each later step must be requested from outside.
		if (time > 0f)
		{
			isCooldown = true;
			currentLogicStep = num;
			timer = time;
			return;
		}
		switch (num)
		{
		case 0:
			OpenDialog(0);
			break;
		case 1:
			StartPartMission();
			break;
		case 2:
			OpenDialog(1);
			break;
		case 3:
			break;
		}
	}

	private void Update()
	{
		if (isCooldown)
		{
			timer -= Time.deltaTime;
			if (timer < 0f)
			{
				isCooldown = false;
				timer = 0f;
				MissionLogic(currentLogicStep, 0f);
			}
		}
	}

	public void StartPartMission()
	{
		firstMissionPoint.SetActive(true);
	}
}
