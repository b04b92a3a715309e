/*
 * Base for game modes that keeps pools of pre-created NPCs. Awake runs CreateEnemiesList, which
 * fills one list per character entry keyed by enemy type and also collects civilian-behaviour
 * instances. EventByTime at time zero places the player at a random spawn point and loads weapons.
 * ReleaseRewards applies reward lists to the player. NextWave, WaveCompleted, EnemyDeath and
 * EnemyRespawnByDistance are empty hooks for subclasses to fill.
 */
using GameEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using Random = UnityEngine.Random;
using UnityEngine.UI;

public class GameModes : MonoBehaviour
{

    public SpawnPoints playerPoints;
    public CharacterData[] characters;
    public CharacterData characterCivilian;
    public List<Transform> civilianPositions;
    MissionController missionController;
    /// <summary>
    /// When false, CreateEnemiesList builds nothing, so the enemies dictionary stays empty.
    /// </summary>
    public bool active = true;

    [HideInInspector]
    public Dictionary<EnemyID, List<NPCBase>> enemies = new Dictionary<EnemyID, List<NPCBase>>();
    public List<NPCBase> civilans = new List<NPCBase>();

    [Header("NPC")]
    public float distanceForRespawn = 140.0f;

    /// <summary>
    /// Rewards are applied in list order. Medkit ignores count and always gives 25 HP, Ammo treats
    /// data as the WeaponID, and types not listed are skipped.
    /// </summary>
    public void ReleaseRewards(List<Types.Reward> rewards)
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            switch (rewards[i].type)
            {
                case Types.RewardType.Money:
                    Engine.player.BonusMoney(rewards[i].count);
                    break;

                case Types.RewardType.Ammo:
                    Engine.player.FreeWeapon((WeaponID)rewards[i].data, rewards[i].count);
                    break;

                case Types.RewardType.Medkit:
                    Engine.player.BonusHP(25);
                    break;

                case Types.RewardType.Grenade:
                    Engine.player.BonusGrenade(rewards[i].count);
                    break;
            }
        }
    }

    void Awake()
    {
        missionController = FindObjectOfType<MissionController>();
        CreateEnemiesList();
    }

    /// <summary>
    /// Creates maxInstantiateOnStart civilians from random models and records them in civilans; it
    /// does not place them.
    /// </summary>
    public void SpawnCivilians()
	{
        NPCBase civilian = null;

        for(int i = 0; i < characterCivilian.maxInstantiateOnStart; i++)
		{
            civilian = Instantiate(characterCivilian.models.Random());
            civilian.data = characterCivilian;
            civilans.Add(civilian);
        }
	}

    /// <summary>
    /// For each character entry, maxInstantiateOnStart instances are created. For an entry named
    /// "Civilian", the last instance always uses models[8], so that entry needs at least nine
    /// models. For example, with a count of 5, j values 0 to 3 use random models and j = 4 uses
    /// models[8].
    /// </summary>
    public void CreateEnemiesList()
    {
        if (!active)
            return;

        NPCBase instance = null;

        for (int i = 0; i < characters.Length; i++)
        {

            List<NPCBase> list = new List<NPCBase>();

            for (int j = 0; j < characters[i].maxInstantiateOnStart; j++)
            {
                if (characters[i].name == "Civilian")
                {
                    if (j == characters[i].maxInstantiateOnStart - 1)
                    {
                        instance = Instantiate(characters[i].models[8]);
                        instance.data = characters[i];
                    }
                    else
                    {
                        instance = Instantiate(characters[i].models.Random());
                        instance.data = characters[i];
                        Debug.Log("ENTER ");
                    }

                }
                else
                {
                    instance = Instantiate(characters[i].models.Random());
                    instance.data = characters[i];
                }

                // Any instance whose behaviour is Civilian is kept both in civilans and in its
                // type's enemy list.
                switch (instance.behtype)
                {
                    case NPCBase.BehaviorType.Civilian:
                        civilans.Add(instance);
                        break;
                }

                list.Add(instance);
            }
            enemies.Add(characters[i].type, list);
        }
    }

    public void PutAllWeaponsInInventory()
    {
        PlayerBase pb = Engine.player;
        // Engine.isSecondLoadWeapon chooses between the saved weapon set and the startup set.
        if (Engine.isSecondLoadWeapon)
        {
            foreach (var item in pb.savedWeapons)
            {
                pb.LoadWeapon(item.Key, item.Value);
            }
        }
        else
        {
            foreach (var item in pb.startupWeapons)
            {
                pb.LoadWeapon(item.Key, item.Value);
            }
        }
    }

    public virtual void EventByTime(float time)
    {
        // Only the zero-time event acts here; other times do nothing in the base class.
        if (time == 0)
        {
            SpawnPlayer(playerPoints.GetRandomPoint());
            PutAllWeaponsInInventory();
        }

    }

    public void SpawnPlayer(Transform point = null)
    {
        // The Unity null check also treats a destroyed Transform as missing and falls back to a
        // random point.
        if (!point)
        {
            point = playerPoints.GetRandomPoint();
        }

       Links.playerTransform.position = point.position;
        Engine.player.rotationAux = point.rotation;
        // The camera yaw is set to the spawn point's Y rotation, so the view faces the same way as
        // the player.
        Engine.playerTransfrom.GetComponent<CameraBehaviour>().camAngleX = point.rotation.eulerAngles.y;
    }

    public virtual void NextWave()
    {

    }

    public virtual void WaveCompleted()
    {

    }

    public virtual void EnemyDeath(NPCBase value)
    {
    }

    public virtual void EnemyRespawnByDistance(NPCBase value)
    {
    }
}
