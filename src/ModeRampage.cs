/*
 * Runs timed rampage missions and, between missions, random ambush attacks. StartMission picks the
 * survival wave for the mission, and after a three-second intro the coroutine starts the
 * countdown. Update shows the countdown, tries to spawn a bot once per second, and at zero
 * completes or fails the mission by kill count; AddScores can complete it earlier. Outside a
 * mission, after the tutorial, a roll every 20 seconds may raise an alert, and each frame then
 * spawns ambush bots until the rolled count is reached. The mission number is kept in PlayerPrefs
 * and decides which mission point is activated; allBots is shared by every spawn path and trimmed
 * on death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0618
using DraveLio;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

#pragma warning restore CS0618

public class ModeRampage : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Cap on live bots in allBots after the tutorial; during the tutorial the cap is
    /// MAX_COUNT_BOT_TUTORIAL.
    /// </summary>
    private const int MAX_COUNT_BOT = 5;
    private const int MAX_COUNT_BOT_TUTORIAL = 3;
    private const float MAX_MINIGUN_TIMER = 45;

    #endregion

    /// <summary>
    /// Kills needed to complete a mission; StartMission also copies it to Game.countYouCanKill.
    /// </summary>
    public int enemyCount;
    public int currentEnemyCount;
    /// <summary>
    /// Counts down from time, the mission length in seconds, while isStartMission is true.
    /// </summary>
    public float timer;
    public float time;
    public bool isStartMission;
    /// <summary>
    /// Random point and wave index used once numMission is past 15.
    /// </summary>
    public int numMaxMission;
    float currentTimer;
    int i = 0;
    int currentAttackEnemyCount;
    public List<NPCBase> bots;
    public List<MissionRampagePoint> points;
    public GameObject timerObj;

    //Timer
    public Text timerText;

    public string str;

    private float percentRandom;
    public ModeSurvival modeSurvival;
    public List<NPCBase> allBots;
    public GameObject startFrase;
    WaitForSeconds startDelay = new WaitForSeconds(3);
    /// <summary>
    /// Set while DestroyAllBots kills the remaining bots so AddScores ignores those deaths;
    /// StartMissionProcess clears it.
    /// </summary>
    bool isKill = false;
    public float minigunTimer;
    public int numMission;
    int getMinigun;
    int firstWin;
    public float attackTimer;
    /// <summary>
    /// Seconds between ambush rolls outside a mission.
    /// </summary>
    private const float attackTime = 20;
    public float respawnRingRadius = 20f;
    private const int percentAttack = 40;
    /// <summary>
    /// Exclusive upper bound for Random.Range, so an ambush spawns 1 to 3 bots.
    /// </summary>
    private const int maxRandomEnemyCount = 4;
    private int attackCountEnemy;
    private SpawnEnemyByPoints spawnEnemyByPoints;
    public bool isAttackAlert;

    public List<Transform> spawnFirstMissionPoints;
    public List<Transform> spawnEnemyBazaPoints;
    public List<Transform> spawnEnemySkatePoints;


    void Start()
    {
        numMission = PlayerPrefs.GetInt("numMission", 0);

        // Mission points are activated only after the tutorial; during it the mission is started
        // elsewhere.
        if(Preferences.GetBool("tutorial_completed"))
        ActivatePoints();

        minigunTimer = MAX_MINIGUN_TIMER;
        getMinigun = PlayerPrefs.GetInt("getMinigun", 0);
        firstWin = PlayerPrefs.GetInt("firstWin", 0);
        spawnEnemyByPoints = FindObjectOfType<SpawnEnemyByPoints>();
        attackTimer = attackTime;
        // A dead bot leaves allBots when its death event fires, freeing its slot under MAX_COUNT_BOT.
        GameEngine.Engine.Events.EnemyDeath += ClearList;
    }


    public void StartMission()
    {
        allBots = new List<NPCBase>();
        Game.currentTypeGame = Game.TypeGame.Rampage;
        Game.countYouCanKill = enemyCount;
        currentEnemyCount = 0;
        GameEngine.Engine.Status.enemiesCount = 0;
        // Past mission 15 the wave comes from the random index set by ActivatePoints. For example,
        // numMission 20 with numMaxMission 7 uses waves[7].
        if (numMission > 15)
            modeSurvival.wave = ModeDataSurvival.waves[numMaxMission];
        else
            modeSurvival.wave = ModeDataSurvival.waves[numMission];

        GameEngine.Engine.UI.wavePanel.SetActive(true);
        Game.ChangeMainSounds(Game.TypeMusic.Mission);
        StartCoroutine(StartMissionProcess());

        if (numMission > 0)
		{
            AppMetrica.Instance.ReportEvent("Начал миссию " + numMission);
			Debug.Log("Начал миссию " + numMission);

		}
    }

    // Update is called once per frame
    void Update()
    {
        if (isStartMission)
        {
            // Shows minutes and seconds; for example, timer 75.4 shows "01:15".
            timerText.text = string.Format("{0:00}:{1:00}", (int)timer / 60, (int)timer % 60);
            timer -= Time.deltaTime;

            if (timer <= 0)
            {              
                isStartMission = false;
                // The countdown is reset to the full length, ready for the next mission.
                timer = time;
                if (currentEnemyCount >= enemyCount)
                {
                    MissionComplete();
                }
                else
                {
                    MissionFailed();
                }
                // The mission is over, so this frame's spawn tick must not add a bot.
                return;
            }

            // Time accumulates across frames, so at most one spawn attempt happens per second;
            // AddEnemy may still add nothing.
            currentTimer += Time.deltaTime;
            if (currentTimer >= 1f)
            {
                currentTimer = 0;
                AddEnemy(false);
            }
        }
        else
        {
            // Ambush rolls happen only after the tutorial and while no alert is running. During an
            // alert, AddEnemy(true) runs every frame until enough bots have spawned.
            if (Preferences.GetBool("tutorial_completed") && !isAttackAlert)
            {
                attackTimer -= Time.deltaTime;
                if(attackTimer <= 0)
                {
                    attackTimer = attackTime;
                    DefaultSpawn();
                }
            }          
            else if (isAttackAlert && Preferences.GetBool("tutorial_completed"))
			{
                AddEnemy(true);
			}
            
        }

    }

    public IEnumerator StartMissionProcess()
    {
        // One frame passes before the intro text shows, then the three-second delay runs before
        // the countdown starts.
        yield return null;
        startFrase.SetActive(true);
        yield return startDelay;

        timer = time;
        isStartMission = true;
        startFrase.SetActive(false);
        timerObj.SetActive(true);
        // Clears the flag set by DestroyAllBots, so the kills of the new mission are counted
        // again.
        isKill = false;
    }

    public void ActivatePoints()
    {
        // Random.Range with ints excludes 15, so missions past 15 reuse points 0 to 14, picked at
        // random each time.
        if (numMission > 15)
        {
            numMaxMission = Random.Range(0, 15);
            points[numMaxMission].gameObject.SetActive(true);
        }
        else
            points[numMission].gameObject.SetActive(true);
    }

    public void AddEnemy(bool isAttack)
    {

        
        if (isAttack)
        {
            // Casts down from 150 units above a spot on the ring. A spot counts only if the first
            // thing hit is on the ground layer, so roofs and props are rejected.
            if (Physics.Raycast(Links.playerTransform.position + Vector3.up * 150 + RandomRing(respawnRingRadius), Vector3.down, out RaycastHit raycastHit, 150, -1))
            {
                if (raycastHit.collider.gameObject.layer == GameEngine.Engine.LAYER_GROUND)
                {
                    // A spot counts only while the cap allows it. Missed rays or a full cap spawn
                    // nothing and do not add to the alert's count.
                    if (allBots.Count < MAX_COUNT_BOT)
                    {
                        NPCBase bot = Instantiate(bots[Random.Range(0, bots.Count)], raycastHit.point, Quaternion.identity);
                        bot.gameObject.SetActive(true);
                        bot.canRespawn = false;
                        allBots.Add(bot);
                        currentAttackEnemyCount += 1;
                        // The alert ends once attackCountEnemy bots have been placed.
                        if(currentAttackEnemyCount >= attackCountEnemy)
                            isAttackAlert = false;

                     
                    }
                }
            }
        }
        else
        {
            // During the tutorial, bots appear at random fixed first-mission points with a cap of
            // three.
            if (!Preferences.GetBool("tutorial_completed")) 
            {
                if (allBots.Count < MAX_COUNT_BOT_TUTORIAL)
                {
                    NPCBase bot = Instantiate(bots[Random.Range(0, bots.Count)], spawnFirstMissionPoints[UnityEngine.Random.Range(0,spawnFirstMissionPoints.Count)].position, Quaternion.identity);
                    bot.gameObject.SetActive(true);
                    bot.canRespawn = false;
                    allBots.Add(bot);

                }
            }
            else
            {
                if (allBots.Count < MAX_COUNT_BOT && Preferences.GetBool("tutorial_completed"))
                {
                    // The int range gives 0 to 99, so about 70% of ticks try a ring spawn and the
                    // rest add nothing.
                    percentRandom = Random.Range(0, 100);
                    if(percentRandom < 70)
                    {
                        if (Physics.Raycast(Links.playerTransform.position + Vector3.up * 150 + RandomRing(respawnRingRadius), Vector3.down, out RaycastHit raycastHit, 150, -1))
                        {
                            if (raycastHit.collider.gameObject.layer == GameEngine.Engine.LAYER_GROUND)
                            {
                                if (allBots.Count < MAX_COUNT_BOT)
                                {
                                    NPCBase bot = Instantiate(bots[Random.Range(0, bots.Count)], raycastHit.point, Quaternion.identity);
                                    bot.gameObject.SetActive(true);
                                    bot.canRespawn = false;
                                    allBots.Add(bot);

                                }
                            }
                        }
                        else
						{
                            // When the ray misses, missions 1 and 4 fall back to their own point
                            // lists, read from the saved mission number. These bots are created as
                            // children of the chosen point's transform.
                            if(PlayerPrefs.GetInt("numMission") == 1)
						    {
                                if (allBots.Count < MAX_COUNT_BOT)
                                {
                                    NPCBase bot = Instantiate(bots[Random.Range(0, bots.Count)], spawnEnemyBazaPoints[UnityEngine.Random.Range(0, spawnEnemyBazaPoints.Count)]);
                                    bot.gameObject.SetActive(true);
                                    bot.canRespawn = false;
                                    allBots.Add(bot);
                                }
                            }
                            else if (PlayerPrefs.GetInt("numMission") == 4)
							{
                                if (allBots.Count < MAX_COUNT_BOT)
                                {
                                    NPCBase bot = Instantiate(bots[Random.Range(0, bots.Count)], spawnEnemySkatePoints[UnityEngine.Random.Range(0, spawnEnemySkatePoints.Count)]);
                                    bot.gameObject.SetActive(true);
                                    bot.canRespawn = false;
                                    allBots.Add(bot);
                                }
                            }
                        }
                    }
                    
                }
            }
        }


    }

    /// <summary>
    /// Subscribed to the engine's enemy-death event; removing a bot that is not in the list does
    /// nothing.
    /// </summary>
    public void ClearList(NPCBase npc)
    {
        allBots.Remove(npc);
    }
    /// <summary>
    /// Each counted kill frees a slot and raises the shared kill count; reaching enemyCount ends
    /// the mission at once, without waiting for the timer.
    /// </summary>
    public void AddScores(NPCBase npc)
    {
        if (isKill)
            return;
        currentEnemyCount++;
        allBots.Remove(npc);
        GameEngine.Engine.Status.enemiesCount++;
        if (currentEnemyCount >= enemyCount)
        {
            isStartMission = false;
            MissionComplete();
        }
    }

    /// <summary>
    /// Kills every remaining bot with 10000 explosion damage and marks it as a mission death;
    /// isKill keeps these deaths out of the score.
    /// </summary>
    public void DestroyAllBots()
    {
        foreach (NPCBase npc in allBots)
        {
            if (npc != null)
            {
                isKill = true;
                npc.isMissionDeath = true;
                npc.Damage(10000f, npc.transform, GameEngine.DamageTypes.Explosion, npc.transform.position, 0);           
            }

        }
    }


    /// <summary>
    /// Returns a point on a circle of radius size in the XZ plane. The angle spans two full turns,
    /// so every direction is possible. For example, size 20 at angle π/2 gives about (0, 0, 20).
    /// </summary>
    static Vector3 RandomRing(float size = 1)
    {
        float angle = 2 * Mathf.PI * Random.Range(-1f, 1f);
        return new Vector3(size * Mathf.Cos(angle), 0, size * Mathf.Sin(angle));
    }

    /// <summary>
    /// The wave is handed to the reward screen before the bots are cleared.
    /// </summary>
    public void MissionComplete()
    {
        SettingsManager.waveForReward = modeSurvival.wave;
        timerObj.SetActive(false);
        currentEnemyCount = 0;
        GameEngine.Engine.Status.enemiesCount = 0;
        GameEngine.Engine.UI.wavePanel.SetActive(false);
        DestroyAllBots();

        // After the tutorial, a completed mission opens the reward screen and advances, saves and
        // activates the next mission point. During the tutorial only the dialog starts, and
        // numMission stays the same.
        if (Preferences.GetBool("tutorial_completed"))
        {

            SceneManager.LoadSceneAsync("HUDReward", LoadSceneMode.Additive);
            Game.PlaySound("missionCompleteMusic");

            if(numMission > 0)
			{
                AppMetrica.Instance.ReportEvent("Прошел миссию " + numMission);
                Debug.Log("Прошел миссию " + numMission);
            }
            
            Game.ChangeMainSounds(Game.TypeMusic.Default);

            numMission++;
            SaveNumMission();
            ActivatePoints();
        }
        else
		{
            AppMetrica.Instance.ReportEvent("[Первая сессия]Прошел миссию 1");
            Debug.Log("[Первая сессия]Прошел миссию 1");

            spawnEnemyByPoints.StartDialog(2, 3);
        }

    }
    public void SaveNumMission()
    {
        PlayerPrefs.SetInt("numMission", numMission);
    }

    /// <summary>
    /// Opens the alert panel and starts an ambush of 1 to 3 bots, which Update then spawns through
    /// AddEnemy(true).
    /// </summary>
    public void CreateEnemy()
	{
        GameEngine.Engine.UI.OpenAlertPanel();
        isAttackAlert = true;
        currentAttackEnemyCount = 0;

        attackCountEnemy = Random.Range(1, maxRandomEnemyCount);        
        
    }


    /// <summary>
    /// A failed mission does not advance or save numMission.
    /// </summary>
    void MissionFailed()
    {
        SceneManager.LoadSceneAsync("HUDDead", LoadSceneMode.Additive);
        isStartMission = false;
        timerObj.SetActive(false);
        DestroyAllBots();
        currentEnemyCount = 0;
        GameEngine.Engine.Status.enemiesCount = 0;
        Game.ChangeMainSounds(Game.TypeMusic.Default);
        

    }

    void ShowHUDRateUs()
    {
        SceneManager.LoadSceneAsync("HUDRatebox", LoadSceneMode.Additive);
    }


    public void OpenMinigunOffer()
    {
        GameEngine.Engine.UI.ToggleOffer(GameEngine.Offers.FreeWeapon, true, GameEngine.WeaponID.Minigun);
        AppMetrica.Instance.ReportEvent("Показан оффер на пулемет");
        Debug.Log("Показан оффер на пулемет");
    }

    /// <summary>
    /// Runs once per attack period; a roll under 40 out of 0 to 99 starts an ambush.
    /// </summary>
    private void DefaultSpawn()
    {
        if (Random.Range(0, 100) < percentAttack)
        {
            CreateEnemy();
        }
    }
}
