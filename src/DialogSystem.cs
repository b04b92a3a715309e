/*
 * Shows a list of phrase objects one at a time. Stepping past the last phrase hides the dialog,
 * sets timeScale to 1 and hands control on. Before the tutorial is completed it hands control to
 * the tutorial spawner; after that it hands control to mission 0. Start shows the first phrase by
 * advancing the index from -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogSystem : MonoBehaviour {

    public List<GameObject> frases;
    public int numDialog;
    private SpawnEnemyByPoints spawnEnemyByPoints;
    private MissionController missionController;
    public GameObject textNext;
    public GameObject textEnd;

    /// <summary>
    /// Starts at -1 so the first NextDialog call shows index 0.
    /// </summary>
    private int i = -1;

    private void Start()
    {
        spawnEnemyByPoints = FindObjectOfType<SpawnEnemyByPoints>();
        NextDialog();
        missionController = FindObjectOfType<MissionController>();
    }

    public void NextDialog()
    {
        i++;
        // With three phrases, the fourth call lands here and reports which dialog finished.
        if (i >= frases.Count)
        {
            DialogExit();
            AppMetrica.Instance.ReportEvent("[Первая сессия]Закончил диалог " + numDialog);
            Debug.Log("[Первая сессия]Закончил диалог " + numDialog);
        }
        else
        {
            // The last phrase is shown with the end text in place of the next one.
            if (i == frases.Count - 1)
            {
                textNext.SetActive(false);
                textEnd.SetActive(true);
            }
            // Hides every phrase before activating the current one, so only one is visible.
            foreach (var frase in frases)
            {
                frase.SetActive(false);
            }
            frases[i].SetActive(true);
        }
    }

    private void DialogExit()
    {
        // During the tutorial, the dialog number chooses the next tutorial part. Afterwards, only
        // mission 0 is activated, from step 0.
        if (!Preferences.GetBool("tutorial_completed"))
        {
            spawnEnemyByPoints.NextPartMission(numDialog);
        }
        else
        {
            int num = Game.numMission;
            if (num == 0)
            {
                missionController.missions[Game.numMission].ActivateMissionToNum(0);
            }
        }
        gameObject.SetActive(false);
        Time.timeScale = 1;
    }
}
