/*
 * Drives a NavMesh NPC as a state machine over Behavior values. Assigning the behavior property
 * undoes the old behavior's animator or coroutine state, clears the agent path and stopping
 * distance, then sets up the new one. Update then steers the agent each frame and feeds its
 * forward speed to the animator. Reaction lets outside events pick the next behavior through the
 * assigned AIReaction. Awake must cache components and the Player-tagged transform before Start
 * applies the startup behavior.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using GameEngine;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class AIBase : MonoBehaviour {
	public enum IdleType { Default, Phone, Rap, Sitting }
		public IdleType idleType;
	public enum Behavior { Idle, Patrol, PatrolRandom, RunAway, Ducking, ShootPistol, ShootRifle, WalkToPlayer, RunToPlayer, AggressiveOn, AggressiveOff, AggressiveOnTarget }

	public enum Events { None, Shooting, ThrownFromVehicle, HitByVehicle, HitByHitByLiving }

	// Props
	public Behavior startupBehavior = Behavior.Patrol;
	[HideInInspector]
	public int pathIndex = -1;

	[Header("Character")]
	public float walkSpeed = 1.5f;

	public float runSpeed = 4.0f;
	public float followDistance = 3.0f;
	public float attackDistance = 25f;

	[HideInInspector]
	Behavior _behavior = Behavior.ShootPistol;

	/// <summary>
	/// Switching runs only on a real change, and the old state's animator parameters, ducking pose
	/// or follow coroutine are reset first so the new state does not inherit them.
	/// </summary>
	public Behavior behavior {
		get {
			return _behavior;
		}

		set {
			if (_behavior == value) {
				return;
			}

			// For Reset Action
			switch (_behavior) {
				case Behavior.ShootPistol:
				case Behavior.ShootRifle:
					animator.SetFloat("AIAttack", 0);
					break;
				case Behavior.Idle:
					animator.SetFloat("AIIdle", 0);
					break;
				case Behavior.Ducking:
					animator.Play("Grounded");
					break;
				case Behavior.RunToPlayer:
					StopAllCoroutines();
					break;
			}

			_behavior = value;

			if (agent.isActiveAndEnabled) {
				agent.ResetPath();
			}

			// Every switch starts from the stopping distance recorded in Start; RunToPlayer and
			// AggressiveOnTarget then override it.
			agent.stoppingDistance = defaultStopDistance;

			switch (value) {
				case Behavior.Idle:
					// The Default idle type leaves AIIdle untouched; the others set it to 1, 2 or
					// 3.
					switch (idleType) {
						case IdleType.Default: break;
						case IdleType.Phone: animator.SetFloat("AIIdle", 1); break;
						case IdleType.Rap: animator.SetFloat("AIIdle", 2); break;
						case IdleType.Sitting: animator.SetFloat("AIIdle", 3); break;
					}

					break;
				case Behavior.Patrol:
					NewPath(patrolPath);
					break;
				case Behavior.PatrolRandom:
					NewPath(patrolPath);
					break;
				case Behavior.RunAway:
					NewPath(runAwayPath);
					break;
				case Behavior.Ducking:
					animator.Play("ducking");
					break;
				case Behavior.ShootPistol:
					equipWeapon = true;
					animator.SetFloat("AIAttack", 1);
					break;
				case Behavior.ShootRifle:
					equipWeapon = true;
                    ik.active = true;
					animator.SetFloat("AIAttack", 2);
					break;
				case Behavior.WalkToPlayer:
					agent.speed = walkSpeed;
					break;
				case Behavior.RunToPlayer:
					agent.stoppingDistance = followDistance;
					agent.speed = runSpeed;
					StartCoroutine(thWalkToPlayer());
					break;
				case Behavior.AggressiveOn:
					equipWeapon = true;
					ik.active = true;
					break;
				case Behavior.AggressiveOff:
					ik.active = false;
					break;
				case Behavior.AggressiveOnTarget:
					equipWeapon = true;
                    agent.stoppingDistance = attackDistance;
					agent.speed = runSpeed;
					StartCoroutine(thAggressiveOnObject());
					break;
			}
		}
	}

	/// <summary>
	/// Sets a destination only when the player is farther than followDistance plus 2.5 (5.5 with
	/// the default 3), then waits 1.7 seconds and starts a fresh copy of itself until
	/// StopAllCoroutines ends the chain.
	/// </summary>
	IEnumerator thWalkToPlayer() {
		// Recalculated path if distance so long
		if(Vector3.Distance(transform.position, player.position) > followDistance + 2.5f) {
			agent.SetDestination(player.position);
		}

		yield return new WaitForSeconds(1.7f);

		// Loop
		StartCoroutine(thWalkToPlayer());
	}

	IEnumerator thAggressiveOnObject() {
		yield return new WaitForSeconds(1.0f);
	}

	public bool equipWeapon {
		set{
			if (weapon) {
                weapon.gameObject.SetActive(value);
				}
			}
	}
		

	/// <summary>
	/// A repeat of the previous event is ignored, and the component is re-enabled so Update runs
	/// the chosen behavior.
	/// </summary>
	public void Reaction(Events type) {
		if (prevReaction == type) {
			return;
		}

		if (!enabled) {
			enabled = true;
		}

		prevReaction = type;
		behavior = reaction.Execute(type, _behavior);
	}

	void OnGUI () {
	}

	void Awake() {
		animator = GetComponent<Animator>();
		agent    = GetComponent<NavMeshAgent>();
		agent.speed = walkSpeed;
		ik = GetComponent<SCIK>();

		player = GameObject.FindGameObjectWithTag("Player").transform;
		weapon   = GetComponentInChildren<SCWeaponShot>();
	}

	void Start() {
		if (weapon) {
			weapon.gameObject.SetActive(false);
		}

		// Recorded before the startup behavior is applied, because the setter copies this value
		// back into the agent.
		defaultStopDistance = agent.stoppingDistance;

		behavior = startupBehavior;
	}

	void Move(Vector3 direction) {
		float z = transform.InverseTransformDirection(direction).z;
		animator.SetFloat("Forward", z);
	}

	/// <summary>
	/// Integer Random.Range excludes the upper bound, so the index runs from 0 to length minus 1.
	/// </summary>
	protected Vector3 GetRandomPoint() {
		pathIndex = Random.Range(0, path.length);
		return path.patch[pathIndex];
	}
		

	/// <summary>
	/// After NewPath sets the index to -1 the first call returns point 0, so three points give 0,
	/// 1, 2, 0.
	/// </summary>
	protected Vector3 GetNextPoint() {
		pathIndex++;

		if (pathIndex > (path.length - 1)) {
			pathIndex = 0;
		}

		return path.patch[pathIndex];
	}

	////////////////////////////////
	
	public void RunToPoint(Vector3 point) {
		agent.speed = runSpeed;
		agent.SetDestination(point);
	}
	
	public void WalkToPoint(Vector3 point) {
		agent.speed = walkSpeed;
		agent.SetDestination(point);
	}


	////////////////////////////////
	
	void NewPath(AIPath newPath) {
		path      = newPath;
		pathIndex = -1;
	}

	public AIPath    patrolPath;
	public AIPath    runAwayPath;
	AIPath    path;

	// Components
	public AIReaction reaction;

	Events     prevReaction;
	protected Animator  animator;
	protected NavMeshAgent agent;

    public Transform aggressiveTarget;

	Vector3    move;
	Transform  player;
	float      defaultStopDistance;
	NavMeshHit hit;
    SCWeaponShot weapon;
	SCIK ik;

	int attackPistol = Animator.StringToHash("attackPistol");

	bool iSeeTarget;

	//

	public virtual void Update() {
		if (!this.agent.enabled) {
			return;
		}

		switch (_behavior) {
			case Behavior.Idle:
				break;
			case Behavior.Patrol:
				// A near-zero desired velocity means the agent has arrived or has no path yet, so
				// it asks for the next waypoint.
				if (agent.desiredVelocity.magnitude < 0.2f) {
					WalkToPoint(GetNextPoint());
				}
				break;
			case Behavior.PatrolRandom:
				if (agent.desiredVelocity.magnitude < 0.2f) {
					WalkToPoint(GetRandomPoint());
				}
				break;
			case Behavior.RunAway:
				if (agent.remainingDistance < 1) {
					RunToPoint(GetNextPoint());
				}
				break;
			case Behavior.WalkToPlayer:
				agent.SetDestination(player.position);
				break;
			case Behavior.RunToPlayer:
				break;
			case Behavior.AggressiveOnTarget:
				// NavMeshAgent.Raycast returns true when a navmesh edge blocks the line, so
				// iSeeTarget means a clear line. The stopping distance then shrinks by 0.1 per
				// frame while blocked, and grows by 0.1 up to attackDistance while clear.
				iSeeTarget = !this.agent.Raycast(aggressiveTarget.position, out hit);

				if (!iSeeTarget && this.agent.stoppingDistance > 0f) {
					agent.stoppingDistance -= 0.1f;
				} else if(iSeeTarget && this.agent.stoppingDistance < this.attackDistance) {
                    agent.stoppingDistance += 0.1f;
				}

				this.agent.SetDestination(this.aggressiveTarget.position);
				break;
		}

		// Desired velocity is divided by 2.5 and its local forward part drives Forward, so running
		// straight at speed 4 gives 1.6.
		Move(agent.desiredVelocity / 2.5f);
	}

	//

}
