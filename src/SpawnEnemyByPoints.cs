/*
 * Runs a tutorial sequence driven by global events. The StartTutorial trigger starts a 10-second
 * countdown, raises a wall, opens the first dialog and begins counting enemy deaths. The run ends
 * when as many deaths as list entries have occurred, or when the timer runs out on an uncompleted
 * tutorial. Both endings unsubscribe, hide the tutorial group and fire StartGame. Other objects
 * advance later steps through EnemyCounter, StartDialog and NextPartMission. The saved
 * tutorial_completed flag decides whether the gun shop doors start shown or hidden.
 */
using System.Collections.Generic;
using GameEngine;
using UnityEngine;

public class SpawnEnemyByPoints : MonoBehaviour
{
    private const float TIME = 10f;
   
    public GameObject wall;
    public GameObject wall2;
    public EnemyPoint[] list;
    private int enemyCount;
    public float timer;
    bool isStart;
    ModeRampage modeRampage;
    public List<GameObject> dialogs;
    public GameObject tutorialCars;
    int i;
    public GameObject gunShopPoint;
    public List<GameObject> gunShopDoor;
    GameModes gameModes;
    void Activate()
    {
        timer = TIME;
        Engine.Tutorial.Next(0);
        isStart = true;
        // Any EnemyDeath event decrements this count, whichever NPC died. With 3 points, the third
        // death ends the run.
        enemyCount = list.Length;
        Engine.Status.enemiesCount = enemyCount;
        wall.SetActive(true);
        StartDialog(0);
        missionController = FindObjectOfType<MissionController>();
        
    }
    public void EnemyCounter(){
        // i is never reset, so the second call and every later one hides the wall and reopens
        // dialog 1.
        i++;
        Debug.Log("I+++ " + i);
        if(i >= 2){
            AppMetrica.Instance.ReportEvent("[Первая сессия]Взорвал машины тутор");
             Debug.Log("[Первая сессия]Взорвал машины тутор");
            wall.SetActive(false);
            StartDialog(1);
        }
    }
    bool isStartTimer;
    int numDialog;
    float timeDialog;
    /// <summary>
    /// A positive time stores a single pending dialog, and a later call overwrites it. Update
    /// counts it down and then calls this again with no delay. Showing a dialog pauses the game
    /// with timeScale 0.
    /// </summary>
    public void StartDialog(int num, float time = 0f){
        if(time > 0f){
            isStartTimer = true;
            timeDialog = time;
            numDialog = num;
        }
        else{
            Time.timeScale = 0f;
            dialogs[num].SetActive(true);
        }
    }
    void ActivateGunShopPoint(){
        
        gunShopPoint.SetActive(true);
        foreach (var item in gunShopDoor)
        {
           item.SetActive(false);
        }
    }

    /// <summary>
    /// Steps 0 and 5 do nothing. Step 4 saves tutorial_completed, so later OnEnable calls hide the
    /// gun shop doors.
    /// </summary>
    public void NextPartMission(int num){
        switch (num)
        {
            case 0:
            break;
            case 1:
            tutorialCars.SetActive(true);
            break;
            case 2:
            modeRampage.ActivatePoints();
            wall2.SetActive(true);
            break;
            case 3:
            ActivateGunShopPoint();
            wall2.SetActive(false);
            break;
            case 4:
            Preferences.SetBool("tutorial_completed", true);
            modeRampage.MissionComplete();
            break;
            case 5:

            break;
        }
    }
    MissionController missionController;
    /// <summary>
    /// modeRampage is found here, so the object must have been enabled before NextPartMission or
    /// OnEnemyDeath use it.
    /// </summary>
    void OnEnable(){
        Engine.Events.Trigger += OnTrigger;
        gameModes = FindObjectOfType<GameModes>();
        modeRampage = FindObjectOfType<ModeRampage>();
        if(Preferences.GetBool("tutorial_completed")){
            Invoke("SetOnOverlay", 30f);
            foreach (var item in gunShopDoor)
                {
                    item.SetActive(false);
                }
        }
        else{
           
             foreach (var item in gunShopDoor)
                {
                    item.SetActive(true);
                } 
        }
    }

    void OnDisable(){
        Engine.Events.Trigger -= OnTrigger;
    }

    public void SetOnOverlay(){
       
       
    }
    /// <summary>
    /// The unsubscribes stop further deaths and triggers from reaching this run once it has ended.
    /// </summary>
    void OnEnemyDeath(NPCBase value){
        enemyCount--;
        if(enemyCount <= 0){
            isStart = false;
            modeRampage.ActivatePoints();
            Engine.Events.Trigger -= OnTrigger;
            Engine.Events.EnemyDeath -= OnEnemyDeath;
            Engine.Tutorial.group.SetActive(false);
            Engine.Events.OnTrigger(Triggers.StartGame);
        }
    }
    void OnTrigger(Triggers value){
        if(value == Triggers.StartTutorial){
            Activate();
            Engine.Events.EnemyDeath += OnEnemyDeath;
        }
    }


    /// <summary>
    /// The pending-dialog countdown ticks only in the else branch, so not while the tutorial timer
    /// runs. It also stalls while a dialog holds timeScale at 0, because deltaTime is then 0.
    /// </summary>
    private void Update() {
        if(!Preferences.GetBool("tutorial_completed") && isStart){
            timer -= Time.deltaTime;
            if(timer <= 0f){
                // The timeout ends the run like OnEnemyDeath does but skips ActivatePoints, and it
                // resets the timer to 10.
                timer = TIME;
                isStart = false;
                Engine.Tutorial.group.SetActive(false);
                Engine.Events.Trigger -= OnTrigger;
                Engine.Events.EnemyDeath -= OnEnemyDeath;
                Engine.Events.OnTrigger(Triggers.StartGame);
            }
        }
        else{
            if(isStartTimer){
                timeDialog-=Time.deltaTime;
                if(timeDialog<=0f){
                    isStartTimer = false;
                    StartDialog(numDialog);
                }
            }
        }
    }
}
