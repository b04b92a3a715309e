/*
 * Drives a story mission as a numbered sequence of steps, where each step opens a dialog,
 * activates a mission point or enemy wave, or finishes the mission. A call with a positive delay
 * only arms a countdown. Update decrements that countdown each frame and, once it drops below
 * zero, runs the step stored in currentLogicStep, which then advances by one. Outside callers such
 * as the controller and mission points move the sequence forward by requesting delayed steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Mission : MonoBehaviour
{
	private MissionController missionController;

	private SpawnEnemyByPoints spawnEnemyByPoints;

	public Transform startPoint;

	public GameObject firstMissionPoint;

	private bool isCooldown;

	private float timer;

	private int currentLogicStep;

	public int numMission;

	private GameModes gameModes;

	public int maxCountEnemy;

	public GameObject firstEnemyWave;

	public GameObject secondEnemyWave;

	public List<GameObject> dialogs;

	private ModeSurvival modeSurvival;

	private void Start()
	{
		gameModes = FindObjectOfType<GameModes>();
		currentLogicStep = 0;
		modeSurvival = FindObjectOfType<ModeSurvival>();
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Passing true caches the controller and spawner, then calls this method again with the
	/// default false, which schedules the current step ten seconds later.
	/// </summary>
	public void StartMission(bool isActive = false)
	{
		if (isActive)
		{
			missionController = GetComponentInParent<MissionController>();
			spawnEnemyByPoints = FindObjectOfType<SpawnEnemyByPoints>();
			StartMission();
		}
		else
		{
			ActivateMissionToNum(10f);
		}
	}

	public void ActivateMissionToNum(float time)
	{
		switch (numMission)
		{
		case 0:
			Mission1Logic(currentLogicStep, time);
			break;
		}
	}

	private void OpenDialog(int numDialog)
	{
		dialogs[numDialog].SetActive(true);
	}

	public void Mission1Logic(int num, float time = 0f)
	{
		// On this path the num argument is ignored and the step counter does not advance, because
		// the delayed run uses currentLogicStep.
		if (time > 0f)
		{
			isCooldown = true;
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
			maxCountEnemy = 4;
			Game.currentTypeGame = Game.TypeGame.Story;
			break;
		case 3:
			firstEnemyWave.SetActive(true);
			break;
		case 4:
			OpenDialog(2);
			maxCountEnemy = 4;
			break;
		case 5:
			secondEnemyWave.SetActive(true);
			break;
		case 6:
			OpenDialog(3);
			Game.currentTypeGame = Game.TypeGame.Wave;
			break;
		case 7:
			MissionComplete();
			Game.currentTypeGame = Game.TypeGame.Wave;
			break;
		}
		currentLogicStep++;
	}

	private void MissionComplete()
	{
		modeSurvival.wave = ModeDataSurvival.waves[16];
		SettingsManager.waveForReward = modeSurvival.wave;
		SceneManager.LoadSceneAsync("HUDReward", LoadSceneMode.Additive);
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
				ActivateMissionToNum(0f);
			}
		}
	}

	public void StartPartMission()
	{
		firstMissionPoint.SetActive(true);
	}
}
