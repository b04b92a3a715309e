/*
 * Tracks a wanted rating that rises through AddRaiting and decays once per second while positive.
 * The rating maps to a police level and to one, two or three star icons. While a level is set, a
 * wave of police NPCs spawns at this object's position every 10 seconds. Each decay tick calls
 * AddRaiting again, so the level that SpawnPoliceman clears is restored. Once the rating is below
 * 0.9, tracked police are killed and the stars are hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoliceController : MonoBehaviour
{
	private void Start()
	{
		this.policeTic = 0.01f;
		this.timer = 10f;
		this.timerStar = 1f;
		this.currentPoliceCount = PoliceController.PoliceCount.None;
	}

	/// <summary>
	/// With isActive, hides every star, then shows indices 0 through starCount, so starCount 2
	/// lights three stars. Otherwise it hides all stars when isAll is set, or only the star at
	/// starCount.
	/// </summary>
	private void StartActivate(bool isActive, int starCount = 0, bool isAll = false)
	{
		if (isActive)
		{
			for (int i = 0; i < this.stars.Count; i++)
			{
				this.stars[i].SetActive(false);
			}
			for (int j = 0; j <= starCount; j++)
			{
				this.stars[j].SetActive(isActive);
			}
		}
		else if (isAll)
		{
			for (int k = 0; k < this.stars.Count; k++)
			{
				this.stars[k].SetActive(false);
			}
		}
		else
		{
			this.stars[starCount].SetActive(false);
		}
	}

	public void AddRaiting(float value)
	{
		// Clamped at zero. Example: 0.95 minus a 0.1 tick gives 0.85, which is below 0.9, so the
		// None branch hides star 0.
		this.raiting = Mathf.Max(this.raiting + value, 0f);
		// Thresholds are checked from highest down: 10 and up is Hard (three stars, 0.1 decay), 3
		// and up is Normal (two stars, 0.1), 0.9 and up is Easy (one star, 0.05).
		if (this.raiting >= 10f)
		{
			this.currentPoliceCount = PoliceController.PoliceCount.Hard;
			this.policeTic = 0.1f;
			this.StartActivate(true, 2, false);
			return;
		}
		if (this.raiting >= 3f)
		{
			this.currentPoliceCount = PoliceController.PoliceCount.Normal;
			this.policeTic = 0.1f;
			this.StartActivate(true, 1, false);
			return;
		}
		if (this.raiting >= 0.9)
		{
			this.currentPoliceCount = PoliceController.PoliceCount.Easy;
			this.policeTic = 0.05f;
			this.StartActivate(true, 0, false);
			return;
		}
		if (this.raiting < 1f)
		{
			this.currentPoliceCount = PoliceController.PoliceCount.None;
			this.StartActivate(false, 0, false);
			return;
		}
		if (this.raiting < 3f)
		{
			this.StartActivate(false, 1, false);
			return;
		}
		if (this.raiting < 10f)
		{
			this.StartActivate(false, 2, false);
			return;
		}
		if (this.raiting < 0f)
		{
			this.raiting = 0f;
		}
	}

	private void Update()
	{
		// Uses scaled game time, so decay stops while Time.timeScale is zero.
		if (this.raiting > 0f)
		{
			this.timerStar -= Time.deltaTime;
			if (this.timerStar <= 0f)
			{
				this.AddRaiting(-this.policeTic);
				this.timerStar = 1f;
			}
		}
		// The spawn timer only pauses when the level clears and is not reset, so it resumes from
		// where it stopped.
		if (this.currentPoliceCount != PoliceController.PoliceCount.None)
		{
			this.timer -= Time.deltaTime;
			if (this.timer <= 0f)
			{
				this.SpawnPoliceman();
				this.timer = 10f;
			}
		}
		// Runs every frame while the rating stays below 0.9, keeping the stars hidden and the
		// decay step at 0.05.
		if (this.raiting < 0.9f && this.allBots != null)
		{
			this.policeTic = 0.05f;
			this.StartActivate(false, 2, true);
			for (int i = 0; i < this.allBots.Count; i++)
			{
				if (this.allBots[i] != null)
				{
					if (this.allBots[i].GetComponent<NPCBase>() != null)
					{
						this.allBots[i].isMissionDeath = true;
						this.allBots[i].Damage(10000f, this.allBots[i].transform, GameEngine.DamageTypes.Explosion, this.allBots[i].transform.position, 0f);
						this.allBots.Remove(this.allBots[i]);
					}
				}
				else
				{
					// Destroyed bots compare equal to null in Unity and are dropped here.
					this.allBots.Remove(this.allBots[i]);
				}
			}
		}
	}

	private void SpawnPoliceman()
	{
		// Easy spawns the first prefab, Normal the first two, and Hard every prefab in police.
		// Each one is activated, marked as non-respawning police and tracked in allBots.
		switch (this.currentPoliceCount)
		{
		case PoliceController.PoliceCount.Easy:
			if (!this.isFirstStar)
			{
				NPCBase npcbase = UnityEngine.Object.Instantiate<NPCBase>(this.police[0], base.transform.position, Quaternion.identity);
				npcbase.gameObject.SetActive(true);
				npcbase.canRespawn = false;
				npcbase.isPolice = true;
				this.allBots.Add(npcbase);
			}
			break;
		case PoliceController.PoliceCount.Normal:
			if (!this.isSecondStar)
			{
				NPCBase npcbase2 = UnityEngine.Object.Instantiate<NPCBase>(this.police[0], base.transform.position, Quaternion.identity);
				npcbase2.gameObject.SetActive(true);
				npcbase2.canRespawn = false;
				npcbase2.isPolice = true;
				this.allBots.Add(npcbase2);
				NPCBase npcbase3 = UnityEngine.Object.Instantiate<NPCBase>(this.police[1], base.transform.position, Quaternion.identity);
				npcbase3.gameObject.SetActive(true);
				npcbase3.canRespawn = false;
				npcbase3.isPolice = true;
				this.allBots.Add(npcbase3);
			}
			break;
		case PoliceController.PoliceCount.Hard:
			if (!this.isThirdStar)
			{
				foreach (NPCBase original in this.police)
				{
					NPCBase npcbase4 = UnityEngine.Object.Instantiate<NPCBase>(original, base.transform.position, Quaternion.identity);
					npcbase4.gameObject.SetActive(true);
					npcbase4.canRespawn = false;
					npcbase4.isPolice = true;
					this.allBots.Add(npcbase4);
				}
			}
			break;
		}
		this.currentPoliceCount = PoliceController.PoliceCount.None;
	}

	private static Vector3 RandomRing(float size = 1f)
	{
		// Gives a point on the XZ plane at distance size from the origin.
		float a = 6.28318548f * UnityEngine.Random.Range(-1f, 1f);
		return new Vector3(size * Mathf.Cos(a), 0f, size * Mathf.Sin(a));
	}

	/// <summary>
	/// Prefabs in spawn order; the Normal level reads indices 0 and 1.
	/// </summary>
	public List<NPCBase> police;

	public List<GameObject> stars;

	[HideInInspector]
	public float raiting;

	private NPCBase npc;

	private const float time = 10f;

	private float timer;

	private const float timeStar = 1f;

	private float timerStar;

	/// <summary>
	/// Amount the rating loses per decay tick: 0.01 at start, then 0.05 or 0.1 depending on the
	/// level.
	/// </summary>
	private float policeTic;

	public float respawnRingRadius = 20f;

	[HideInInspector]
	public PoliceController.PoliceCount currentPoliceCount;

	private bool isFirstStar;

	private bool isSecondStar;

	private bool isThirdStar;

	[HideInInspector]
	public List<NPCBase> allBots;

	public enum PoliceCount
	{
		None,
		Easy,
		Normal,
		Hard
	}
}
