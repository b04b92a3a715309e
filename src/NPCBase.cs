/*
 * Drives a non-player character in a Unity scene: a NavMeshAgent moves it, an Animator plays
 * states chosen through ChangeAction, and incoming hits arrive through the IDamagable Damage
 * method. Update runs every frame and, for Aggro and Static NPCs, refreshes the distance to the
 * player before calling Logic on a timer, which picks idle, move, attack or ranged-idle; civilians
 * instead wander between random navmesh vertices. ActionCallback applies the actual hit on the
 * target and returns the NPC to an idle state. Damage lowers armor or health and handles
 * headshots, knockdowns and fleeing. Death scores the kill, DeathProcess (ticked by Update) clears
 * colliders, drops loot and destroys or hands the NPC back to the game mode, and Restore can
 * revive it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AldaNia;
using UnityEngine.AI;
using Sirenix.OdinInspector;
using EnemyActions = GameEngine.EnemyActions;
using DamageTypes = GameEngine.DamageTypes;

/// <summary>
/// Members used here but not declared in this class, such as dead, health, currentHealth,
/// currentArmor, animator, ToggleRagdoll and AddForce, are inherited from Character.
/// </summary>
public class NPCBase : Character, IDamagable
{
    #region Constants
    /// <summary>
    /// Passing precomputed ints to Animator.CrossFade avoids hashing state names on every
    /// transition; each value must match the state name in its trailing comment.
    /// </summary>
    private const int HASH_IDLE        = 2081823275; //Animator.StringToHash("Idle");
    private const int HASH_RUN         = 472647562; //Animator.StringToHash("Run");
    private const int HASH_HIT         = 1654612129; //Animator.StringToHash("Hit");
    private const int HASH_GET_UP_BACK = -1778391015; //Animator.StringToHash("Get-Up-Back");
    private const int HASH_GET_UP_FRONT = 584408592; //Animator.StringToHash("Get-Up-Front");
    #endregion

    #region "Variables"

    /// <summary>
    /// Acts as the NPC's state machine; Update, Logic and ActionCallback all branch on it, and
    /// within this class it is written only at the end of ChangeAction.
    /// </summary>
    public EnemyActions currentAction = EnemyActions.Idle;
    /// <summary>
    /// Civilians wander and flee, Aggro NPCs chase the player inside aggroDistance and attack, and
    /// Static NPCs get a destination but Logic only switches them among Idle, IdleRanged and
    /// Attack, all of which stop the agent.
    /// </summary>
    public enum BehaviorType
    {
        Civilian = 0,
        Aggro = 1,
        Static
    }

    public enum WeaponType {
        Melee,
        Ranged
    }

    public enum Events
    {
        DieInCar,
        DieInBike,
        ThrownFromCar,
        ThrownFromBike,
        ExplodedVehicle,
    }

    /// <summary>
    /// Logic reschedules it with GameEngine.Engine.ENEMY_LOGIC_DELAY, and Awake staggers the first
    /// run by 0.1–0.5 s so NPCs spawned together do not think on the same frame.
    /// </summary>
    float nextLogicTime; //Time to process the next AI state Logic. Runs every 0.7 seconds

    /// <summary>
    /// Logic starts an attack only once Time.time passes this, then pushes it forward by
    /// data.attackDelay.
    /// </summary>
    float nextShootTime; //Time to process the next shoot
    Transform attackTarget;
    float targetDistance; //Distance to target
    /// <summary>
    /// True whenever attackTarget has a parent transform; it triples outgoing damage and widens
    /// some attack distances.
    /// </summary>
    bool targetInVehicle;
    float nextRespawnByDistance; //Time to process the next S.O. respawn by distance
    /// <summary>
    /// Together with deathProcessStage, reset in ChangeAction(Death) and advanced by DeathProcess
    /// through stages 0, 1 and 2.
    /// </summary>
    float deathProcessTimer;
    int deathProcessStage;
    public Transform head;
    /// <summary>
    /// Remembered so that Restore can scale the hidden head back up on respawn.
    /// </summary>
    bool deathByHeadshot;

    [HideInInspector]
    public bl_IndicatorInfo indicator;

    public int aggroDistance;
    public float rangedAcc;
    public GameObject rangedMuzzle;
    public WeaponType type;
    /// <summary>
    /// Added to the ranged hit chance; it starts at 5, so the first ranged shot always passes the
    /// roll because Random.value never exceeds 1.
    /// </summary>
    private float rangedinc = 5;
    public BehaviorType behtype;

    [SerializeField]
    public float attack = 10;

    [HideInInspector]
    public float reward = 10;

    public bool isSitInCar;                                                     // Sit NPC
    private int idBotSpawnPoint;                                                // Index spawn point, to update the deployment at the base


    public bool isMissionDeath;
    bool isStart;

    public bool isTutorialBots;

	public CharacterData data;							    //The ScriptableObject data

	NavMeshAgent agent;				//NPC Navigation component
	AudioSource audio;				//NPC Voices
    
	float status;

    Vector3 minBoundsPoint;
    Vector3 maxBoundsPoint;
    /// <summary>
    /// GetRandomTargetPoint samples a vertex only while this is negative, and nothing in this class
    /// assigns it, so every call samples.
    /// </summary>
    float boundsSize = float.NegativeInfinity;
    bool findTarget;

    byte resetPathTick = 0x0;

    /// <summary>
    /// Base agent speed captured in Awake; knockdown recovery and Restore put it back, and fleeing
    /// civilians run at three times this value.
    /// </summary>
    float prevspeed;
    #endregion




    [HideInInspector]
    public bool isPlayerDead;
    /// <summary>
    /// Unity calls Awake before OnEnable, so agent and prevspeed are already set when Restore runs
    /// here; Restore(Vector3.zero) does not warp and only revives an NPC left in the Death action.
    /// </summary>
    private void OnEnable()
    {
        isPlayerDead = GameEngine.Engine.player.dead;
        // Subscribed on enable and removed in OnDisable, so a disabled NPC receives no
        // player-death events.
        SCEventsManager.OnPlayerDie += EventPlayerDie;
        Restore(Vector3.zero);
        // Looked up again on every enable by scanning the scene; Death uses it to raise the police
        // rating.
        policeController = FindObjectOfType<PoliceController>();
    }

    private void OnDisable()
    {
        SCEventsManager.OnPlayerDie -= EventPlayerDie;
    }

    private void EventPlayerDie(bool heDead)
    {
        
    }

 

    [HeaderAttribute("Components")]
    public ParticleSystem healthBar;

    public bool isBoss;

    public override void Awake()
	{
		// The base Awake runs first so inherited state is ready before this method reads data and
		// the agent.
		base.Awake();

		//Init our next logic
		nextLogicTime = Time.time + Random.Range(0.1f, 0.5f);
        // Create time delay before starting shoots
        if(!Preferences.GetBool("tutorial_completed") && isTutorialBots)
        {
            // Tutorial bots wait a fixed 5 s before their first shot until the tutorial_completed
            // preference is set; every other NPC may shoot within 0.1–0.5 s.
            nextShootTime = Time.time + 5;
        }
        else
        {
            nextShootTime = Time.time + Random.Range(0.1f, 0.5f);
        }

		//Cache components
		audio = GetComponent<AudioSource>();
		agent = GetComponent<NavMeshAgent>();
        
        //Apply the settings from the ScriptableObject
        agent.speed = data.moveSpeed;
        // Stored after data.moveSpeed is applied so later speed resets return to the configured
        // value.
        prevspeed = agent.speed;

        // The target is always the player's transform; no other target is chosen anywhere in this
        // class.
        attackTarget = GameEngine.Engine.playerTransfrom;

        if (!isIdleCivil)
        {
            agent.speed = data.moveSpeed;
            attackTarget = GameEngine.Engine.playerTransfrom;

            // Only Aggro and Static NPCs get an on-screen indicator; Death hides it and Restore
            // unhides it for the same two types.
            switch (behtype)
            {
                case BehaviorType.Aggro:
                    {
                        indicator = bl_IndicatorUtils.SetIndicator(gameObject, true, data.indicatorSprite);
                    }
                    break;

                case BehaviorType.Static:
                    {
                        indicator = bl_IndicatorUtils.SetIndicator(gameObject, true, data.indicatorSprite);
                    }
                    break;
            }
        }

        // Cached for Death (rampage scoring and story mission counts) and DeathProcess (loot
        // drop); the loot component may be absent, and DeathProcess checks for that.
        modeRampage = FindObjectOfType<ModeRampage>();
        spawnWeaponsOnDeath = GetComponent<SpawnWeaponsOnDeath>();
        missionController = FindObjectOfType<MissionController>();

    }

    /// <summary>
    /// Used by Restore, which only needs the ragdoll off; unlike RagdollDisable it plays no get-up
    /// animation.
    /// </summary>
    void RagdollDisableForRespawn()
    {
        ToggleRagdoll(false);
    }



    /// <summary>
    /// Invoked by name after knockdowns. If the NPC died while ragdolled it stays down; otherwise
    /// it plays a get-up and regains its base speed, which a civilian knockdown had set to zero.
    /// </summary>
    void RagdollDisable()
    {
        if (dead == true) return;
        ToggleRagdoll(false);
        ChangeAction(EnemyActions.GetUp);
        agent.speed = prevspeed;
        
    }
    public bool isIdleCivil;

    /// <summary>
    /// Scaling to zero hides the head; hiding also plays the headshot effect and the UI headshot
    /// feedback, while showing it again does nothing else.
    /// </summary>
    void ToggleHead(bool value)
    {
        head.localScale = value ? Vector3.one : Vector3.zero;
        if (!value)
        {
            PoolManager.headshot.Play(head.position);
            GameEngine.Engine.UI.ChangeStrikeImage(5, 5, false);
            GameEngine.Engine.UI.isActiveHeadShot = true;
            GameEngine.Engine.UI.headshotAnimation.Play();
        }
        
    }

    void LookAtTarget()
    {
        //Rotate to target point slowly
        Vector3 relative = (attackTarget.position - transform.position);
        // Zeroing the height keeps the rotation to yaw only, so the NPC never tilts toward a
        // target above or below it.
        relative.y = 0f;
        // The blend factor is 10 × deltaTime; at 60 fps that is about 0.17 of the remaining angle
        // per frame, giving a smooth turn rather than a snap.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(relative), 10f * Time.deltaTime);
    }
    bool isSecondCall = false;
    /// <summary>
    /// Interprets an int according to currentAction: during Attack, 1 applies the hit and 2 ends
    /// the attack in IdleRanged; Roar, Hit and GetUp all end in None so the next Logic tick picks a
    /// new action; Move replays the move animation.
    /// </summary>
    public void ActionCallback(int value)
    {
        switch (currentAction)
        {
            case EnemyActions.Attack:
                {
                    switch (value)
                    {
                        case 1:
                            // Distance and visibility are checked again at the moment of impact,
                            // so a player who has left range or cover during the swing takes no
                            // damage.
                            if (targetDistance < CalculateAttackDistance() && CalculateVisible())
                            {
                               float hitChance = rangedAcc/2;

                                if (attackTarget.root.GetComponentInChildren<PlayerBase>().health * 0.2f > attackTarget.root.GetComponentInChildren<PlayerBase>().currentHealth)
                                {
                                    hitChance = rangedAcc/2;
                                }

                                if (data.audioShoot.Length > 0)
                                {
                                    audio.PlayOneShot(data.audioShoot.Random());
                                }

                                // The muzzle object is shown only for ranged weapons; case 2 and
                                // the Hit callback hide it again.
                                if (rangedMuzzle) rangedMuzzle.SetActive(type == WeaponType.Ranged);

                                if (!isBoss)
                                {
                                    // Example: rangedAcc 0.6 gives hitChance 0.3. After a hit
                                    // rangedinc is 0, so the next shot hits 30% of the time; each
                                    // miss adds 0.05, so after 14 straight misses the threshold
                                    // reaches 1.0.
                                    if (Random.value < hitChance + rangedinc && type == WeaponType.Ranged)
                                    {
                                        if (targetInVehicle)
                                        {
                                            // With the player in a vehicle, the root object's
                                            // IDamagable takes triple damage instead of the
                                            // player's own.
                                            attackTarget.root.GetComponent<IDamagable>().Damage(attack * 3f, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                        else
                                        {
                                            attackTarget.GetComponentInParent<IDamagable>().Damage(attack, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }

                                        rangedinc = 0;
                                    }
                                    else if (type != WeaponType.Ranged)
                                    {
                                        // Melee NPCs that are not bosses skip the roll entirely,
                                        // so every melee strike that passes the range and
                                        // visibility checks lands.
                                        if (targetInVehicle)
                                        {
                                            attackTarget.root.GetComponent<IDamagable>().Damage(attack * 3f, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                        else
                                        {
                                             attackTarget.GetComponentInParent<IDamagable>().Damage(attack, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                    }
                                    else
                                    {
                                        rangedinc += 0.05f;
                                    }
                                }
                                else
                                {
                                    // Bosses make no hit roll with either weapon type.
                                    if (type != WeaponType.Ranged)
                                    {
                                        if (targetInVehicle)
                                        {
                                            attackTarget.root.GetComponent<IDamagable>().Damage(attack * 3f, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                        else
                                        {
                                            attackTarget.GetComponentInParent<IDamagable>().Damage(attack, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                        // A melee boss follows its weapon hit with a second hit of
                                        // the same amount typed as Explosion, sent to the
                                        // IDamagable above attackTarget even when the player is in
                                        // a vehicle.
                                        attackTarget.GetComponentInParent<IDamagable>().Damage(attack, transform, DamageTypes.Explosion, Vector3.zero, 0f);
                                    }
                                    else
                                    {
                                        if (targetInVehicle)
                                        {
                                            attackTarget.root.GetComponent<IDamagable>().Damage(attack * 3f, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                        else
                                        {
                                            attackTarget.GetComponentInParent<IDamagable>().Damage(attack, transform, DamageTypes.Weapon, Vector3.zero, 0f);
                                        }
                                    }
                                }
                            }
                            break;

                        case 2:
                            ChangeAction(EnemyActions.IdleRanged);
                            
                            // The ranged muzzle is hidden once the attack finishes.
                            if (type == WeaponType.Ranged && rangedMuzzle) rangedMuzzle.SetActive(false);
                            break;
                    }
                }
                break;

            case EnemyActions.Roar:
                // None has no case in ChangeAction, so it only records the action; Logic's default
                // branch then chooses the next one.
                ChangeAction(EnemyActions.None);
                break;
            case EnemyActions.Hit:
                ChangeAction(EnemyActions.None);
                if (type == WeaponType.Ranged && rangedMuzzle) rangedMuzzle.SetActive(false);
                break;
            case EnemyActions.GetUp:
                ChangeAction(EnemyActions.None);
                break;
            case EnemyActions.Move:
                animator.CrossFade(data.moveHash, 0.15f);
                break;
        }
    }
    /// <summary>
    /// Most cases return early when the requested action is already current, so a looping animation
    /// is not restarted; Roar, Hit and GetUp have no such guard and replay on every call.
    /// </summary>
    void ChangeAction(EnemyActions value)
    {
        switch (value)
        {
            case EnemyActions.Idle:
                {
                    if (currentAction == value)
                        return;

                    // When the agent component is inactive, both the stop and the crossfade are
                    // skipped, but currentAction still changes below.
                    if (agent.isActiveAndEnabled)
                    {
                        agent.isStopped = true;
                        animator.CrossFade(HASH_IDLE, 0.15f);
                    }
                }
                break;

            case EnemyActions.IdleRanged:
                {
                    if (currentAction == value)
                        return;

                    if (agent.isActiveAndEnabled)
                    {
                        agent.isStopped = true;
                        animator.CrossFade(data.idleRanged, 0.15f);
                    }
                }
                break;

            case EnemyActions.Move:
                {
                    if (currentAction == value)
                        return;

                    // Unlike Idle and Run, this case does not check whether the agent is active
                    // before resuming it.
                    agent.isStopped = false;
                    animator.CrossFade(data.moveHash, 0.15f);
                }
                break;

            case EnemyActions.Run:
                {
                    if (currentAction == value)
                        return;

                    if (agent.isActiveAndEnabled)
                    {
                        agent.isStopped = false;
                        animator.CrossFade(HASH_RUN, 0.15f);
                    }
                }
                break;

            case EnemyActions.Attack:
                {
                    if (currentAction == value)
                        return;

                    agent.isStopped = true;
                    // A random entry from data.attackHashes is chosen on each new attack; layer -1
                    // and a start time of 0.01 begin the clip just past its start.
                    animator.CrossFade(data.attackHashes[Random.Range(0, data.attackHashes.Length)], 0.15f, -1, 0.01f);
                }
                break;

            case EnemyActions.Roar:
                agent.isStopped = true;
                animator.CrossFade(data.roarHash, 0.1f, -1, 0.01f);
                //Roaring sound
                if (data.audioEmotion.Length > 0)
                {
                    audio.PlayOneShot(data.audioEmotion.Random());
                }
                break;

            case EnemyActions.Hit:
                {
                    // Idle civilians keep moving while the hit animation plays; every other NPC
                    // stops.
                    if (!isIdleCivil) agent.isStopped = true;
                    animator.CrossFade(HASH_HIT, 0.1f, -1, 0.01f);
                }
                break;

            case EnemyActions.Ragdoll:
                {
                    if (currentAction == value)
                        return;

                    ToggleRagdoll(true);
                    if (agent.isActiveAndEnabled)
                    {
                        agent.isStopped = true;
                    }
                }
                break;

            case EnemyActions.GetUp:
                // The get-up clip depends on which way the ragdoll landed, and its one-second
                // blend smooths the change from ragdoll to animation.
                if (!IsFaceToGround())
                {
                    animator.CrossFade(HASH_GET_UP_FRONT, 1f);
                }
                else
                {
                    animator.CrossFade(HASH_GET_UP_BACK, 1f);
                }
                break;

            case EnemyActions.Death:
                {
                    if (currentAction == value)
                        return;

                    // Death in rampage mode
                    if (Game.currentTypeGame == Game.TypeGame.Rampage)
                    {
                        if (behtype != BehaviorType.Civilian)
                        {
                            modeRampage.AddScores(this);
                        }
                    }
                    // Death in wave mode
                    else if (Game.currentTypeGame == Game.TypeGame.Wave)
                    {
                        GameEngine.Engine.Status.enemiesCount--;
                    }
                    // Death in story mode
                    else if (Game.currentTypeGame == Game.TypeGame.Story)
                    {
                        if (Preferences.GetBool("story_mode") && behtype != BehaviorType.Civilian)
                        {
                            missionController.CheckEnemyCount();
                        }
                    }

                    if (!isIdleCivil)
                    switch (behtype)
                    {
                        case BehaviorType.Aggro:
                            bl_IndicatorManager.Hide(ref indicator);
                            break;

                        case BehaviorType.Static:
                            bl_IndicatorManager.Hide(ref indicator);
                            break;
                    }

                    // Resetting here makes DeathProcess time its stages from the moment of death.
                    deathProcessTimer = 0f;
                    deathProcessStage = 0;

                    ToggleRagdoll(true);
                    if (agent.isActiveAndEnabled)
                    {
                        // Halts navigation only if the agent is active, so a ragdolled body is not
                        // dragged along its path.
                        agent.Stop();
                    }
                }
                break;
        }

        // Assigned last so that the guards above compare the request against the previous action.
        currentAction = value;
    }

    /// <summary>
    /// Example with data.attackDistance 10: an Aggro melee NPC reaches 20 against a vehicle and 10
    /// on foot; an unhurt Static NPC reaches 50 against a vehicle; a damaged Static NPC on foot
    /// reaches 90% of the player camera's far clip plane, e.g. 900 for a plane of 1000. Civilians
    /// fall through to 10.
    /// </summary>
    float CalculateAttackDistance()
    {
        switch (behtype)
        {
            case BehaviorType.Aggro:
                switch (type)
                {
                    case WeaponType.Melee:
                        return targetInVehicle ? data.attackDistance * 2f : data.attackDistance;

                    case WeaponType.Ranged:
                        return data.attackDistance;
                }
                break;

            case BehaviorType.Static:
                // Any damage taken makes currentHealth differ from health, and from then on this
                // longer reach applies.
                if (currentHealth != health)
                {
                    return targetInVehicle ? data.attackDistance * 5f : AIContoller.manager.playerCamera.camera.farClipPlane * 0.90f;
                }
                return targetInVehicle ? data.attackDistance * 5f : data.attackDistance;
        }

        return data.attackDistance;
    }

    void CalculateTargetDistance()
    {
        // Being parented to anything counts as sitting in a vehicle.
        targetInVehicle = attackTarget.parent != null;
        targetDistance = Vector3.Distance(transform.position, attackTarget.position);
    }

    /// <summary>
    /// Picks a new destination only once the agent has almost stopped (desired speed under 0.2), so
    /// a wandering civilian walks each leg to its end.
    /// </summary>
    protected virtual void MuckAbout() 
	{
		if (agent.desiredVelocity.magnitude < 0.2f) 
		{
            agent.SetDestination(GetRandomTargetPoint());
		}
	}

    /// <summary>
    /// Triangulates the whole navmesh on each call and returns one of its vertices at random; the
    /// integer overload excludes the upper bound, so the index stays within the array.
    /// </summary>
    Vector3 GetRandomTargetPoint()
    {
        Vector3 re = Vector3.zero;
        if (boundsSize < 0f) 
		{
			minBoundsPoint = Vector3.one * float.PositiveInfinity;
			maxBoundsPoint = -minBoundsPoint;
			var triangulation = NavMesh.CalculateTriangulation ();
			var vertices = triangulation.vertices;
			re = vertices[Random.RandomRange(0,vertices.Length)];
		}

        return re;
    }

    public void UpdateHealthBar()
    {
        ParticleSystem.MainModule main = healthBar.main;
        // Drives the particle's start width from currentHealth measured against health through
        // Normalize, and the bar is replayed to show the new value.
        main.startSizeX = currentHealth.Normalize(0f, health);

        healthBar.Play();
    }

    public bool canRespawn = true;

    /// <summary>
    /// Returns dead. Armor absorbs the whole hit while it is above zero, with nothing carried into
    /// health: with 5 armor, a 20-point hit leaves armor at -15 and health unchanged, and the next
    /// hit lands on health.
    /// </summary>
    public bool Damage(float value, Transform source, DamageTypes type, Vector3 hitPosition, float force)
    {
        if (dead == true) return true;

        bool destroyed = false;

        if (currentArmor > 0f)
            currentArmor -= value;
        else
            currentHealth -= value;

        switch (type)
        {
            case DamageTypes.Weapon:

                // A zero hitPosition means no hit point was given, so no headshot is possible. A
                // hit within 0.22 of the head deals an extra 50%: a 20-point shot takes 30 in
                // total and marks the head for removal if it kills.
                if (hitPosition != Vector3.zero && Vector3.Distance(head.position, hitPosition) < 0.22f)
                {
                    if (currentArmor > 0f)
                        currentArmor -= value * 0.5f;
                    else
                        currentHealth -= value * 0.5f;

                    destroyed = true;
                }

                break;

            case DamageTypes.Explosion:

                // Explosions knock a surviving NPC into ragdoll, push it away from the source and
                // schedule its get-up after 4.3 s; a lethal explosion leaves the ragdoll to Death.
                if (currentHealth > 0)
                {
                    ChangeAction(EnemyActions.Ragdoll);
                    AddForce((transform.position - source.position).normalized * force, ForceMode.VelocityChange);
                    Invoke("RagdollDisable", 4.3f);
                }
                break;
        }

        // The head is hidden before Death so the headshot effects play at the moment of the kill.
        if (currentHealth <= 0f)
        {
            if (destroyed) ToggleHead(false);

            Death(destroyed, source, force);
            UpdateHealthBar();
            return dead;
        }

        if (type != DamageTypes.Explosion)
        {
            // Being hit by something tagged Vehicle ragdolls the NPC with a fifth of the force (a
            // force of 50 pushes at 10) and it gets up after 3.7 s.
            if (source.CompareTag("Vehicle"))
            {
                ChangeAction(EnemyActions.Ragdoll);
                AddForce((transform.position - source.position).normalized * (force / 5), ForceMode.VelocityChange);
                Invoke("RagdollDisable", 3.7f);
            }
            else
            {
                // Only Aggro and Static NPCs play the hit reaction here; civilians react in the
                // switch below.
                switch (behtype)
                {
                    case BehaviorType.Aggro:
                        ChangeAction(EnemyActions.Hit);
                        break;

                    case BehaviorType.Static:
                        ChangeAction(EnemyActions.Hit);
                        break;                   
                }
            }
        }

        UpdateHealthBar();

        switch (behtype)
        {
            case BehaviorType.Civilian:
                if (type != DamageTypes.Explosion && !source.CompareTag("Vehicle"))
                {
                    // Civilians flee at three times their base speed. An explosion or a vehicle
                    // instead knocks them into ragdoll for 3.7 s.
                    agent.speed = prevspeed * 3;
                    ChangeAction(EnemyActions.Run);
                    break;
                }
                agent.speed = 0;
                    agent.isStopped = true;
                    ChangeAction(EnemyActions.Ragdoll);
                    Invoke("RagdollDisable", 3.7f);
                break;
        }

        if (dead == true) 
        {
            
            agent.speed = 0;
            agent.isStopped = true;
            ChangeAction(EnemyActions.Move);
        }
        return dead;
    }

    /// <summary>
    /// The dead guard keeps a second lethal hit from scoring the kill twice. dead is set before
    /// scoring, so any re-entry during scoring returns at once.
    /// </summary>
    public void Death(bool headshot, Transform source, float force)
    {
        if (dead == true) return;
        currentHealth = 0f;

        deathByHeadshot = headshot;
        dead = true;

        if (data.audioDeath.Length > 0)
        {
            audio.PlayOneShot(data.audioDeath.Random());
        }



        // Mission deaths skip kill counting, police rating and knockback, but the mode scoring in
        // ChangeAction(Death) still runs.
        if (!isMissionDeath)
        {
            switch (behtype)
            {
                case BehaviorType.Aggro:
                    if (force > 0) AddForce((transform.position - source.position).normalized * force, ForceMode.VelocityChange);

                    GameEngine.Engine.Status.RecordKill();
                    // Killing Aggro or Static police adds 1 to the police rating; other hostile
                    // kills add nothing.
                    if (isPolice) policeController.AddRaiting(1);
                    break;

                case BehaviorType.Static:
                    if (force > 0) AddForce((transform.position - source.position).normalized * force, ForceMode.VelocityChange);

                    GameEngine.Engine.Status.RecordKill();
                    if (isPolice) policeController.AddRaiting(1);
                    break;

                case BehaviorType.Civilian:
                    GameEngine.Engine.Status.RecordKill();
                    // A civilian kill lowers the live human count and raises the police rating by
                    // 1.5 for police, 4 for idle civilians and 1 otherwise.
                    AIContoller.manager.currentHumans--;

                    if (isPolice)
                    {
                        policeController.AddRaiting(1.5f);
                    }
                    else if (isIdleCivil)
                    {
                        policeController.AddRaiting(4);
                    }
                    else
                    {
                        policeController.AddRaiting(1);
                    }
                    // Reports an analytics event through AppMetrica and logs the same text.
                    AppMetrica.Instance.ReportEvent("[Игра] Убил прохожего");
                    Debug.Log("Убил прохожего");
                    break;
            }
        }


        // This final step does the mode-specific scoring, hides the indicator, turns on the
        // ragdoll and starts the DeathProcess timer.
        ChangeAction(EnemyActions.Death);
    }
    private PoliceController policeController;
    /// <summary>
    /// Waits one frame and ends; its parameters are not read.
    /// </summary>
    public IEnumerator Event(Events e, Vector3 point = default(Vector3), float value = 0)
    {
        yield return null;
    }


    /// <summary>
    /// A zero newPosition keeps the current position. The indicator is unhidden even for living
    /// NPCs, but revival only happens when currentAction is Death: the head is restored, speed and
    /// ragdoll reset, health refilled, dead cleared, and the action set to None so Logic picks the
    /// next one.
    /// </summary>
    public void Restore(Vector3 newPosition)
    {
        switch (behtype)
        {
            case BehaviorType.Aggro:
                indicator.hide = false;
                break;

            case BehaviorType.Static:
                indicator.hide = false;
                break;
        }

        if (newPosition != Vector3.zero) agent.Warp(newPosition);
        if (currentAction != EnemyActions.Death) return;
        if (deathByHeadshot)
        {
            deathByHeadshot = false;
            ToggleHead(true);
        }
        agent.speed = prevspeed;
        RagdollDisableForRespawn();

        currentHealth = health;

        dead = false;
        ChangeAction(EnemyActions.None);
    }

    /// <summary>
    /// Timeline after death: after 1.4 s colliders turn off and blood is drawn; after 2.4 s the
    /// death event fires, loot spawns, and the NPC is destroyed or handed to the current game mode.
    /// Stage 2 has no case, so nothing repeats afterwards.
    /// </summary>
    void DeathProcess()
    {
        deathProcessTimer += Time.deltaTime;

        switch (deathProcessStage)
        {
            case 0:
                if (deathProcessTimer > 1.4f)
                {
                    ToggleColliders(false);
                    deathProcessStage = 1;
                    DrawBloodOnGround();
                }
                break;
            case 1:
                if (deathProcessTimer > 2.4f)
                {
                    deathProcessStage = 2;
                    GameEngine.Engine.Events.OnEnemyDeath(this);
                    if (spawnWeaponsOnDeath != null)
                    {
                        spawnWeaponsOnDeath.SpawnLoot(transform);
                    }

					// With canRespawn false the object is destroyed; otherwise the current mode's
					// EnemyDeath decides what happens to it.
					if (!canRespawn) {
						Destroy (gameObject);
					} else {
						Game.currentMode.EnemyDeath (this);
					}
                }
				break;
		}
	}

    /// <summary>
    /// To controller the spawn of S.O
    /// </summary>
    void LogicRespawnByDistance()
    {
        // Only Aggro Logic calls this. A target more than 80 units away asks the game mode to
        // respawn the NPC and waits 3.5 s; otherwise it checks again in 1.5 s.
        if (Time.time < nextRespawnByDistance) return;

        if (targetDistance > 80) {
            nextRespawnByDistance = Time.time + 3.5f;
            Game.currentMode.EnemyRespawnByDistance(this);

        } else {
            nextRespawnByDistance = Time.time + 1.5f;
        }
    }

    /// <summary>
    /// We schedule the update of this function, that run
    /// every 700ms 
    /// </summary>
    void Logic()
    {
        float t = Time.time;

        // Rescheduled first so the early returns below still keep the regular cadence.
        nextLogicTime = t + GameEngine.Engine.ENEMY_LOGIC_DELAY;

        switch (behtype)
        {
            case BehaviorType.Static:
                // Roar, Hit and Attack are left alone until ActionCallback ends them, so Logic
                // does not cut an animation short.
                switch (currentAction)
                {
                    case EnemyActions.Roar:
                    case EnemyActions.Hit:
                    case EnemyActions.Attack:
                        return;
                    default:
                        // The destination is updated, but every action chosen below stops the
                        // agent, so a Static NPC turns and shoots without walking.
                        agent.destination = attackTarget.position;
                        if (targetDistance > CalculateAttackDistance() || !CalculateVisible())
                        {
                            ChangeAction(EnemyActions.Idle);
                        }
                        else if (Time.time > nextShootTime)
                        {
                            nextShootTime = t + data.attackDelay;
                            ChangeAction(EnemyActions.Attack);
                        }
                        else
                        {
                            ChangeAction(EnemyActions.IdleRanged);
                        }
                        break;
                }
                break;

            case BehaviorType.Aggro:
                switch (currentAction)
                {
                    case EnemyActions.Roar:
                    case EnemyActions.Hit:
                    case EnemyActions.Attack:
                        return;
                    default:
                        LogicRespawnByDistance();

                        if (targetDistance < CalculateAttackDistance() && CalculateVisible())
                        {
                            if (Time.time > nextShootTime)
                            {
                                nextShootTime = t + data.attackDelay;
                                ChangeAction(EnemyActions.Attack);
                            }
                            else
                            {
                                ChangeAction(EnemyActions.IdleRanged);
                            }
                        }
                        else
                        {
                            // A ranged NPC that cannot see the player heads toward it, but the
                            // aggroDistance check that follows decides the final state: with
                            // aggroDistance 30 and the player 40 away it switches to Move and then
                            // straight to Idle.
                            if (type != WeaponType.Melee && !CalculateVisible())
                            {
                                agent.destination = attackTarget.position;
                                ChangeAction(EnemyActions.Move);
                                 
                            }
                            if (aggroDistance > targetDistance)
                            {
                                agent.destination = attackTarget.position;
                                ChangeAction(EnemyActions.Move);
                            }
                            else
                            {                                
                                // Stopped explicitly because ChangeAction(Idle) returns early when
                                // already Idle and skips the stop when the agent is inactive.
                                agent.isStopped = true;
                          
                                ChangeAction(EnemyActions.Idle);
                            }
                        }
                        break;
                }
                break;

            case BehaviorType.Civilian:
                if (agent.enabled)
                {
                    // No decision while a path is still being computed, so MuckAbout does not
                    // stack destinations.
                    if (agent.pathPending)
                    {
                        return;
                    }

                    // A fleeing civilian keeps its Run state and triple speed; only non-fleeing
                    // ones fall back to Move.
                    if (currentAction != EnemyActions.Run)
                    {
                        ChangeAction(EnemyActions.Move);
                    }

                    MuckAbout();
                }
                break;
        }
    }

    void Update()
    {
        // DeathProcess runs every frame while dying, before the early return below stops all other
        // logic.
        if (currentAction == EnemyActions.Death)
        {
            DeathProcess();
        }

        // Ragdolled and getting-up NPCs skip logic; Invoke("RagdollDisable") and ActionCallback
        // bring them back.
        switch (currentAction)
        {
            case EnemyActions.Death:
            case EnemyActions.Ragdoll:
            case EnemyActions.GetUp:
                return;
        }

        switch (behtype)
        {
            case BehaviorType.Aggro:
                // Distance is refreshed every frame, not only on Logic ticks, because LookAtTarget
                // and the range checks depend on it.
                CalculateTargetDistance();

                //Time to do our logic
                if (Time.time > nextLogicTime)
                {
                    Logic();
                }

                //Look at target if it's too close
                if (targetDistance <= CalculateAttackDistance())
                {
                    LookAtTarget();
                }
                break;
            case BehaviorType.Static:
                CalculateTargetDistance();

                //Time to do our logic
                if (Time.time > nextLogicTime)
                {
                    Logic();
                }

                //Look at target if it's too close
                if (targetDistance <= CalculateAttackDistance())
                {
                    LookAtTarget();
                }
                break;

            case BehaviorType.Civilian:
                // Civilians never compute target distance; they only run their timed wandering
                // logic.
                if (Time.time > nextLogicTime)
                {
                    Logic();
                }
                break;
        }
    }

    private ModeRampage modeRampage;
    private SpawnWeaponsOnDeath spawnWeaponsOnDeath;
    private MissionController missionController;


    /// <summary>
    /// Calculates the H.P of the NPC
    /// </summary>
    /// <param name="multiplier"></param>
    public void CalculateHP(float multiplier)
    {

        // Example: defaultHP 100, a difficulty factor of 1.5 and multiplier 2 give 300 health.
        // currentHealth is refilled too, so calling this mid-fight heals the NPC.
        health = data.defaultHP * SettingsManager.difficultyFactor() * multiplier;
        currentHealth = health;
    
}

    /// <summary>
    /// Calculates the damage of NPC
    /// </summary>
    /// <param name="multiplier"></param>
    public void CalculateDamage(float multiplier)
    {
        // Same scaling as health: defaultDamage 10, factor 1.5 and multiplier 2 give 30 per hit
        // (90 against a vehicle).
        attack = data.defaultDamage * SettingsManager.difficultyFactor() * multiplier;
	}

    /// <summary>
    /// Calculate the reward of NPC
    /// </summary>
    /// <param name="multiplier"></param>
    public void CalculateReward(float multiplier)
    {
        // Unlike health and damage, the reward is not scaled by difficulty.
        reward = data.defaultReward * multiplier;
    }

    /// <summary>
    /// Melee NPCs always count as seeing the target. Ranged NPCs sphere-cast (radius 0.7) from the
    /// head along their facing, out to the attack distance, and see the target only if the first
    /// collider hit is tagged Player or Vehicle, so LookAtTarget must have turned them first.
    /// </summary>
    public bool CalculateVisible()
    {
        if (type != WeaponType.Melee)
        {
            RaycastHit hit;
            Physics.SphereCast(head.transform.position, 0.7f, transform.TransformDirection(Vector3.forward), out hit, CalculateAttackDistance());

                // When the cast hits nothing, hit.collider is null and the result is false.
                if (hit.collider)
                {
                    if (hit.collider.tag == "Player" || hit.collider.tag == "Vehicle")
                    {
                        return true;
                    }
                }
            return false;
        }
        return true;
    }


    public bool isPolice;


    /// <summary>
    /// Corners are cleared first so a failed calculation leaves no stale path behind; the result is
    /// NavMesh.CalculatePath's success flag.
    /// </summary>
    public static bool GetPath(NavMeshPath path, Vector3 fromPos, Vector3 toPos, int passableMask)
    {
        path.ClearCorners();
        if (!NavMesh.CalculatePath(fromPos, toPos, passableMask, path))
        {
            return false;
        }
       
        return true;
    }

    /// <summary>
    /// Sums the straight segments between corners: corners (0,0,0), (3,0,4) and (3,0,10) give 5 + 6
    /// = 11. An invalid path yields 0, while a partial path is still measured.
    /// </summary>
    public static float GetPathLength(NavMeshPath path)
    {
        float lng = 0.0f;
        if ((path.status != NavMeshPathStatus.PathInvalid))
        {
            // Calculate the real path length by adding up the lengths of each segment.
            for (int i = 1; i < path.corners.Length; ++i)
            {
                lng += Vector3.Distance(path.corners[i - 1], path.corners[i]);
            }
        }

        return lng;
    }
}
