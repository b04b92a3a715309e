/*
 * Starts the mission chosen by Game.numMission once the tutorial flag is set, and counts reported
 * enemies to advance that mission.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionController : MonoBehaviour
{
	public List<Mission> missions;

	private SpawnEnemyByPoints spawnEnemyByPoints;

	private int currentEnemyCount;

	private Mission currentMission;

	public void Start()
	{
		if (Preferences.GetBool("tutorial_completed") && Game.numMission <= Game.maxNumMission)
		{
			ActivateMission(Game.numMission);
			currentMission = missions[Game.numMission];
		}
	}

	public void CheckEnemyCount()
	{
		// With maxCountEnemy at 4, the fourth call schedules the next mission step three seconds
		// later and resets the count to zero.
		currentEnemyCount++;
		if (currentEnemyCount >= currentMission.maxCountEnemy)
		{
			currentMission.ActivateMissionToNum(3f);
			currentEnemyCount = 0;
		}
	}

	public void ChangeMaxEnemyCount(int count)
	{
		currentMission.maxCountEnemy = count;
	}

	public void ActivateMission(int num)
	{
		missions[num].StartMission(true);
	}
}
