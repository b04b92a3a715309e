using System.Collections;
using DraveLio;
using AldaNia;
using UnityEngine;
using UnityEngine.Advertisements;

namespace AldaNia {
	//Object pool class for particle effects
	public class PoolEffects {
		ParticleSystem[] list;
		int index, length;
		
		/// <summary>
		/// Creates all instances up front under one shared parent; size must be at least 1 or the
		/// first Play indexes an empty array.
		/// </summary>
		public PoolEffects(ParticleSystem value, int size) {
			length = size;
			list = new ParticleSystem[size];
			for (int a = 0; a < size; a++) {
				list[a] = Object.Instantiate(value, PoolManager.instance);
			}
		}
		
		/// <summary>
		/// Round-robin reuse: with size 2 a third Play restarts the first particle even if it is
		/// still playing, so size limits how many can overlap.
		/// </summary>
		public void Play(Vector3 position) {
			//take a particle from the pool
			ParticleSystem ps = list[index++];
			ps.transform.position = position;
			ps.Play();
			if (index == length) {
				index = 0;
			}
		}
	}
	
	//Provide object pooling for particle effects
	public class PoolManager : MonoBehaviour {
		/// <summary>
		/// Static initializers load and instantiate on first use of PoolManager, so both pools
		/// exist as soon as any member is touched.
		/// </summary>
		public static PoolEffects moveSmoke = new PoolEffects(Resources.Load<ParticleSystem>("Effects/MoveSmoke"), 2);
		public static PoolEffects headshot = new PoolEffects(Resources.Load<ParticleSystem>("Effects/Headshot"), 2);
		private static Transform mInstance;
		
		//consolidate the poolmanagers into one by passing this transform as a parent
		public static Transform instance {
			get {
				// Unity null check, so a destroyed parent is recreated; the old pooled particles
				// are not re-parented to it.
				if (!mInstance) {
					//create a new gameobject if transform instance doesn't exist
					GameObject o = new GameObject("PoolManager");
					// Kept across scene loads so pooled particles survive level changes.
					DontDestroyOnLoad(o);
					mInstance = o.transform;
				}
				return mInstance;
			}
		}

		public static void Initialize() {
		}
	}
}

namespace GameEngine {//Resources holds all prefabs reference for ez porting
	using AldaNia;
	public class Resources : MonoBehaviour {
		public AudioClip[] sounds;
		public CharacterData[] characters;
		public GameObject[] players;
	}
}

namespace GameEngine {//Status class to hold game status and most of the coins related methods and conditions
	public class Status : MonoBehaviour {
		[HideInInspector]
		public int enemiesKilled, enemiesCount, currentWave;
		[HideInInspector]
		public VendingMachine currentVM;
		int changeMoney;
		public int money = 50, killStreak;
		float killStreakTime;
		YieldInstruction delay = new WaitForSeconds(.2f);

		//get current kill streak
		public int GetKillStreak() {
			// Reads also reset an expired streak, so callers never see a stale count.
			if (Time.time > killStreakTime) {
				killStreak = 0;
			}
			return killStreak;
		}
		//beautiful headshot and kill streak sounds and animations based on kill streak amount
		public void RecordKill() {
			//reset current kill streak if delay exceeded 5 seconds
			if (Time.time > killStreakTime) {
				killStreak = 0;
			}
			//increment kill streak
			killStreak++;
			//increase current total enemies killed
			enemiesKilled++;
			//store delay amount for kill streak reset
			killStreakTime = Time.time + 5;

			//show strike image based on current killstreak amount
			if (!Engine.UI.isActiveHeadShot) {
				// Streaks of 0 or 1 show no strike image; every streak above 5 reuses the last
				// image.
				switch (killStreak) {
					case 0:
						break;
					case 1:
						break;
					case 2:
						Engine.UI.ChangeStrikeImage(0, 10, false);
						break;
					case 3:
						Engine.UI.ChangeStrikeImage(1, 11, false);
						break;
					case 4:
						Engine.UI.ChangeStrikeImage(2, 14, false);
						break;
					case 5:
						Engine.UI.ChangeStrikeImage(3, 12, false);
						break;
					default:
						Engine.UI.ChangeStrikeImage(4, 13, false);
						break;
				}
			}
			// A single kill is not a combo, so the counter stays hidden until the second kill
			// within 5 seconds.
			if (killStreak > 1) {
				//display kill streak for this session
				Engine.UI.killStreak.text = "COMBO X" + killStreak;
				if (!Engine.UI.killStreak.enabled) {
					Engine.UI.killStreak.enabled = true;
				}
				Engine.UI.killStreakAnimation.Play();
			}
		}

		//beautiful coins animation
		public void ChangeMoney(int value) {
			//if coin is not playing
			if (!Engine.UI.moneyChangeAnimation.isPlaying) {
				// A new animation starts the displayed delta from zero; while one plays, further
				// changes add to it, e.g. +50 then +30 shows +80.
				changeMoney = 0;
			}
			//accumulate coins during single session
			money += value;
			//set current coins amount in UI and format it with leading zeros
			Engine.UI.money.text = string.Format("${0:0000000}", money);
			//accumulate coins change for the animation
			changeMoney += value;
			//show + in front of coins value for positive coins
			if (changeMoney > 0) {
				Engine.UI.moneyChange.text = "+" + changeMoney;
				//or - for decrement
			} else if (changeMoney < 0) {
				Engine.UI.moneyChange.text = changeMoney.ToString();
			}
			//skip if coins animation is already playing
			if (Engine.UI.moneyChangeAnimation.isPlaying) {
				// Saving is skipped here while animating, but Start saves every 0.2 seconds
				// anyway.
				return;
			}
			Engine.UI.moneyChange.enabled = true;
			Engine.UI.moneyChangeAnimation.Play();
			SaveMoney();
		}
		
		/// <summary>
		/// Waiting one frame lets other components set up Engine.UI before it is used.
		/// </summary>
		IEnumerator Start() {
			//yield for 1 frame
			yield return null;
			// Returns 0 on first run, replacing the field's default of 50.
			money = PlayerPrefs.GetInt("money");
			Engine.UI.money.text = string.Format("${0:0000000}", money);
			while (true) {
				float time = Time.time;
				// Once a streak expires it pays 50 per kill, e.g. a streak of 4 pays 200, then
				// holds the total text for 2.5 seconds before hiding.
				if (killStreak > 1 && time > killStreakTime) {
					Engine.UI.killStreak.text = "TOTAL $" + killStreak * 50;
					ChangeMoney(killStreak * 50);
					killStreak = 0;
					killStreakTime = time + 2.5f;
					Engine.UI.killStreakAnimation.Play();
					Audio2D.Play(Engine.Resources.sounds[1], 2.5f);
				} else if (Engine.UI.killStreak.enabled && time > killStreakTime) {
					Engine.UI.killStreak.enabled = false;
				}
				SaveMoney();
				yield return delay;
			}
		}

		//save current coins
		public void SaveMoney() {
			PlayerPrefs.SetInt("money", money);
		}

		public void OfferLowAmmo() {
			/* Название: AD Нажатие LowAmmo
			Параметры: (отсутствуют) */
			AppMetrica.Instance.ReportEvent("AD Нажатие LowAmmo");
			// Minigun ammo comes from an offer, not the ad.
			if (Engine.player.equippedWeapon && Engine.player.currentWeapon.id == WeaponID.Minigun) {
				Engine.UI.ToggleOffer(Offers.MinigunAmmo, true);
			}
			else {
				ShowRewardedAd();
			}
		}

		public void ShowRewardedAd()
		{
			// Without a connection the ad is never requested; the no-internet scene pauses the game.
			if (!ADManager.InternetAvailable(false)) {
				ADManager.ShowNOInternetConnectionON();
				return;
			}

		    // If the ad is not ready, nothing shows and no callback restores timeScale.
		    if (Advertisement.IsReady("rewardedVideo"))
		    {
		        var options = new ShowOptions  { resultCallback = HandleShowResult };
		        Advertisement.Show("rewardedVideo", options);
		    }
		}

		private void HandleShowResult(ShowResult result)
		{
			// Only a fully watched ad grants the reward; skipped or failed results just resume
			// time.
			if (result == ShowResult.Finished)
		    {
				/* Название: AD LowAmmo получил
				Параметры: (отсутствуют) */
				AppMetrica.Instance.ReportEvent("AD LowAmmo получил");
				Engine.player.AddBonus(Bonuses.ClipCurrentWeapon, 2);
				Engine.player.currentWeapon.iDontNeedAmmo = false;
				Engine.UI.ammoOffer.SetActive(false);
				Time.timeScale = 1f;
		    } 
			else
		    {
		        Time.timeScale = 1f;
		    }
		}
	}
}
