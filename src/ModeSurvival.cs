/*
 * Runs survival waves using the pools built by GameModes. The StartGame trigger calls NextWave,
 * which pays the previous wave's bonuses, picks the next wave's data, counts enemies per type,
 * updates the wave and record labels, and starts the wave at once the first time or after a
 * countdown after that. StartWave applies the wave's multipliers to pooled enemies and places them
 * on the ground around the player over several frames. EnemyDeath pays rewards and respawns aggro
 * enemies while their type still has count left; civilians respawn near the player on city maps.
 * StartCivlianSpawn places the civilian pool at the start.
 */
using GameEngine;
using DraveLio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class ModeSurvival : GameModes
{
    const float SPAWN_ENEMY_DELAY = 0.2f;
    [HideInInspector]
    public int numberWave;
    public ModeDataSurvival.WaveInfo wave;

    private int allZombieCount;

    /// <summary>
    /// Enemies of each type still to be spawned in this wave. It is decremented for each startup
    /// placement and for each aggro death, so after startup it holds the respawns left.
    /// </summary>
    Dictionary<EnemyID, int> count = new Dictionary<EnemyID, int>();
    List<NPCBase> waveZombies = new List<NPCBase>();
    float currentWave;
    YieldInstruction spawnEnemyDelay = new WaitForSeconds(SPAWN_ENEMY_DELAY);
    public float respawnRingRadius = 20;
    /// <summary>
    /// True until WaveStartupSpawn runs; while true, NextWave skips bonuses, the rate prompt, the
    /// offer and the countdown.
    /// </summary>
    public bool firstwave = true;

    void OnTrigger(Triggers value)
    {
        if (value != Triggers.StartGame)
        {
            return;
        }
        NextWave();
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled mode ignores the
        // StartGame trigger.
        Engine.Events.Trigger += OnTrigger;
        // A saved playerId of 1 starts at wave index 6 and seeds a record of 7 if none exists.
        if (PlayerPrefs.GetInt("playerId") == 1)
        {
            if (!PlayerPrefs.HasKey("waveLastRecord"))
            {
                Preferences.SetInt("waveLastRecord", 7, true);
            }

            numberWave = 6;
            Engine.Status.currentWave = numberWave;
        }
        else
        {
            numberWave = 0;
        }
        firstwave = true;
    }

    void OnDisable()
    {
        Engine.Events.Trigger -= OnTrigger;
    }
     
    void EventSceneMovieEnd(SceneMovieData sceneData)
    {
       
    }

    static Vector3 RandomRing(float size = 1)
    {
        float angle = 2 * Mathf.PI * Random.Range(-1f, 1f);
        return new Vector3(size * Mathf.Cos(angle), 0, size * Mathf.Sin(angle));
    }

    /// <summary>
    /// Aggro enemies are restored at the nearest Walkable navmesh point found within 200 of a
    /// random spot near the player; if sampling fails, the enemy stays where it is. Civilians
    /// respawn the same way only on city maps, using the Civilian area and radius 150, and each
    /// successful restore increments the manager's human count.
    /// </summary>
    IEnumerator EnemyRespawn(NPCBase enemy)
    {
        switch (enemy.behtype)
        {
            case NPCBase.BehaviorType.Aggro:
                if (active)
                {
                    Vector3 randomDirection = Random.insideUnitSphere * 200;
                    randomDirection += Engine.playerTransfrom.position;
                    int n = NavMesh.GetAreaFromName("Walkable");

                    if (NavMesh.SamplePosition(randomDirection, out NavMeshHit hit, 200, 1 << n))
                    {
                        enemy.Restore(hit.position);
                    }

                    yield return spawnEnemyDelay;
                }
                yield break;

            case NPCBase.BehaviorType.Civilian:

                if (Game.isCity)
                {
                    Vector3 randomDirection = Random.insideUnitSphere * 150;
                    randomDirection += Engine.playerTransfrom.position;
                    int n = NavMesh.GetAreaFromName("Civilian");

                    if (NavMesh.SamplePosition(randomDirection, out NavMeshHit hit, 150, 1 << n))
                    {
                        Collider[] rays = Physics.OverlapSphere(hit.position, 150, 1 << LayerMask.NameToLayer("Node"));
                        bool isFree = true;

                        for (int k = 0; k < rays.Length; k++)
                        {
                            if (rays[k].tag == "Human" || rays[k].tag == "Vehicle")
                                isFree = false;
                        }
                        AIContoller.manager.currentHumans++;
                        enemy.Restore(hit.position);

                    }

                    yield return spawnEnemyDelay;
                }
                break;


        }




    }

    void EventZombieReSpawn(bool dead, NPCBase enemy)
    {
    }

    /// <summary>
    /// For each counted type, takes the first N pooled instances, with N capped at the pool size,
    /// and applies the wave's HP, damage and loot multipliers. For example, a balance of 10 with a
    /// pool of 6 prepares 6 enemies.
    /// </summary>
    void PreparationZombies()
    {
        if (!active)
            return;

        waveZombies.Clear();

        NPCBase defender;

        foreach (KeyValuePair<EnemyID, int> items in count)
        {
            int enemyCount = items.Value;

            if (enemyCount > enemies[items.Key].Count)
            {
                enemyCount = enemies[items.Key].Count;
            }

            for (int j = 0; j < enemyCount; j++)
            {
                defender = enemies[items.Key][j];
                defender.CalculateHP(wave.hpMultiplicator);
                defender.CalculateDamage(wave.damageMultiplicator);
                defender.CalculateReward(wave.lootMultiplicator);
                waveZombies.Add(defender);
            }
        }
    }

    void ShowHUDReward()
    {
        SettingsManager.waveForReward = wave;
        SceneManager.LoadSceneAsync("HUDReward", LoadSceneMode.Additive);
    }

    void ShowHUDRateUs()
    {
        SceneManager.LoadSceneAsync("HUDRatebox", LoadSceneMode.Additive);
    }

    public void StartCivians()
	{
        StartSpawn();
    }


    public void StartSpawn()
    {
        StartCoroutine(StartCivlianSpawn());
    }

    /// <summary>
    /// i advances only when a navmesh point is found, so every civilian is eventually placed.
    /// Successful placements happen in the same frame, and each failed sample waits 0.2 seconds
    /// before trying again. A placed civilian is activated, added to the manager's human list and
    /// given action 0.
    /// </summary>
    IEnumerator StartCivlianSpawn()
    {
        yield return null;
        int layer = NavMesh.GetAreaFromName("Civilian");
        Vector3 randomDirection = Vector3.zero;

        for (int i = 0; i < civilans.Count;)
        {

            randomDirection = Random.insideUnitSphere * 250;
            randomDirection += Engine.playerTransfrom.position;

            if (NavMesh.SamplePosition(randomDirection, out NavMeshHit hit, 250, 1 << layer))
            {
                Collider[] rays = Physics.OverlapSphere(hit.position, 250, 1 << LayerMask.NameToLayer("Node"));
                bool isFree = true;

                for (int k = 0; k < rays.Length; k++)
                {
                    if (rays[k].tag == "Human" || rays[k].tag == "Vehicle")
                        isFree = false;
                }

                AIContoller.manager.currentHumans++;
                civilans[i].transform.position = hit.position;
                civilans[i].gameObject.SetActive(true);

                AIContoller.manager.humanList.Add(civilans[i].gameObject);
                civilans[i].ActionCallback(0);

                i++;
            }
            else
            {
                yield return spawnEnemyDelay;
            }
        }
    }


    public override void NextWave()
    {
        base.NextWave();

        // Bonuses are paid from the wave that just ended, before wave is replaced.
        if (!firstwave)
        {
            ReleaseRewards(wave.bonuses);
        }

        // Past the end of the wave table the last wave repeats. For example, with 10 waves and
        // numberWave 12, waves[9] is used.
        if (numberWave >= ModeDataSurvival.waves.Count)
        {
            wave = ModeDataSurvival.waves[ModeDataSurvival.waves.Count - 1];
        }
        else
        {
            wave = ModeDataSurvival.waves[numberWave];
        }
        Engine.Status.currentWave++;
        numberWave++;

        count.Clear();
        allZombieCount = 0;

        foreach (KeyValuePair<EnemyID, int> item in wave.balance)
        {
            // Only types with a positive balance enter count and the total.
            if (item.Value > 0)
            {
                allZombieCount += item.Value;
                count.Add(item.Key, item.Value);
            }
        }

        // numberWave has already been incremented, so the first wave shows "WAVE 1".
        Engine.UI.currentWave.text = string.Format("WAVE {0}", numberWave);

        Engine.UI.recordWave.gameObject.SetActive(Preferences.GetInt("waveLastRecord") > 0);
        if (Preferences.GetInt("waveLastRecord") > 0)
        {
            Engine.UI.recordWave.text = string.Format("RECORD {0}", Preferences.GetInt("waveLastRecord"));
        }

        // Both labels turn red once the current wave passes the saved record.
        if (Preferences.GetInt("waveLastRecord") < Engine.Status.currentWave)
        {
            Engine.UI.currentWave.color = Color.red;
            Engine.UI.recordWave.color = Color.red;
        }
        else
        {
            Engine.UI.currentWave.color = Color.white;
            Engine.UI.recordWave.color = Color.white;
        }

        AppMetrica.Instance.ReportEvent("Начата волна #" + numberWave);

        if (firstwave)
        {
            StartWave();
            return;
        }

        // Wave 4 opens the rate prompt and wave 3 opens the minigun offer, both after the first
        // wave.
        if (numberWave == 4)
        {
            ShowHUDRateUs();
        }

        if (numberWave == 3 && !firstwave)
        {
            Engine.UI.ToggleOffer(Offers.FreeWeapon, true, WeaponID.Minigun);        
        }


        // Later waves start only when the countdown's callback runs StartWave.
        Links.eventsManager.EventCountdown(wave.specialMessageID, wave.nextWaveTimeout, () =>
        {
            StartWave();
        });


    }

    public void StartWave()
    {
        Game.PlaySound("startWave");
        PreparationZombies();

        // The enemy counter uses the wave's full balance total, which can be larger than the
        // number of pooled enemies that actually spawn.
        Engine.Status.enemiesCount = allZombieCount;

        StartCoroutine(WaveStartupSpawn());
    }


    /// <summary>
    /// Rays start 80 units above the player on the ring and reach 100 units down. Each enemy
    /// retries every 0.2 seconds until a ray's first hit is ground, so one enemy with no ground
    /// below can stall the rest. For example, a balance of 8 with a pool of 5 leaves count at 3
    /// after startup, which allows three respawns.
    /// </summary>
    IEnumerator WaveStartupSpawn()
    {
        yield return null;
        Vector3 playerPosition = Links.playerTransform.position;
        playerPosition += Vector3.up * 80;

        firstwave = false;

        for (int i = 0; i < waveZombies.Count; i++)
        {
            count[waveZombies[i].data.type] -= 1;

            while (true)
            {
                RaycastHit hit;

                if (Physics.Raycast(playerPosition + RandomRing(respawnRingRadius), Vector3.down, out hit, 100, -1))
                {
                    if (hit.collider.gameObject.layer == Engine.LAYER_GROUND)
                    {
                        waveZombies[i].transform.position = hit.point;
                        waveZombies[i].gameObject.SetActive(true);
                        break;
                    }
                }
                yield return spawnEnemyDelay;
            }
        }
    }

    public override void WaveCompleted()
    {
        
    }

    /// <summary>
    /// count is checked before it is decremented. With count 1, a death respawns the enemy and
    /// leaves 0; the next death deactivates it and leaves -1. Static NPCs are simply deactivated.
    /// </summary>
    public override void EnemyDeath(NPCBase value)
    {
        switch (value.behtype)
        {
            case NPCBase.BehaviorType.Aggro:
                Engine.Status.ChangeMoney((int)value.reward);
                allZombieCount--;

                if (count[value.data.type] > 0)
                {
                    StartCoroutine(EnemyRespawn(value));
                }
                else
                {
                    value.gameObject.SetActive(false);
                }
                count[value.data.type]--;
                break;

            case NPCBase.BehaviorType.Civilian:
                StartCoroutine(EnemyRespawn(value));
                break;

            case NPCBase.BehaviorType.Static:
                value.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Respawns an enemy that has moved too far from the player, using the same rules as a respawn
    /// after death.
    /// </summary>
    public override void EnemyRespawnByDistance(NPCBase value)
    {
        StartCoroutine(EnemyRespawn(value));
    }

    public override void EventByTime(float time)
    {
        base.EventByTime(time);
    }

}
