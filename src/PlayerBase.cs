/*
 * Drives the player character: input, locomotion, aiming poses, weapon inventory, damage, ragdoll
 * and death, with ammo persisted to PlayerPrefs. Each frame Update saves ammo on a 30-second
 * timer, refreshes animator info, then runs movement, the ground check and footsteps. LateUpdate
 * runs after animation to blend the spine and aim-helper rotations. Weapons sit in the `weapons`
 * list, indexed by currentWeaponID; pickups, bonuses and loads append to it, and the
 * WeaponSwitchProgress coroutine swaps the held weapon partway through a timed switch. Shared
 * flags such as dead, freezeController, equippedWeapon, takenWeapon and navAgentActive gate input,
 * movement and weapon handling across the methods.
 */
using GameEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sirenix.Serialization;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class PlayerBase : Character, IDamagable
{
    /// <summary>
    /// Animator state hash that Damage plays on a hit that is neither lethal nor an explosion; it
    /// goes straight to animator.Play, so it must match a state in the controller.
    /// </summary>
    const int HASH_HIT = 1654612129;

    /// <summary>
    /// Raised by EquipWeaponOn and at the midpoint of WeaponSwitchProgress, after currentWeapon has
    /// been reassigned, so subscribers read the new weapon.
    /// </summary>
    public event Action OnWeaponSwitch;

    public void ActionCallback(int value)
    {

    }

    //Save/Load

    const float TIME = 30f;
    /// <summary>
    /// Counts down in Update. When it drops below zero it resets to TIME (30 seconds) and SaveAmmo
    /// runs, so ammo is written about every 30 seconds; Start primes it to TIME.
    /// </summary>
    float timer;

    /// <summary>
    /// Writes one PlayerPrefs string and one int per carried weapon, keyed by Engine.playerId
    /// joined to the weapon id. Nothing is written until the tutorial_completed preference is true.
    /// </summary>
    public void SaveAmmo()
    {
        if (Preferences.GetBool("tutorial_completed")==true)
        {
            // savedWeapons is rebuilt from the carried list, so clearing first keeps ids left from
            // an earlier save or from LoadAmmo from colliding with Add.
            savedWeapons.Clear();

            // Marks, per player id, that weapons have been saved at least once; after the first
            // save this check finds the flag already set.
            if (!PlayerPrefsUtility.GetBool("isSecondLoadWeapon" + Engine.playerId, false))
            {
                PlayerPrefsUtility.SetBool("isSecondLoadWeapon" + Engine.playerId, true);
            }
            
            foreach (WeaponBase i in weapons)
            {
                savedWeapons.Add(i.id, i.reloadBullets);
                // The key is a plain concatenation of prefix, player id and weapon id, with no
                // separator: player id 1 and WeaponID.Minigun give "weapon1Minigun".
                PlayerPrefs.SetString("weapon" + Engine.playerId + i.id, i.id.ToString());
                // Stores reserve plus the loaded clip, so 60 in reserve with 12 loaded is saved as
                // 72.
                PlayerPrefs.SetInt("bullets" + Engine.playerId + i.id, i.reloadBullets + i.currentAmmo);
            }
        }
    }

    /// <summary>
    /// Rebuilds savedWeapons by probing every entry of allWeapons. A weapon counts only when its
    /// stored string equals its own id text, which is what SaveAmmo writes. The ContainsKey check
    /// keeps a repeated id in allWeapons from being added twice.
    /// </summary>
    public void LoadAmmo()
    {
        savedWeapons.Clear();
        foreach (WeaponBase i in allWeapons)
        {
            if (i.id.ToString() == PlayerPrefs.GetString("weapon" + Engine.playerId + i.id))
            {
                if (!savedWeapons.ContainsKey(i.id))
                {
                    savedWeapons.Add(i.id, PlayerPrefs.GetInt("bullets" + Engine.playerId + i.id));
                }
            }
        }        
    }

    /// <summary>
    /// kickCD starts at 5, the threshold Kick tests, so the kick is available from the first frame.
    /// savedWeapons is created here, which replaces any serialized value, because Start's LoadAmmo
    /// clears and fills it.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        kickCD = 5;
        rb = GetComponent<Rigidbody>();
        savedWeapons = new Dictionary<WeaponID, int>();
    }

    /// <summary>
    /// Hands movement to the NavMeshAgent. The rigidbody goes kinematic so physics does not fight
    /// the agent, and Speed and Move are forced to walking values. PlayerMovement returns early
    /// while navAgentActive is set, and LateUpdate gives control back once stick input arrives
    /// while the player is unparented.
    /// </summary>
    public void GoTo(Transform target)
    {
        navAgentActive = true;
        navAgentTarget = target;

        animator.SetFloat(ANIM_SPEED, 2);
        animator.SetFloat(ANIM_MOVE, 5);

        nav.enabled = true;
        nav.SetDestination(target.position);
        rb.isKinematic = true;
    }

    /// <summary>
    /// Shows the weapon at currentWeaponID, points the IK hands at its grip transforms and marks it
    /// equipped; with no weapon taken, only the switch event fires. GetCurrentWeapon indexes the
    /// list directly, so currentWeaponID must be in range.
    /// </summary>
    void EquipWeaponOn()
    {        
        if (takenWeapon)
        {
            currentWeapon = GetCurrentWeapon();
            leftHandInWeapon = currentWeapon.leftHand;
            rightHandInWeapon = currentWeapon.rightHand;
            currentWeapon.ToggleRenderer(true);
            equippedWeapon = true;
            ik.SetHands(leftHandInWeapon, rightHandInWeapon, currentWeapon.usingLeftHand, true);
            currentWeapon.playerIK = ik;
        }
        if (OnWeaponSwitch != null)
        {
            OnWeaponSwitch();
        }
    }

    /// <summary>
    /// Holsters the current weapon: IK off, firing stopped and, by default, the model hidden.
    /// nextWeaponByGrenade passes false to keep it visible. It returns at once when nothing is
    /// equipped, so a second call has no further effect.
    /// </summary>
    void EquipWeaponOff(bool hideCurrent = true)
    {
        if (!equippedWeapon)
        {
            return;
        }

        ik.active = false;
        equippedWeapon = false;

        currentWeapon.StopShoot();
        if (hideCurrent)
        {
            currentWeapon.ToggleRenderer(false);
        }        
    }

    /// <summary>
    /// Switches to ragdoll, returning early if isRagdoll is already set. The weapon is holstered
    /// and hidden, and the main rigidbody goes kinematic while the ragdoll is on. freezeController
    /// stays true until UpdateAnimatorInfo sees a wake-up-tagged state nearly finish. The nav agent
    /// is also dropped.
    /// </summary>
    public void RagdollEnable()
    {
        if (isRagdoll)
        {
            return;
        }

        aim = false;
        EquipWeaponOff(true);

        rb.isKinematic = true;
        ToggleRagdoll(true);

        grounded = false;
        freezeController = true;

        navAgentActive = false;
        nav.enabled = false;
    }

    /// <summary>
    /// Restores the animated body and plays a get-up clip that matches whether the ragdoll lies
    /// face down. freezeController is not cleared here; UpdateAnimatorInfo does that once a state
    /// tagged ANIM_TAG_WAKEUP reaches 98 percent of its cycle.
    /// </summary>
    public void RagdoolDisable()
    {
        if (!isRagdoll)
        {
            return;
        }

        ToggleRagdoll(false);

        rb.isKinematic = false;

        if (IsFaceToGround())
        {
            animator.Play("Get Up Front");
        }
        else
        {
            animator.Play("Get Up Back");
        }
    }

    [Range(-1, 1)] public float bellyOffset;

    public enum Direction { Forward, Back, Up, Down, Left, Right }

    [Header("Change this if holding weapons looks weird")]
    public Direction spineFacingDirection;
    public int bagLimit = 5;
    /// <summary>
    /// A full switch lasts one and a half times this value: half before the swap, then the full
    /// value before switchingWeapons clears. With 0.5 that is 0.25 s plus 0.5 s.
    /// </summary>
    public float switchWeaponTime = 0.5f;

    [HideInInspector] public bool climbHit;

    public enum Events { DieInCar, DieInBike, ThrownFromCar, ThrownFromBike, ExplodedVehicle, FallFromBike };

    /// <summary>
    /// Coroutine for vehicle events. Only DieInCar, DieInBike and FallFromBike do anything; every
    /// other value just waits 0.1 s. On a fall, a living player is ragdolled, given an impulse of
    /// 35 along its facing and stood up after 2.3 s; the impulse is applied whether or not the
    /// player is dead.
    /// </summary>
    public IEnumerator Event(Events e, Vector3 point = default(Vector3), float value = 0)
    {
        if (e == Events.DieInCar)
        {
            // Detaches the player from the vehicle's transform before the shared death handling
            // runs.
            transform.SetParent(null);
            DieProcess();
        }
        else if (e == Events.DieInBike)
        {
            transform.SetParent(null);
        }
        else if (e == Events.FallFromBike)
        {
            if (!dead)
            {
                RagdollEnable();
            }
            AddForce(transform.forward * 35f, ForceMode.Impulse);

            if (!dead)
            {
                yield return new WaitForSeconds(2.3f);
                RagdoolDisable();
            }
        }

        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Input entry for cycling weapons. It does nothing while frozen or in a vehicle; with a weapon
    /// in hand it advances to the next one, otherwise it draws the current one if any has been
    /// taken.
    /// </summary>
    public void ChangeWeapon()
    {
        if (freezeController || currentVehicle != null)
        {
            return;
        }

        if (equippedWeapon)
        {
            nextWeapon();
        }
        else if (takenWeapon)
        {
            EquipWeaponOn();
        }
    }

    /// <summary>
    /// Sets only the dead flag; unlike Death it plays no ragdoll, sound or death HUD.
    /// </summary>
    public void DieInCar()
    {
        dead = true;
    }

    public void HealthRegen(int value)
    {
        currentHealth += value;
        if (currentHealth > health)
        {
            currentHealth = health;
        }
    }

    /// <summary>
    /// Heals by a percentage of maximum health, capped at the maximum. With health 200, current 120
    /// and 25 percent: 200 / 100 * 25 = 50, giving 170.
    /// </summary>
    public void BonusHP(float procentHP)
    {
        float hpTemp = currentHealth + (health / 100) * procentHP;
        if (hpTemp > health)
        {
            hpTemp = health;
        }
        currentHealth = hpTemp;
    }

    public void BonusArmor(float procentArmor)
    {
        // Same percentage rule for armor: with armor 100, current 80 and 30 percent, 80 + 30 =
        // 110, which is clamped to 100.
        float armorTemp = currentArmor + (armor / 100) * procentArmor;
        if (armorTemp > armor)
        {
            armorTemp = armor;
        }
        currentArmor = armorTemp;
    }

    /// <summary>
    /// Handles only the current-clip bonus. It adds value full clips to the reserve, and if the
    /// clip is empty it moves one clip straight in. For a 30-round weapon, value 2 and an empty
    /// clip: reserve +60, then clip 30 and reserve -30, net +30 reserve.
    /// </summary>
    public void AddBonus(Bonuses type, int value)
    {
        switch (type)
        {
            case Bonuses.ClipCurrentWeapon:
                {
                    if (equippedWeapon)
                    {
                        currentWeapon.iDontNeedAmmo = false;
                        currentWeapon.reloadBullets += (currentWeapon.maxInClipBullets * value);
                        if (currentWeapon.currentAmmo == 0)
                        {
                            currentWeapon.currentAmmo = currentWeapon.maxInClipBullets;
                            currentWeapon.reloadBullets -= currentWeapon.maxInClipBullets;
                        }
                    }
                }
                break;
        }
        
    }

    /// <summary>
    /// Adds collar clips of reserve to each ranged weapon under this object, skipping melee,
    /// grenades and the minigun; clips larger than 100 count as 100. A 250-round clip with collar 2
    /// gains 200.
    /// </summary>
    public void BonusAmmo(int collar = 1)
    {
        int _bullets = 0;

        foreach (WeaponBase i in (gameObject.GetComponentsInChildren<WeaponBase>()))
        {
            if (i.type == Types.WeaponType.Melee || i.type == Types.WeaponType.Grenade)
            {
                continue;
            }

            if (i.id == WeaponID.Minigun)
            {
                continue;
            }

            if (i.maxInClipBullets > 100)
            {
                _bullets = 100;
            }
            else
            {
                _bullets = i.maxInClipBullets;
            }
            i.reloadBullets += (_bullets * collar);
            i.iDontNeedAmmo = false;
        }
    }


    /// <summary>
    /// Adds a flat count to the reserve of every ranged weapon under this object, minigun included,
    /// whatever its clip size.
    /// </summary>
    public void BonusLootAmmo(int bullets = 10)
    {
        int _bullets = 0;

        foreach (WeaponBase i in (gameObject.GetComponentsInChildren<WeaponBase>()))
        {
            if (i.type == Types.WeaponType.Melee || i.type == Types.WeaponType.Grenade)
            {
                continue;
            }

            if (i.maxInClipBullets > 100)
            {
                _bullets = 100;
            }
            else
            {
                _bullets = i.maxInClipBullets;
            }
            i.reloadBullets += bullets;
            i.iDontNeedAmmo = false;
        }

    }

    public void BonusMoney(int count)
    {
        Engine.Status.ChangeMoney(count);
    }

    /// <summary>
    /// Goes through BonusWeapon, so a carried grenade whose weapon field matches gets count added
    /// to its reserve; otherwise a new grenade is instantiated.
    /// </summary>
    public void BonusGrenade(int count)
    {
        BonusWeapon(prefabGrenade, count);
    }

    /// <summary>
    /// Revives the player. It waits one frame, refills stamina and grants 10 s of immortality, and
    /// does the restore inside the fade callback so it happens behind the transition. About 2.5 s
    /// after the fade starts, a pulse pushes nearby bodies away.
    /// </summary>
    IEnumerator RestorePlayerProcess(float procentHP, bool incAmmo = false)
    {
        yield return null;

        currentStamina = defaultStamina;
        Immortality(10);

        Engine.UI.FadeTransition(2, () =>            
            {
                if (incAmmo)
                {
                    BonusAmmo(1);
                }

                BonusHP(procentHP);
                SceneMovies.EnablePlayer();

                // Unity defers Destroy to the end of the frame, so the vehicle calls below still
                // run before the vehicle object goes away.
                if (transform.parent != null)
                {
                    if (currentVehicle)
                    {
                        Destroy(currentVehicle.gameObject);
                    }
                }
                RagdoolDisable();
                driveVehicle.FallFromVehicle();
                driveVehicle.enabled = true;
                GameControl.manager.getInVehicle.gameObject.SetActive(false);
                dead = false;
                // Sets timeScale back to 1, so any slowing or pausing of time still in effect is
                // undone on revive.
                Time.timeScale = 1;
            }
        );

        yield return new WaitForSeconds(2.5f);
        RestorePlayerExplosion(7, 10);
    }

    /// <summary>
    /// Calls Damage with zero amount, explosion type and the given force on the NPCBase above every
    /// Body-tagged collider within radius on the given layer mask. Each Body collider is assumed to
    /// have an NPCBase among its parents.
    /// </summary>
    void RestorePlayerExplosion(float radius = 7, float force = 10)
    {
        Collider[] col = Physics.OverlapSphere(transform.position, radius, 2048);
        for (int i = 0; i < col.Length; i++)
        {
            if (col[i].CompareTag("Body"))
            {
                col[i].GetComponentInParent<NPCBase>().Damage(0, transform, DamageTypes.Explosion, Vector3.zero, force);
            }
        }
    }

    /// <summary>
    /// procentHP is a percentage of maximum health, as BonusHP expects.
    /// </summary>
    public void RestorePlayer(float procentHP, bool incAmmo = false)
    {
        StartCoroutine(RestorePlayerProcess(procentHP, incAmmo));
    }

    /// <summary>
    /// Shared death handling: restores the capsule center saved in Start, disables vehicle driving,
    /// notifies the events manager and starts the death HUD. Both Death and the DieInCar event
    /// reach it.
    /// </summary>
    void DieProcess()
    {
        dead = true;
        bodyCollider.center = defaultCapsulePos;
        GetComponent<DriveVehicle>().enabled = false;
        SCEventsManager.EventPlayerDie(true);
        SceneMovies.DisablePlayer();        
        OnHUDDeadProcess();
    }

    /// <summary>
    /// Sprinting drains it at 20 per second and each kick costs 50. When not sprinting it refills
    /// at 20 per second while below defaultStamina.
    /// </summary>
    [HideInInspector] public float currentStamina = 100;

    /// <summary>
    /// Returns whether the player is dead after the hit; a dead player reports true, and an
    /// immortal one reports false with nothing changed. While armor is above zero it takes the
    /// whole hit and any excess is lost: 30 armor hit for 50 leaves 0 armor and full health. Only
    /// health damage can open the HP offer, when health falls below 15 percent but stays above
    /// zero.
    /// </summary>
    public bool Damage(float value, Transform source, DamageTypes type, Vector3 hitPosition, float force)
    {
        if (dead)
        {
            return true;
        }

        if (immortal)
        {
            return false;
        }

        if (currentArmor > 0)
        {
            currentArmor -= value;
            if (currentArmor < 0)
            {
                currentArmor = 0;
            }
        }
        else
        {
            currentHealth -= value;

            if (currentHealth < health * 0.15f && currentHealth > 0)
            {
                Engine.UI.OpenHPOffer();
            }
        }

        // Explosions ragdoll the body and push it away from the source as a velocity change, and
        // force is zeroed before it reaches Death.
        if (type == DamageTypes.Explosion)
        {
            RagdollEnable();
            AddForce((transform.position - source.position).normalized * force, ForceMode.VelocityChange);
            force = 0;
        }

        // A fatal explosion goes to Death with the ragdoll already on; a survived one schedules
        // ExplodedDelay to stand the player up.
        if (currentHealth <= 0)
        {
            Death(false, source, force);
        }
        else if (type == DamageTypes.Explosion)
        {
            StartCoroutine(ExplodedDelay());
        }
        else
        {
            animator.Play(HASH_HIT);
            // Random.value lies in [0, 1], so the hurt sound plays on about 35 percent of ordinary
            // hits.
            if (UnityEngine.Random.value >= 0.65f)
            {
                Audio2D.Play(Engine.Resources.sounds[3], 1.3f);
            }                
        }
        return dead;
    }

    /// <summary>
    /// Zeroes health, ragdolls the body, plays the death sound and runs DieProcess. It returns at
    /// once if the player is already dead, so the sequence happens only once.
    /// </summary>
    public void Death(bool headshot, Transform source, float force)
    {
        if (dead)
        {
            return;
        }

        currentHealth = 0;

        dead = true;
        RagdollEnable();

        Audio2D.Play(Engine.Resources.sounds[4], 1);
        DieProcess();
     
    }

    /// <summary>
    /// Starting HUDDeadProcess just above zero switches Update into the death-camera branch. The
    /// HUDDead scene is loaded additively, on top of the current scene.
    /// </summary>
    void OnHUDDeadProcess()
    {
        HUDDeadProcess = 0.01f;
        SceneManager.LoadSceneAsync("HUDDead", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Seconds since the death camera started, or 0 when it is inactive. While it is positive,
    /// Update skips movement and moves the camera; it resets after 5.5 s.
    /// </summary>
    float HUDDeadProcess = 0;
    public Transform HUDDeadPoint;

    /// <summary>
    /// Leaves an exploded but living player on the ragdoll for 3.2 s before getting up.
    /// </summary>
    IEnumerator ExplodedDelay()
    {
        yield return new WaitForSeconds(3.2f);
        // A hero killed during the wait stays down.
        if (!dead)
            RagdoolDisable();
    }

    /// <summary>
    /// Set in inVehicle to record whether a weapon was drawn, so OutVehicle redraws it only if it
    /// was holstered for the ride.
    /// </summary>
    bool beforeCarEquippedWeapon;
    [Header("New")]
    public bool hideWeaponOnVehicle;

    /// <summary>
    /// Called on entering a vehicle. It holsters the weapon only when hideWeaponOnVehicle is set,
    /// and swaps the footer panel for the vehicle panel; OutVehicle reverses both.
    /// </summary>
    public void inVehicle()
    {
        beforeCarEquippedWeapon = equippedWeapon;
        if (beforeCarEquippedWeapon && hideWeaponOnVehicle)
        {
            EquipWeaponOff();
        }

        panelFooter.SetActive(false);
        panelVehicle2.SetActive(true);
    }

    public void OutVehicle()
    {
        // IK goes off first; EquipWeaponOn calls SetHands again if it redraws the weapon.
        ik.active = false;
        if (beforeCarEquippedWeapon && hideWeaponOnVehicle)
        {
            EquipWeaponOn();
        }

        panelFooter.SetActive(true);
        panelVehicle2.SetActive(false);
    }

    public GameObject panelFooter;
    public GameObject panelVehicle2;

    [Header("Player Settings")]
    [OdinSerialize] public Dictionary<WeaponID, int> startupWeapons;

    /// <summary>
    /// Maps a weapon id to total bullets. SaveAmmo and LoadAmmo fill it, and Awake replaces any
    /// serialized contents with an empty dictionary.
    /// </summary>
    [Header("Saved ammo")]
    [OdinSerialize] public Dictionary<WeaponID, int> savedWeapons;

    [HideInInspector] public bool isSprint;
    [HideInInspector] public bool crouch;
    [HideInInspector] public bool aim;
    public bool kick;
    /// <summary>
    /// Seconds since the last kick. Kick adds frame time, needs at least 5 before it enables the
    /// button, and resets it to 0 on a kick.
    /// </summary>
    public float kickCD;//Kick
    /// <summary>
    /// Last animator State and Move values read by Kick. The button is enabled only while State is
    /// about 1 (neither crouch 0 nor aim 2) and Move is below 3.5.
    /// </summary>
    public float kickCDState1;
    public float kickCDState2;
    bool immortal;

    public ParticleSystem immortalEffect;
    /// <summary>
    /// Ignored while already immortal, so a second call neither stacks nor extends the time.
    /// </summary>
    public void Immortality(float time)
    {
        if (immortal)
        {
            return;
        }

        StartCoroutine(ImmortalityProcess(time));
    }

    /// <summary>
    /// Polls Time.time every frame until the end time; meanwhile Damage returns false with no
    /// effect. Time.time follows timeScale, so slowed time stretches the window.
    /// </summary>
    IEnumerator ImmortalityProcess(float time)
    {
        immortal = true;
        float delay = Time.time + time;
        immortalEffect.Play();
        while (Time.time < delay)
        {
            yield return null;
        }
        immortalEffect.Stop();
        immortal = false;
    }

    /// <summary>
    /// Animator State read each frame, near 0 crouched, 1 normal and 2 aiming; PlayerMovement picks
    /// its speed band from it.
    /// </summary>
    float currentMovementState;
    /// <summary>
    /// Smoothed speed from LerpSpeed. It feeds the Speed parameter and multiplies into ground
    /// velocity, and each frame the trigger is held it is scaled by 0.8.
    /// </summary>
    float runKeyPressed;

    AnimatorStateInfo currentAnimatorState;

    [HideInInspector] public bool inMoveState;
    [HideInInspector] public bool climbing;
    [HideInInspector] public bool switchingWeapons;
    [HideInInspector] public bool halfSwitchingWeapons;

    public bool grounded;

    public WeaponBase currentWeapon;

    IInteractive interactiveObject;

    /// <summary>
    /// An index into weapons, not a WeaponID. Some paths set it to -1 while a switch coroutine is
    /// pending, and the coroutine assigns the real index at its midpoint.
    /// </summary>
    public int currentWeaponID = 0;

    [HideInInspector] public Transform leftHandInWeapon;
    [HideInInspector] public Transform rightHandInWeapon;
    //PlayerMovement
    Vector3 defaultCapsulePos;

    [HideInInspector] public NavMeshAgent nav;
    [HideInInspector] public bool navAgentActive = false;
    Transform navAgentTarget;

    public SCIK ik;

    /// <summary>
    /// While set, Update slides the player toward inVehicleTarget at 3 units per second.
    /// </summary>
    bool inVehicleProcess = false;//vehicle climbing
    Transform inVehicleTarget;
    [HideInInspector] public VehicleBase currentVehicle;

    /// <summary>
    /// Set once any weapon has been added; EquipWeaponOn draws only when it is set.
    /// </summary>
    [HideInInspector] public bool takenWeapon;
    /// <summary>
    /// A weapon is in hand and visible. It gates shooting, reloading, aiming and the HoldingWeapon
    /// animator flag.
    /// </summary>
    [HideInInspector] public bool equippedWeapon;
    bool equippedBefore;

    /// <summary>
    /// Set while ragdolled and during the get-up. It blocks movement, weapon changes and shooting
    /// until UpdateAnimatorInfo releases it.
    /// </summary>
    public bool freezeController;

    public Transform[] camPivot = new Transform[2];

    [Header("Weapon prefabs")]
    public WeaponBase prefabGrenade;

    [HideInInspector] public Rigidbody rb;

    [HideInInspector] public AnimatorStateInfo animatorInfo;
    [HideInInspector] public float animatorTime;
    [HideInInspector] public int stateHash;
    [HideInInspector] public int tagHash;

    /// <summary>
    /// normalizedTime keeps growing on looping states, so the modulo keeps only the current cycle:
    /// 2.4 becomes 0.4. The release below waits for 0.98 of a wake-up cycle, then redraws a taken
    /// weapon.
    /// </summary>
    void UpdateAnimatorInfo()
    {
        animatorInfo = animator.GetCurrentAnimatorStateInfo(0);
        animatorTime = animatorInfo.normalizedTime % 1f;
        stateHash = animatorInfo.fullPathHash;
        tagHash = animatorInfo.tagHash;

        if (freezeController)
        {
            if (tagHash == ANIM_TAG_WAKEUP)
            {
                if (animatorTime > 0.98f)
                {
                    freezeController = false;
                    if (takenWeapon)
                    {
                        EquipWeaponOn();
                    }
                }
            }
        }
    }

    /// <summary>
    /// When set, loading or picking up a weapon with nothing in hand draws the newest one after
    /// autoEquipWeaponTime seconds.
    /// </summary>
    public bool autoEquipWeapon = true;
    public float autoEquipWeaponTime = 2;

    float xAxis;
    float yAxis;
    /// <summary>
    /// Makes LerpSpeed ignore its argument and derive the target speed from stick magnitude.
    /// </summary>
    public bool mobileControl = true;

    [Range(0, 2)]
    public float crouchHeight = 0.75f;

    [SerializeField]
    public float crouchSpeed = 1.0f;
    public float walkSpeed = 2.3f;
    public float runSpeed = 5.6f;
    public float sprintSpeed = 8.0f;
    public float aimWalkSpeed = 1.5f;
    public float defaultStamina = 100;
    public float jumpForce = 7f;

    [HideInInspector] public Quaternion rotationAux;

    [HideInInspector] public Quaternion aimRotationSpineAux;
    [HideInInspector] public Quaternion aimRotationAux;

    PhysicMaterial pM;

    public bool ragdollWhenFall = true;
    float lean;

    [Header("Audio")]
    public AudioClip footStepAudio;
    public AudioClip kickAudio;
    public AudioClip kickvehicleAudio;

    [HideInInspector] public AudioSource audioSource;

    public Transform leftFoot;
    public Transform rightFoot;
    public List<WeaponBase> weapons = new List<WeaponBase>();
    public List<WeaponBase> allWeapons = new List<WeaponBase>();

    bool leftCanStep;
    public float factor;

    /// <summary>
    /// Detects steps from foot spacing: the step is armed once the feet are more than factor apart,
    /// and the sound plays when they come back within it. With factor 0.45 from Start, a stride of
    /// 0.6 arms it and closing to 0.4 plays one sound.
    /// </summary>
    void FootStepAudio()
    {
        if (!grounded)
        {
            return;
        }
        if (climbing)
        {
            return;
        }

        float distance = Vector3.Distance(leftFoot.position, rightFoot.position);

        if (distance > factor)
        {
            leftCanStep = true;
        }

        if (leftCanStep && distance < factor)
        {
            leftCanStep = false;

            audioSource.PlayOneShot(footStepAudio);
        }
    }

    public Transform cameraParent;
    public Transform cam;

    public Transform aimHelper;
    public Transform aimHelperSpine;

    public Transform transformToRotate;
    /// <summary>
    /// Start replaces it with the spine helper's initial rotation, which is then multiplied into
    /// the aiming spine target so the bone keeps its rest offset.
    /// </summary>
    Quaternion startSpineRot = new Quaternion(0, 0, 0, 1);

    DriveVehicle driveVehicle;
    [HideInInspector]
    public IKControl ikControll;
    [HideInInspector]
    public Controller controller;
    [HideInInspector]
    public CameraBehaviour cameraBehaviour;
    public Transform hipsParent;

    /// <summary>
    /// Parameter hashes are computed once per instance, so the per-frame Set and Get calls skip
    /// string lookups.
    /// </summary>
    int ANIM_SPEED = Animator.StringToHash("Speed");
    int ANIM_HOLDINGWEAPON = Animator.StringToHash("HoldingWeapon");
    int ANIM_GROUNDED = Animator.StringToHash("Grounded");
    int ANIM_STATE = Animator.StringToHash("State");
    int ANIM_MOVE = Animator.StringToHash("Move");
    int ANIM_AXISX = Animator.StringToHash("AxisX");
    int ANIM_AXISY = Animator.StringToHash("AxisY");

    [HideInInspector]
    public Vector3 moveAxis;

    [HideInInspector] public float recoil;

    /// <summary>
    /// Animator info is refreshed before movement so the get-up release and state checks see this
    /// frame's state. While the death camera runs, everything after it is skipped.
    /// </summary>
    void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            timer = TIME;
            SaveAmmo();
        }

        UpdateAnimatorInfo();

        if (HUDDeadProcess > 0)
        {
            HUDDeadProcess += Time.deltaTime;
            // A Slerp factor of 0.1 times frame time moves the camera only a tiny fraction toward
            // a point 10 units above bones[1] each frame, so it drifts upward while staying aimed
            // at that bone.
            cam.position = Vector3.Slerp(cam.position, bones[1].transform.position + Vector3.up * 10, 0.1f * Time.deltaTime);
            cam.LookAt(bones[1].transform.position);

            if (HUDDeadProcess > 5.5f)
            {
                HUDDeadProcess = 0f;
            }
            
            return;
        }

        if (inVehicleProcess)
        {
            transform.position = Vector3.MoveTowards(transform.position, inVehicleTarget.position, 3f * Time.deltaTime);
        }

        PlayerMovement();
        GroundCheck();
        FootStepAudio();
    }

    /// <summary>
    /// Runs each frame from LateUpdate outside nav mode. It advances the cooldown and enables the
    /// kick button only when the cooldown is at least 5 s, State is between 0.99 and 1.01, and Move
    /// is below 3.5. On a press it resets the cooldown, costs 50 stamina and crossfades to the kick
    /// state; KickCallBack deals the hit.
    /// </summary>
    public void Kick()
    {
        kickCD += Time.deltaTime; 
        kickCDState1 = animator.GetFloat(ANIM_STATE);
        kickCDState2 = animator.GetFloat(ANIM_MOVE);
        
        if (kickCD >= 5f && kickCDState1 < 1.01 && kickCDState1 > 0.99 && kickCDState2 < 3.5)
        {
            TCKInput.SetControllerEnable("Kick", true);
        }
        else
        {
            TCKInput.SetControllerEnable("Kick", false);
        }
        
        if (!climbing && grounded && !isRagdoll)
        {
            kick = TCKInput.GetAction("Kick", EActionEvent.Down);
            
            if (kick == true)
            {
                kickCD = 0;
                currentStamina -= 50;
                animator.CrossFade(-1092128709, 0.1f);
            }
        }
    }

    /// <summary>
    /// Sweeps a 0.35-radius sphere 2 units forward from 1.4 units above the feet on the given layer
    /// mask. Vehicles take 5 damage with a push of 10000 and a metal impact effect, Player-tagged
    /// colliders are skipped, and every other hit takes 25 and must have an IDamagable among its
    /// parents. Each hit plays its own sound.
    /// </summary>
    public void KickCallBack()
    {
        Vector3 point = transform.position + Vector3.up * 1.4f;
        bool hited = false;
        RaycastHit[] hits = Physics.SphereCastAll(point, 0.35f,transform.forward, 2f, 2048);
         
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.CompareTag("Vehicle"))
            {   
                hited = true;
                hit.collider.GetComponent<IDamagable>().Damage(5, transform, DamageTypes.Explosion, hit.point, 10000.0f);
                SCPoolEffects.Spawn("ImpactMetal", hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                audioSource.PlayOneShot(kickvehicleAudio);
            }
            else if (hit.collider.CompareTag("Player"))
            {                
                continue;
            }
            else
            {
                hited = true;
                hit.collider.GetComponentInParent<IDamagable>().Damage(25, transform, DamageTypes.Explosion, Vector3.zero, 5.0f);
                audioSource.PlayOneShot(kickAudio);
            }
        }
    }

    /// <summary>
    /// Runs after animation, so the spine and aim-helper rotations written here override the
    /// animated pose. In nav mode it only watches for stick input to hand control back; otherwise
    /// it decays recoil, runs Kick and blends the aim rotations.
    /// </summary>
    void LateUpdate()
    {
        if (dead)
        {
            return;
        }
        if (navAgentActive)//Nav
        {
            // Control comes back only when the player has no parent; while in a vehicle's
            // hierarchy the agent keeps running.
            if (controller.xAxis != 0 || controller.yAxis != 0)
            {
                if (transform.parent == null)
                {
                    navAgentActive = false;
                    if (nav.enabled == true)
                    {
                        nav.enabled = false;
                        rb.isKinematic = false;
                    }
                }
            }
        }
        else
        {
            // Recoil eases toward zero at a rate of 10 per second. It is added as an upward offset
            // of recoil/10 for the arms and recoil/5 for the spine.
            recoil = Mathf.Lerp(recoil, 0, 10f * Time.deltaTime);

            // The spine target sits a fifth of the camera's up vector below the camera's forward,
            // so the torso points slightly lower than the view.
            Vector3 forward = cam.forward - cam.up / 5f;

            Vector3 aimForward = cam.forward;

            Kick();

            if (aim)
            {
                if (cameraBehaviour.aimIsRightSide == false)
                {
                    aimForward -= (cam.right / 3f);
                }

                // forward.y is at most 1.2, so subtracting 4 always lands below -0.4 and the clamp
                // sets the spine pitch to -0.4.
                forward.y = Mathf.Clamp(forward.y - 4, -0.4f, 0.35f);

                if (SomethingInFront())
                {
                    forward.y = Mathf.Clamp(forward.y, 0.0f, 0.0f);
                    aimForward.y = Mathf.Clamp(aimForward.y, 0f, 1.0f);
                }

                if (SomethingInFrontAim(2) && currentWeapon && !currentWeapon.reloadProgress)
                {
                    if (cameraBehaviour.aimIsRightSide)
                    {
                        lean = -0.2f;
                    }
                    else
                    {
                        lean = 0.2f;
                    }
                }
                else
                {
                    lean = 0f;
                }

                // When crouched, the spine target shifts 0.3 of the camera's right vector toward
                // the aiming shoulder, and the arm pitch is held between -0.7 and 0.4.
                if (crouch)
                {
                    aimForward.y = Mathf.Clamp(aimForward.y, -0.7f, 0.4f);

                    if (cameraBehaviour.aimIsRightSide == false)
                    {
                        forward -= (cam.right * 0.3f);
                    }
                    else
                    {
                        forward += (cam.right * 0.3f);
                    }
                    
                    if (!SomethingInFront())
                    {
                        // A clamp with equal bounds fixes the crouched spine pitch at exactly
                        // -0.5.
                        forward.y = Mathf.Clamp(forward.y, -0.5f, -0.5f);
                    }

                }

                // Adding transformToRotate.position and then subtracting it leaves only the aim
                // direction. Both rotations ease toward it at a rate of 10 per second.
                aimRotationAux = Quaternion.Lerp(aimRotationAux, Quaternion.LookRotation((transformToRotate.position + aimForward + cam.up * recoil / 10f) - transformToRotate.position), 10f * Time.deltaTime);

                aimRotationSpineAux = Quaternion.Lerp(aimRotationSpineAux, Quaternion.LookRotation((transformToRotate.position + forward + cam.up * recoil / 5f) - transformToRotate.position) * new Quaternion(0, 0, lean, 1) * startSpineRot, 10f * Time.deltaTime);
            }
            else
            {
                lean = 0f;
                // When not aiming, the spine eases back to aimHelperSpine's own rotation at twice
                // the aiming rate, and the arm target faces along the chosen spine axis.
                aimRotationSpineAux = Quaternion.Lerp(aimRotationSpineAux, aimHelperSpine.rotation, 20f * Time.deltaTime);

                Vector3 lookAtSpine = Vector3.zero;

                if (spineFacingDirection == Direction.Forward){
                    lookAtSpine = aimHelperSpine.forward;
                }
                else if (spineFacingDirection == Direction.Back)
                {
                    lookAtSpine = -aimHelperSpine.forward;
                }
                else if (spineFacingDirection == Direction.Up)
                {
                    lookAtSpine = aimHelperSpine.up;
                }
                else if (spineFacingDirection == Direction.Down)
                {
                    lookAtSpine = -aimHelperSpine.up;
                }
                else if (spineFacingDirection == Direction.Left)
                {
                    lookAtSpine = -aimHelperSpine.right;
                }
                else if (spineFacingDirection == Direction.Right)
                {
                    lookAtSpine = aimHelperSpine.right;
                }

                // Negative y is clamped to zero, so the relaxed arm direction never points
                // downward.
                lookAtSpine.y = Mathf.Clamp(lookAtSpine.y, 0.0f, 5f);

                if (crouch)
                {
                    lookAtSpine -= (transformToRotate.right * 0.3f);
                }

                aimRotationAux = Quaternion.Lerp(aimRotationAux, Quaternion.LookRotation((aimHelper.position + lookAtSpine - aimHelper.position)), 10f * Time.deltaTime);
            }
            // A disabled animator means the ragdoll is on, so the spine is left alone; the
            // smoothed values keep updating for when the body wakes.
            if (!animator.enabled)
            {
                return;//Ragdoll
            }
            aimHelperSpine.rotation = aimRotationSpineAux;
        }
    }

    /// <summary>
    /// Awake has already created savedWeapons, which LoadAmmo fills here. Armor comes from a
    /// per-player PlayerPrefs float that defaults to 0, and the capsule center is stored so
    /// DieProcess can restore it.
    /// </summary>
    private void Start()
    {
        timer = TIME;
        LoadAmmo();

        currentStamina = defaultStamina;
        cameraBehaviour = GetComponent<CameraBehaviour>();
        audioSource = GetComponent<AudioSource>();
        controller = GetComponent<Controller>();
        nav = GetComponent<NavMeshAgent>();
        driveVehicle = GetComponent<DriveVehicle>();
        ik = GetComponent<SCIK>();
        factor = 0.45f;
        // aimHelperSpine must be assigned in the inspector; its starting rotation becomes the rest
        // offset used while aiming.
        startSpineRot = aimHelperSpine.rotation;
        currentArmor = PlayerPrefs.GetFloat("currentArmor" + Engine.playerId, 0);
        aimRotationAux = rotationAux;
        aimRotationSpineAux = rotationAux;
        crouch = false;
        halfSwitchingWeapons = true;
        pM = bodyCollider.material;
        defaultCapsulePos = bodyCollider.center;
        panelVehicle2.SetActive(false);
        panelFooter.SetActive(true);
    }

    /// <summary>
    /// Per-frame input and locomotion. Stick values are multiplied by 100, so any small deflection
    /// saturates the Clamp01 speeds below. Stamina is handled even while frozen; the rest runs only
    /// in the Grounded animator state and when not climbing.
    /// </summary>
    void PlayerMovement()
    {
        if (dead)
        {
            return;
        }

        if (navAgentActive)//Nav
        {
            return;
        }

        xAxis = (controller.xAxis * 100);
        yAxis = (controller.yAxis * 100);

        // Sprinting while not aiming drains 20 stamina per second and stops at 2 or below. From
        // 100, a continuous sprint lasts about (100 - 2) / 20 = 4.9 s.
        if (TCKInput.GetAction("Sprint", EActionEvent.Press) && !aim)
        {
            currentStamina -= 20 * Time.deltaTime;

            if (currentStamina > 2)
            {
                isSprint = true;

                // yAxis is already scaled by 100, so easing it 20 percent toward 1 mostly shrinks
                // it: 100 becomes 80.2.
                yAxis = Mathf.Lerp(yAxis, 1, 0.2f);
            }
            else
            {
                isSprint = false;
                // With stamina spent, sprint still held and no forward input, yAxis is forced to 1
                // so the player keeps moving forward.
                if (yAxis == 0) { yAxis = 1; }
            }
        }
        else
        {
            if (currentStamina < 0) { currentStamina = 0; }
            if (currentStamina < defaultStamina) { currentStamina += 20 * Time.deltaTime; }
            isSprint = false;
        }

        AnimatorMovementState();

        if (freezeController)
        {
            return;
        }

        if (inMoveState && !climbing)
        {
            Vector3 moveRight = xAxis * cam.right;
            Vector3 moveForward = yAxis * cam.forward;
            moveRight.y = 0;
            moveForward.y = 0;
            moveAxis = moveForward + moveRight;
            Vector3 lookForward = cam.forward;

            if (TCKInput.GetAction("Sprint", EActionEvent.Press))
            {
                yAxis = 1;
            }

            if (aim)
            {

                if (cameraBehaviour.aimIsRightSide == false && crouch)
                {
                    lookForward -= (cam.right / 2f);
                }

                lookForward.y = 0;
                rotationAux = Quaternion.LookRotation((transformToRotate.position + lookForward) - transformToRotate.position);
            }

            // The body turns from the animator transform's rotation toward rotationAux.
            // rotationAux is updated after this line, so the turn uses last frame's target.
            transformToRotate.rotation = Quaternion.Lerp(animator.transform.rotation, rotationAux, 10f * Time.deltaTime);

            if (moveAxis != Vector3.zero && aim == false)
            {
                rotationAux = Quaternion.LookRotation((transformToRotate.position + moveAxis) - transformToRotate.position);
            }

            // Speed band from the animator State: below 0.5 crouch, below 1.5 walk or run, below
            // 2.5 aim walk. It sets the blocked-aim velocity below; free movement uses
            // runKeyPressed.
            float distance = 0f;

            if (currentMovementState < 0.5f)//Crouch
            {
                distance = crouchSpeed;
            }
            else if (currentMovementState < 1.5f)
            {
                if (runKeyPressed > 1.5f && !crouch && !aim)
                {
                    distance = runSpeed;
                }
                else
                {
                    distance = walkSpeed;
                }
            }
            else if (currentMovementState < 2.5f)//Aim
            {
                if (runKeyPressed > 1.5f)
                {
                    distance = aimWalkSpeed;
                }
                else
                {
                    distance = aimWalkSpeed;
                }
            }

            if (!SomethingInFront())
            {
                LerpSpeed(1);

                if (equippedWeapon && !climbing && !switchingWeapons && !freezeController)
                {
                    if (TCKInput.GetAction("Shot", EActionEvent.Press))
                    {
                        currentWeapon.Shoot();
                        // Each frame the trigger is held, runKeyPressed drops by 20 percent,
                        // slowing movement while firing.
                        runKeyPressed *= 0.8f;
                    }
                    else if (TCKInput.GetAction("Shot", EActionEvent.Up))
                    {
                        currentWeapon.StopShoot();
                    }
                }

                if (grounded)
                {
                    // With axes scaled by 100, a deflection of 0.01 already gives speed 1, so
                    // velocity is the normalized move direction times runKeyPressed. The existing
                    // vertical velocity is kept.
                    float _speed = Mathf.Clamp01(Mathf.Abs(xAxis) + Mathf.Abs(yAxis));
                    Vector3 _velocity = moveAxis.normalized * _speed * runKeyPressed;
                    rb.velocity = new Vector3(_velocity.x, rb.velocity.y, _velocity.z);
                }
            }
            else if (aim)
            {
                if (grounded)
                {
                    Vector3 _velocity = moveAxis.normalized * distance;
                    rb.velocity = new Vector3(_velocity.x, rb.velocity.y, _velocity.z);
                }
            }

            if (!switchingWeapons && equippedWeapon && TCKInput.GetAction("ReloadWeapon", EActionEvent.Down) && !freezeController)
            {
                currentWeapon.Reload();
            }

            Aim();
        }
    }
       
    /// <summary>
    /// With mobileControl, the target runs from walkSpeed toward runSpeed, or sprintSpeed while
    /// sprinting, by the squared stick length. Mathf.Lerp clamps t to 1, and since the axes are
    /// scaled by 100, any deflection of 0.01 or more reaches the upper speed. runKeyPressed then
    /// eases toward the target at 10 per second.
    /// </summary>
    void LerpSpeed(float final)
    {
        if (mobileControl)
        {
            final = Mathf.Lerp(walkSpeed, isSprint ? sprintSpeed : runSpeed, (xAxis * xAxis) + (yAxis * yAxis));
        }
        runKeyPressed = Mathf.Lerp(runKeyPressed, final, 10f * Time.deltaTime);
    }

    /// <summary>
    /// Wraps to index 0 after the last weapon: with three weapons, index 2 goes to 0.
    /// WeaponSwitchProgress makes the actual swap after a delay.
    /// </summary>
    void nextWeapon()
    {
        if (weapons.Count > 0)
        {
            int num = currentWeaponID + 1;
            if (num >= weapons.Count)
            {
                num = 0;
            }            

            StartCoroutine(WeaponSwitchProgress(num));
        }
    }

    /// <summary>
    /// Stops aiming and advances. From the last index it resets to 0 and holsters with the model
    /// left visible instead of wrapping; otherwise currentWeaponID stays -1 until the coroutine's
    /// midpoint.
    /// </summary>
    public void nextWeaponByGrenade() {
		aim = false;
		if (weapons.Count > 0) {
			int num = currentWeaponID + 1;
            if (num == weapons.Count){
                currentWeaponID = 0;
                EquipWeaponOff(false);
                return;
            }
			if (num > weapons.Count-1) {
				num = 0;
			}
				StartCoroutine(WeaponSwitchProgress(num));
                currentWeaponID = -1;
		}
	}

	/// <summary>
	/// Stepping below index 0 resets to 0 and holsters and hides the weapon rather than wrapping to
	/// the last one.
	/// </summary>
	public void prevWeapon() {
		if (weapons.Count > 0) {
			int num = currentWeaponID - 1;
            if (num < 0){
                currentWeaponID = 0;
                EquipWeaponOff(true);
                return;
            }
			
			StartCoroutine(WeaponSwitchProgress(num));
		}
	}

    void SwitchWeapon()
    {
    }

    /// <summary>
    /// switchingWeapons blocks shooting and reloading for the whole switch, and
    /// halfSwitchingWeapons is false only during the first half. At the midpoint the old model is
    /// hidden, and the new one is shown only if a weapon is equipped. At the end, an empty clip
    /// with reserve reloads. weaponID is a list index and must be in range.
    /// </summary>
    IEnumerator WeaponSwitchProgress(int weaponID)
    {
        switchingWeapons = true;
        halfSwitchingWeapons = false;
        yield return new WaitForSeconds(switchWeaponTime / 2);

        halfSwitchingWeapons = true;
        if (currentWeapon)
        {
            currentWeapon.ToggleRenderer(false);
        }

        currentWeaponID = weaponID;
        currentWeapon = GetCurrentWeapon();

        if (OnWeaponSwitch != null)
        {
            OnWeaponSwitch();
        }

        if (equippedWeapon)
        {
            currentWeapon.ToggleRenderer(true);

            leftHandInWeapon = currentWeapon.leftHand;
            rightHandInWeapon = currentWeapon.rightHand;

            ik.SetHands(leftHandInWeapon, rightHandInWeapon, currentWeapon.usingLeftHand, true);
            currentWeapon.playerIK = ik;
        }

        yield return new WaitForSeconds(switchWeaponTime);

        if (currentWeapon.currentAmmo == 0 && currentWeapon.reloadBullets > 0)
        {
            currentWeapon.Reload();
        }
        switchingWeapons = false;
    }

    //----------------------------------PICKUP---------------
    
    public void RemoveWeapon(WeaponID value)
    {
        
        // Removes the first weapon with a matching id and starts a switch from the current index.
        // The removed object is destroyed after 7 seconds.
        GameObject g = null;
        for (int i = 0; i < weapons.Count; i++)
        {
            if (value.Equals(weapons[i].id))
            {
                g = weapons[i].gameObject;
                weapons.RemoveAt(i);
                nextWeapon();
                break;
            }
        }

        if (g != null)
        {
            Destroy(g, 7);
        }
    }
    
    /// <summary>
    /// Waits a frame, loads the weapon prefab by id from the Weapons resources, adds it through
    /// BonusWeapon and switches to the returned index.
    /// </summary>
    IEnumerator FreeWeaponProcess(WeaponID value, int reloadBullets)
    {
        yield return null;
        int temp = BonusWeapon(Files.GetObject<WeaponBase>("Weapons/" + value.ToString()), reloadBullets);
        if (temp != -1)
        {
            currentWeaponID = -1;
            StartCoroutine(WeaponSwitchProgress(temp));
        }
    }

    public void FreeWeapon(WeaponID value, int reloadBullets)
    {
        StartCoroutine(FreeWeaponProcess(value, reloadBullets));
    }

    /// <summary>
    /// Merges with a carried weapon whose weapon field equals the prefab's by adding to its
    /// reserve; otherwise LoadWeapon instantiates it and removes one clip from counts of at least a
    /// clip. Either way it returns the list index. For example, 90 bullets with a 30-round clip
    /// gives a new weapon 60 in reserve, while an owned one gets all 90.
    /// </summary>
    public int BonusWeapon(WeaponBase prefab, int reloadBullets)
    {
        bool incrementReload = false;
        int i = 0;
        for (int u = 0; u < weapons.Count; u++)
        {
            if (weapons[u].weapon == prefab.weapon)
            {
                incrementReload = true;
                i = u;
                break;
            }
        }

        if (incrementReload)
        {
            weapons[i].reloadBullets += reloadBullets;
        }
        else
        {
            i = LoadWeapon(prefab.gameObject, reloadBullets);
        }

        weapons[i].iDontNeedAmmo = false;

        return i;
    }

    /// <summary>
    /// Instantiates the prefab under aimHelper, hidden and with its pickup collider off. A positive
    /// count of at least one clip loses one clip to reserve; a count of zero or less empties both
    /// clip and reserve. The new weapon is appended and its index returned. Auto-equip is scheduled
    /// only when no weapon has been taken yet.
    /// </summary>
    public int LoadWeapon(WeaponID value, int reloadBullets = -1)
    {        
        WeaponBase obj = Instantiate(Files.GetObject<WeaponBase>("Weapons/" + value.ToString()), aimHelper);

        obj.pB = this;
        obj.GetComponent<BoxCollider>().enabled = false;
        obj.ToggleRenderer(false);

        if (reloadBullets > 0)
        {
            if (reloadBullets >= obj.maxInClipBullets)
            {
                obj.reloadBullets = reloadBullets - obj.maxInClipBullets;
            }
            else
            {
                obj.reloadBullets = reloadBullets;
            }
        }
        else
        {
            obj.currentAmmo = 0;
            obj.reloadBullets = 0;
            reloadBullets = 0;
        }

        obj.PutInInventory(true);
        if (!weapons.Contains(obj))
        {
            weapons.Add(obj);
        }

        if (autoEquipWeapon && !equippedWeapon && !takenWeapon)
        {
            StartCoroutine(delay_autoEquipWeapon());
        }

        takenWeapon = true;
        return weapons.Count - 1;
    }

    /// <summary>
    /// Unlike the id overload, a negative count keeps the prefab's own ammo, and zero sets the
    /// reserve to 0 while leaving the clip untouched.
    /// </summary>
    public int LoadWeapon(GameObject prefab, int reloadBullets = -1)
    {
        var obj = Instantiate(prefab, aimHelper);

        WeaponBase temp = obj.GetComponent<WeaponBase>();

        temp.pB = this;
        temp.GetComponent<BoxCollider>().enabled = false;
        temp.ToggleRenderer(false);
        if (reloadBullets >= 0)
        {
            // A count of at least one clip has one clip subtracted. For example, 90 with a clip of
            // 30 leaves 60. A smaller count all goes to the reserve.
            temp.reloadBullets = reloadBullets >= temp.maxInClipBullets ? reloadBullets - temp.maxInClipBullets : reloadBullets;
        }
        temp.PutInInventory(true);

        weapons.Add(temp);

        if (autoEquipWeapon && !equippedWeapon && !takenWeapon)
        {
            StartCoroutine(delay_autoEquipWeapon());
        }

        takenWeapon = true;
        return weapons.Count - 1;
    }

    /// <summary>
    /// A world weapon either tops up a carried one with the same weapon field, adding its clip and
    /// reserve, and is then destroyed, or is reparented under aimHelper as a new item. The loop
    /// keeps the last match. Auto-equip runs whenever nothing is in hand and draws the last list
    /// entry.
    /// </summary>
    void PickUpWeapon(Collider other)
    {
        WeaponBase temp = other.GetComponent<WeaponBase>();

        bool incrementReload = false;
        int i = 0;
        for (int u = 0; u < weapons.Count; u++)
        {
            if (weapons[u].weapon == temp.weapon)
            {
                incrementReload = true;
                i = u;
            }
        }

        if (temp.spawner)
        {
            temp.spawner.ReSpawn();
        }

        if (incrementReload)
        {
            weapons[i].reloadBullets += temp.reloadBullets + temp.currentAmmo;
            if (equippedWeapon && currentWeapon == weapons[i] && currentWeapon.currentAmmo == 0)
            {
                currentWeapon.Reload();
            }
            Destroy(temp.gameObject);
        }
        else
        {
            temp.transform.parent = aimHelper;
            temp.pB = this;
            temp.PutInInventory(false);
            temp.ToggleRenderer(false);
            weapons.Add(temp);
        }

        takenWeapon = true;
        if (autoEquipWeapon && !equippedWeapon)
        {
            StartCoroutine(delay_autoEquipWeapon());
        }
    }

    /// <summary>
    /// After the delay it selects the last index and draws it, whatever was drawn during the wait.
    /// </summary>
    IEnumerator delay_autoEquipWeapon()
    {
        yield return new WaitForSeconds(autoEquipWeaponTime);
        currentWeaponID = weapons.Count - 1;
        EquipWeaponOn();
    }

    public void UseInteractive()
    {
        if (interactiveObject != null)
        {
            interactiveObject.OnUse();
        }
    }

    /// <summary>
    /// Dispatches pickups by tag. Medkits are used only below maximum health and count toward
    /// Game.medkitUsed, while armor, ammo and money are always consumed; ammo always gives 10
    /// reserve to each ranged weapon. Consumed items are destroyed after 0.15 s, and each tagged
    /// object is expected to carry the matching component.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Weapon"))
        {
            PickUpWeapon(other);
        }
        else if (other.CompareTag("Medkit"))
        {
            if (currentHealth < health)
            {
                ItemMedkit temp = other.GetComponent<ItemMedkit>();
                BonusHP(temp.restoreHPProcent);
                if (temp.spawner)
                {
                    temp.spawner.ReSpawn();
                }
                Destroy(other.gameObject, 0.15f);
                Audio2D.Play(Engine.Resources.sounds[9], 2.75f);

                Game.medkitUsed++;
            }
        }
        else if (other.CompareTag("Armor"))
        {
            ItemArmor temp = other.GetComponent<ItemArmor>();
            BonusArmor(temp.restoreArmorProcent);
            Audio2D.Play(Engine.Resources.sounds[9], 2.75f);
            Destroy(other.gameObject, 0.15f);
            
        }
        else if (other.CompareTag("Ammo"))
        {
            ItemAmmo temp = other.GetComponent<ItemAmmo>();
            BonusLootAmmo(10);
            Audio2D.Play(Engine.Resources.sounds[9], 2.75f);
            Destroy(other.gameObject, 0.15f);
        }

        else if (other.CompareTag("AmmoShop"))

        {
            var temp = other.GetComponent<VendingMachine>();
            temp.OnUse();
            other.GetComponent<VendingMachine>().effect.SetActive(false);
        }

        else if (other.CompareTag("Money"))
        {
            ItemMoney temp = other.GetComponent<ItemMoney>();
            Engine.Status.ChangeMoney(temp.amount);
            Audio2D.Play(Engine.Resources.sounds[9], 2.75f);
            if (temp.spawner)
            {
                temp.spawner.ReSpawn();
            }
            Destroy(other.gameObject, 0.15f);
        }
        else if (other.CompareTag("Interactive"))
        {
            // Only one interactive is tracked at a time; one that is not available is dropped at
            // once and no prompt is shown.
            if (interactiveObject == null)
            {
                interactiveObject = other.GetComponent<IInteractive>();
                if (!interactiveObject.Available())
                {
                    interactiveObject = null;
                    return;
                }
                Engine.UI.ToggleInteractive(true);
            }
        }
    }

    /// <summary>
    /// Leaving any Interactive trigger clears the tracked object and hides the prompt, whichever
    /// interactive was being tracked.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Interactive"))
        {
            if (interactiveObject != null)
            {
                interactiveObject = null;
                Engine.UI.ToggleInteractive(false);
            }
        }

        else if (other.CompareTag("AmmoShop"))
        {
            // Turns back on the vending machine effect that was switched off on entry.
            other.GetComponent<VendingMachine>().effect.SetActive(true);
        }
    }


    //------------------------------------------------------

    void AnimatorMovementState()
    {
        // Feeds grounded, speed and holding state to the animator and reads State back. State
        // eases at 5 per second toward 0 when crouched, 2 when aiming and 1 otherwise;
        // PlayerMovement uses the value read before this write.
        if (!animator.enabled)
        {
            return;//Ragdoll
        }

        currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
        inMoveState = currentAnimatorState.IsName("Grounded");

        animator.SetBool(ANIM_GROUNDED, grounded);
        animator.SetFloat(ANIM_SPEED, runKeyPressed);
        animator.SetBool(ANIM_HOLDINGWEAPON, equippedWeapon);
        currentMovementState = animator.GetFloat(ANIM_STATE);

        if (crouch)
        {
            animator.SetFloat(ANIM_STATE, Mathf.Lerp(currentMovementState, 0f, 5f * Time.deltaTime));
        }
        else if (aim)
        {
            animator.SetFloat(ANIM_STATE, Mathf.Lerp(currentMovementState, 2f, 5f * Time.deltaTime));
        }
        else
        {
            animator.SetFloat(ANIM_STATE, Mathf.Lerp(currentMovementState, 1f, 5f * Time.deltaTime));
        }

        if (!SomethingInFront())
        {
            float _speed = Mathf.Clamp01(Mathf.Abs(xAxis) + Mathf.Abs(yAxis));
            // Sprinting adds 16 to the Move target on top of speed times runKeyPressed. At full
            // deflection, walking at 2.3 targets 2.3, while sprinting at 8 targets 24.
            animator.SetFloat(ANIM_MOVE, Mathf.Lerp(animator.GetFloat(ANIM_MOVE), (_speed * runKeyPressed) + (isSprint ? 16: 0), 10f * Time.deltaTime));

            animator.SetFloat(ANIM_AXISX, Mathf.Lerp(animator.GetFloat(ANIM_AXISX), xAxis, 10f * Time.deltaTime));
            animator.SetFloat(ANIM_AXISY, Mathf.Lerp(animator.GetFloat(ANIM_AXISY), yAxis, 10f * Time.deltaTime));
        }
        else if(aim)
        {
            float _yAxis = yAxis;
            _yAxis = Mathf.Clamp(_yAxis, -1f, 0);

            float _speed = Mathf.Clamp01(Mathf.Abs(xAxis) + Mathf.Abs(_yAxis));
            animator.SetFloat(ANIM_MOVE, Mathf.Lerp(animator.GetFloat(ANIM_MOVE), _speed * (runKeyPressed), 10f * Time.deltaTime));
            animator.SetFloat(ANIM_AXISX, Mathf.Lerp(animator.GetFloat(ANIM_AXISX), xAxis, 10f * Time.deltaTime));
            animator.SetFloat(ANIM_AXISY, Mathf.Lerp(animator.GetFloat(ANIM_AXISY), _yAxis, 10f * Time.deltaTime));
        }
        else
        {
            animator.SetFloat(ANIM_MOVE, Mathf.Lerp(animator.GetFloat(ANIM_MOVE), 0, 5f * Time.deltaTime));
            animator.SetFloat(ANIM_AXISX, Mathf.Lerp(animator.GetFloat(ANIM_AXISX), 0f, 10f * Time.deltaTime));
            animator.SetFloat(ANIM_AXISY, Mathf.Lerp(animator.GetFloat(ANIM_AXISY), 0f, 10f * Time.deltaTime));
        }
    }

    public bool SomethingInFront()
    {   
        return false;
    }

    public bool SomethingInFrontAim(float distance)
    {
        return false;
    }



    /// <summary>
    /// In aimMode 0 the player aims while the fire button is held or after firstShot, and never
    /// with a melee weapon. Other modes only force aim on during reload or shooting and do not
    /// clear it here. The weapon then moves to the hip transform or the aim helper, which takes the
    /// rotation LateUpdate computed.
    /// </summary>
    public void Aim()
    {
        if (!climbing && grounded && !isRagdoll)
        {
            if (equippedWeapon)
            {
                if ((int)controller.aimMode == 0)
                {

                    if (currentWeapon.type == Types.WeaponType.Melee)
                    {
                        aim = false;
                    }
                    else
                    {
                        aim = TCKInput.GetAction("Shot", EActionEvent.Press) && !freezeController;
                        if (!aim && currentWeapon != null && currentWeapon.firstShot) { aim = true; }
                    }
                }
                else
                {
                    if (currentWeapon.reloadProgress || currentWeapon.shootProgress)
                    {
                        aim = true;
                    }
                }
            }
        }

        if (equippedWeapon)
        {
            if (!aim)
            {
                currentWeapon.MoveTo(transformToRotate);
            }
            else
            {
                currentWeapon.MoveTo(aimHelper);
            }
            aimHelper.rotation = aimRotationAux;
        }
    }

    void GroundCheck()
    {
        // Casts 1 unit down from half a unit above the pivot, on all layers, so ground up to 0.5
        // units below the feet counts as grounded.
        grounded = Physics.Raycast(transform.position + transform.up * 0.5f, Vector3.down, 1f);
    }

    /// <summary>
    /// Uses currentWeaponID as it stands and returns null only for an empty list, so the index must
    /// already be valid.
    /// </summary>
    public WeaponBase GetCurrentWeapon()
    {
        if (weapons.Count > 0)
        {
            return weapons[currentWeaponID];
        }

        return null;
    }

    /// <summary>
    /// Caps at a fixed 100, while BonusArmor caps at the armor field.
    /// </summary>
    public void AddArmor(int value)
    {
        currentArmor += value;
        if (currentArmor > 100)
        {
            currentArmor = 100;
        }
    }

    /// <summary>
    /// Unity calls this when focus is gained or lost; firing stops in both cases, so a held trigger
    /// does not keep shooting.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (currentWeapon)
        {
            currentWeapon.StopShoot();
        }
    }
}
