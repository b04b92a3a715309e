using System.Collections;
using System.Collections.Generic;
using GameEngine;
using UnityEngine;

/// <summary>
/// A weapon the player carries (or a pickup lying in the world). Firearms fire one round from the
/// clip per shot at fireRate, along the aim (the camera's forward) against the shootable layer,
/// and reload from reloadBullets; melee weapons hit what is in front of the player; grenades are
/// thrown and explode after a fuse. Damage comes from WeaponBalanceParser.list[(int)id].
/// </summary>
public class WeaponBase : MonoBehaviour
{
	const float RANGE = 100f;
	const float HIT_FORCE = 2f;
	const float MELEE_REACH = 1.2f;
	const float MELEE_RADIUS = 0.8f;
	const float THROW_SPEED = 15f;
	const float FUSE_TIME = 2f;
	const float EXPLOSION_FORCE = 10f;

	public WeaponID id;
	public Types.WeaponType type;

	/// <summary>Rounds in the clip. Awake fills the clip; LoadWeapon empties it for a weapon given
	/// without ammo.</summary>
	public int currentAmmo;
	public int maxInClipBullets = 30;
	/// <summary>Rounds in reserve (for a grenade: grenades besides the one in hand).</summary>
	public int reloadBullets;

	/// <summary>Shots (or swings, or throws) per second.</summary>
	public float fireRate = 5f;
	public float reloadTime = 1.5f;
	/// <summary>A grenade's blast radius.</summary>
	public float explosionRadius = 5f;

	public Transform leftHand;
	public Transform rightHand;
	public bool usingLeftHand = true;

	/// <summary>Set when the player declined (or cannot take) the low-ammo offer, so an empty
	/// weapon does not open it again until ammo is given.</summary>
	[HideInInspector] public bool iDontNeedAmmo;
	[HideInInspector] public bool reloadProgress;
	/// <summary>True while the shot button holds the weapon firing (from Shoot to StopShoot).</summary>
	[HideInInspector] public bool shootProgress;
	/// <summary>A shot asked for before the player aimed: it keeps the player aiming and fires as
	/// soon as the aim is up, so a tap still fires one shot.</summary>
	[HideInInspector] public bool firstShot;

	[HideInInspector] public SCIK playerIK;
	[HideInInspector] public PlayerBase pB;
	/// <summary>The spawner this pickup came from; picking it up lets the spawner place another.</summary>
	public ItemsSpawner spawner;

	/// <summary>Same as id: weapons are matched by it when ammo is added to a carried copy.</summary>
	public WeaponID weapon
	{
		get { return id; }
	}

	float nextShootTime;

	// A thrown grenade: it flies, then explodes.
	bool thrown;
	Vector3 flightVelocity;
	float explodeTime;
	Transform thrower;

	void Awake()
	{
		currentAmmo = maxInClipBullets;
	}

	void Update()
	{
		if (thrown)
		{
			Fly();
			return;
		}

		if (firstShot)
		{
			if (!Held())
			{
				firstShot = false;
			}
			else if (Aimed() && Time.time >= nextShootTime && !reloadProgress)
			{
				if (HasRoundInClip())
				{
					Fire();
				}
				else
				{
					firstShot = false;
				}
			}
		}
	}

	//---------------------------------------------------------------- inventory

	public void ToggleRenderer(bool value)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = value;
		}
	}

	/// <summary>Brings the weapon smoothly to the holder's position and rotation (the hand when not
	/// aiming, the aim helper when aiming).</summary>
	public void MoveTo(Transform target)
	{
		transform.position = Vector3.Lerp(transform.position, target.position, 15f * Time.deltaTime);
		transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, 15f * Time.deltaTime);
	}

	/// <summary>Makes the weapon a carried one: its pickup colliders go off and its body stops
	/// moving. instantly snaps it onto its holder (a fresh copy); otherwise a picked-up weapon keeps
	/// where it is until MoveTo brings it to the hand.</summary>
	public void PutInInventory(bool instantly)
	{
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
		{
			c.enabled = false;
		}
		Rigidbody body = GetComponent<Rigidbody>();
		if (body)
		{
			body.isKinematic = true;
			body.velocity = Vector3.zero;
		}
		// The spawner has been told already; a carried weapon belongs to no spawner.
		spawner = null;

		if (instantly)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}

	//---------------------------------------------------------------- shooting

	/// <summary>Called every frame the shot button is held.</summary>
	public void Shoot()
	{
		if (thrown || reloadProgress)
		{
			return;
		}

		shootProgress = true;

		if (!HasRoundInClip())
		{
			if (reloadBullets > 0)
			{
				if (type == Types.WeaponType.Grenade)
				{
					TakeFromReserve();
				}
				else
				{
					Reload();
				}
			}
			else if (type == Types.WeaponType.Grenade)
			{
				OutOfGrenades();
			}
			else
			{
				NoAmmo();
			}
			return;
		}

		if (Time.time < nextShootTime)
		{
			return;
		}

		if (!Aimed())
		{
			// Fired by Update once the player aims.
			firstShot = true;
			return;
		}

		Fire();
	}

	public void StopShoot()
	{
		shootProgress = false;
	}

	/// <summary>Fills the clip from reloadBullets after reloadTime. Nothing happens while a reload
	/// runs, for a full clip, without reserve, or for melee weapons and grenades.</summary>
	public void Reload()
	{
		if (reloadProgress || type == Types.WeaponType.Melee || type == Types.WeaponType.Grenade)
		{
			return;
		}
		if (currentAmmo >= maxInClipBullets || reloadBullets <= 0)
		{
			return;
		}
		StartCoroutine(ReloadProcess());
	}

	IEnumerator ReloadProcess()
	{
		reloadProgress = true;
		firstShot = false;
		// The left hand leaves the weapon while the clip is changed.
		if (playerIK && usingLeftHand)
		{
			playerIK.active = false;
		}

		yield return new WaitForSeconds(reloadTime);

		TakeFromReserve();
		reloadProgress = false;

		if (playerIK && Held())
		{
			playerIK.active = true;
		}
	}

	bool HasRoundInClip()
	{
		return type == Types.WeaponType.Melee || currentAmmo > 0;
	}

	void TakeFromReserve()
	{
		int take = Mathf.Min(maxInClipBullets - currentAmmo, reloadBullets);
		if (take > 0)
		{
			currentAmmo += take;
			reloadBullets -= take;
		}
	}

	/// <summary>Held means this is the player's drawn weapon.</summary>
	bool Held()
	{
		return pB != null && pB.equippedWeapon && pB.currentWeapon == this && !pB.dead;
	}

	/// <summary>Melee weapons swing without aiming; others wait for the player's aim.</summary>
	bool Aimed()
	{
		return type == Types.WeaponType.Melee || pB == null || pB.aim;
	}

	void Fire()
	{
		firstShot = false;
		nextShootTime = Time.time + 1f / fireRate;

		if (type == Types.WeaponType.Melee)
		{
			MeleeHit();
		}
		else if (type == Types.WeaponType.Grenade)
		{
			Throw();
		}
		else
		{
			FireRound();
		}
	}

	float Damage()
	{
		return WeaponBalanceParser.list[(int)id].damage;
	}

	Transform Source()
	{
		return pB != null ? pB.transform : transform;
	}

	Vector3 AimDirection()
	{
		return pB != null && pB.cam != null ? pB.cam.forward : transform.forward;
	}

	/// <summary>One round: a ray from the player's aim point (aimHelper) along the aim against the
	/// shootable layer; the first thing hit that is not the shooter takes the weapon's damage at
	/// the hit point, so a hit near an NPC's head counts as a headshot.</summary>
	void FireRound()
	{
		currentAmmo--;
		if (pB != null)
		{
			pB.recoil += WeaponBalanceParser.list[(int)id].recoil;
		}

		Vector3 origin = pB != null ? pB.aimHelper.position : transform.position;
		Vector3 direction = AimDirection().normalized;
		float distanceLeft = RANGE;
		int mask = 1 << Engine.LAYER_SHOOTABLE;
		RaycastHit hit;

		// The shooter's own colliders are passed through.
		for (int i = 0; i < 8 && Physics.Raycast(origin, direction, out hit, distanceLeft, mask); i++)
		{
			if (IsShooter(hit.collider))
			{
				float advance = hit.distance + 0.05f;
				origin += direction * advance;
				distanceLeft -= advance;
				continue;
			}

			IDamagable target = hit.collider.GetComponentInParent<IDamagable>();
			if (target != null)
			{
				target.Damage(Damage(), Source(), DamageTypes.Weapon, hit.point, HIT_FORCE);
			}
			break;
		}

		if (currentAmmo == 0 && reloadBullets > 0)
		{
			Reload();
		}
	}

	bool IsShooter(Collider c)
	{
		return pB != null && c.GetComponentInParent<PlayerBase>() == pB;
	}

	/// <summary>A swing hits every damageable target (once each) in a sphere in front of the
	/// player at chest height.</summary>
	void MeleeHit()
	{
		Transform source = Source();
		Vector3 center = source.position + Vector3.up * 1.2f + source.forward * MELEE_REACH;
		HashSet<IDamagable> hitTargets = new HashSet<IDamagable>();

		foreach (Collider c in Physics.OverlapSphere(center, MELEE_RADIUS, 1 << Engine.LAYER_SHOOTABLE))
		{
			if (IsShooter(c))
			{
				continue;
			}
			IDamagable target = c.GetComponentInParent<IDamagable>();
			if (target != null && hitTargets.Add(target))
			{
				target.Damage(Damage(), source, DamageTypes.Weapon, Vector3.zero, HIT_FORCE);
			}
		}
	}

	//---------------------------------------------------------------- grenade

	/// <summary>One grenade leaves the hand as a copy that flies along the aim and explodes after
	/// FUSE_TIME. The next grenade comes from the reserve; with none left the player moves on to
	/// the next weapon.</summary>
	void Throw()
	{
		currentAmmo--;

		WeaponBase grenade = Instantiate(this, transform.position, transform.rotation);
		grenade.thrown = true;
		grenade.thrower = Source();
		grenade.pB = null;
		grenade.flightVelocity = (AimDirection().normalized + Vector3.up * 0.3f).normalized * THROW_SPEED;
		grenade.explodeTime = Time.time + FUSE_TIME;
		grenade.ToggleRenderer(true);

		TakeFromReserve();
		if (currentAmmo == 0)
		{
			OutOfGrenades();
		}
	}

	void OutOfGrenades()
	{
		shootProgress = false;
		firstShot = false;
		ToggleRenderer(false);
		if (Held())
		{
			pB.nextWeaponByGrenade();
		}
	}

	void Fly()
	{
		if (Time.time >= explodeTime)
		{
			Explode();
			return;
		}

		if (flightVelocity == Vector3.zero)
		{
			return;
		}

		flightVelocity += Vector3.down * 9.81f * Time.deltaTime;
		Vector3 step = flightVelocity * Time.deltaTime;
		RaycastHit hit;
		if (Physics.Raycast(transform.position, step.normalized, out hit, step.magnitude, Physics.DefaultRaycastLayers)
			&& !(thrower != null && hit.collider.transform.root == thrower.root))
		{
			// Lands where it hits and lies there until the fuse ends.
			transform.position = hit.point + hit.normal * 0.1f;
			flightVelocity = Vector3.zero;
		}
		else
		{
			transform.position += step;
		}
	}

	/// <summary>Every damageable target (once each) with a collider on the shootable layer within
	/// explosionRadius takes the grenade's damage as an explosion.</summary>
	void Explode()
	{
		thrown = false;
		HashSet<IDamagable> hitTargets = new HashSet<IDamagable>();
		foreach (Collider c in Physics.OverlapSphere(transform.position, explosionRadius, 1 << Engine.LAYER_SHOOTABLE))
		{
			IDamagable target = c.GetComponentInParent<IDamagable>();
			if (target != null && hitTargets.Add(target))
			{
				target.Damage(Damage(), transform, DamageTypes.Explosion, transform.position, EXPLOSION_FORCE);
			}
		}
		Destroy(gameObject);
	}

	//---------------------------------------------------------------- low ammo

	/// <summary>An empty firearm with no reserve opens the low-ammo offer (and pauses the game,
	/// as the offer's close paths resume it), unless the player has declined it.</summary>
	void NoAmmo()
	{
		shootProgress = false;
		firstShot = false;
		if (iDontNeedAmmo || pB == null)
		{
			return;
		}
		if (!Engine.UI.ammoOffer.activeSelf)
		{
			Engine.UI.currentWeapon = this;
			Engine.UI.ammoOffer.SetActive(true);
			Time.timeScale = 0f;
		}
	}
}
