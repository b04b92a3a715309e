// The player on the example's game scene: touch input through the touch-controls stand-in,
// pick-ups by trigger, damage, death and restore, kick, grenades and ammo kept per player.
using System.Linq;
using GameEngine;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests
{
	/// <summary>Something usable with the interactive button.</summary>
	public class Lever : MonoBehaviour, IInteractive
	{
		public int used;
		public bool Available() { return true; }
		public void OnUse() { used++; }
	}

	static PlayerBase player => Engine.player;
	static Vector3 Ahead(float distance) => player.transform.position + new Vector3(player.cam.forward.x, 0, player.cam.forward.z).normalized * distance;

	static void Start()
	{
		TestHost.Fresh();
		Npcs.Register();
		TestHost.StartGame(3f);
		// The intro's holder, already played: restoring the player gives its interface back through it.
		var movies = new GameObject("SceneMovies");
		movies.SetActive(false);
		SceneMovies holder = movies.AddComponent<SceneMovies>();
		holder.sceneMovieInterface = new GameObject("MovieInterface");
		holder.enabled = false;
		movies.SetActive(true);
		new GameObject("Buttons") { tag = "PlayerInterface" };
	}

	static NPCBase Npc(float distance)
	{
		NPCBase model = Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Static, 1).models[0];
		NPCBase npc = Object.Instantiate(model, Ahead(distance), Quaternion.LookRotation(-player.cam.forward));
		npc.gameObject.SetActive(true);
		EngineHost.Frame();
		return npc;
	}

	/// <summary>A pick-up lying where the player stands.</summary>
	static GameObject Item(string tag, GameObject go = null)
	{
		go = go ?? new GameObject(tag);
		go.tag = tag;
		go.transform.position = player.transform.position + Vector3.up;
		Collider trigger = go.GetComponent<Collider>() ?? go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		return go;
	}

	static void Hold(string action, float seconds)
	{
		TCKInput.HostPress(action);
		EngineHost.Run(seconds);
		TCKInput.HostRelease(action);
		EngineHost.Run(0.1f);
	}

	static string Ammo(WeaponBase w) => w.currentAmmo + "+" + w.reloadBullets;

	[Fact]
	public void TouchInputWalksSprintsShootsReloadsSwitchesAndPicksUp()
	{
		Start();
		Assert.Equal(WeaponID.Baseball, player.currentWeapon.id);   // auto-equip draws the last one

		// The stick moves the player along the camera; the touchpad turns it; sprint drains stamina.
		Vector3 from = player.transform.position;
		Vector3 forward = Ahead(1) - from;
		TCKInput.HostSetAxes("Joystick", 0, 1);
		EngineHost.Run(1f);
		Assert.True(Vector3.Dot(player.transform.position - from, forward) > 3f);
		TCKInput.HostPress("Sprint");
		EngineHost.Run(1f);
		Assert.True(player.isSprint);
		Assert.InRange(player.currentStamina, 79f, 81f);
		TCKInput.HostRelease("Sprint");
		TCKInput.HostSetAxes("Joystick", 0, 0);
		EngineHost.Run(1.5f);
		Assert.Equal(100f, player.currentStamina);
		float yaw = Engine.cameraScript.camAngleX;
		TCKInput.HostSetAxes("Touchpad", 2, 0);
		EngineHost.Run(0.5f);
		TCKInput.HostSetAxes("Touchpad", 0, 0);
		Assert.Equal(Mathf.Repeat(yaw + 50, 360), Engine.cameraScript.camAngleX, 2);

		// The change-weapon button cycles to the pistol; Shot fires it into the NPC ahead.
		Engine.UI.changeWeapon.OnClick.Invoke();
		EngineHost.Run(1f);
		WeaponBase pistol = player.currentWeapon;
		Assert.Equal("17+31", Ammo(pistol));
		NPCBase npc = Npc(6f);
		Hold("Shot", 0.3f);
		Assert.Equal(npc.health - 25 * (17 - pistol.currentAmmo), npc.currentHealth);
		Assert.InRange(pistol.currentAmmo, 14, 16);
		TCKInput.HostPress("ReloadWeapon");
		EngineHost.Run(0.1f);
		Assert.True(pistol.reloadProgress);
		TCKInput.HostRelease("ReloadWeapon");
		EngineHost.Run(1.5f);
		Assert.Equal(17, pistol.currentAmmo);

		// Emptied with no reserve: the low-ammo offer opens (paused); once declined it stays shut.
		Hold("Shot", 16f);
		Hold("Shot", 1f);
		Assert.Equal("0+0", Ammo(pistol));
		Assert.True(Engine.UI.ammoOffer.activeSelf);
		Assert.Same(pistol, Engine.UI.currentWeapon);
		Assert.Equal(0f, Time.timeScale);
		Engine.UI.CloseAmmoOffer(false);
		Hold("Shot", 0.5f);
		Assert.False(Engine.UI.ammoOffer.activeSelf);
		player.AddBonus(Bonuses.ClipCurrentWeapon, 2);   // the offer's reward: two clips, one loaded
		Assert.Equal("17+17", Ammo(pistol));
		Assert.False(pistol.iDontNeedAmmo);

		// Pick-ups by trigger.
		GameObject ak = Item("Weapon", Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Weapons/AK47")));
		ak.GetComponent<WeaponBase>().reloadBullets = 60;
		EngineHost.Run(0.2f);
		Assert.Equal("30+60", Ammo(player.weapons.Last()));
		Item("Weapon", Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Weapons/Pistol")));
		EngineHost.Run(0.2f);
		Assert.Equal(3, player.weapons.Count);
		Assert.Equal("17+34", Ammo(pistol));
		player.HealthRegen(100);
		GameObject medkit = Item("Medkit");
		medkit.AddComponent<ItemMedkit>();
		EngineHost.Run(0.5f);
		Assert.True(medkit != null);   // not taken at full health
		player.Damage(40, null, DamageTypes.Direct, Vector3.zero, 0);
		Item("Medkit").AddComponent<ItemMedkit>();
		EngineHost.Run(0.5f);
		Assert.Equal(85f, player.currentHealth);
		player.transform.position += Vector3.right * 3;
		Item("Armor").AddComponent<ItemArmor>().restoreArmorProcent = 50;
		Item("Ammo").AddComponent<ItemAmmo>();
		Item("Money").AddComponent<ItemMoney>().amount = 40;
		EngineHost.Run(0.5f);
		Assert.Equal(50f, player.currentArmor);
		Assert.Equal(40, Engine.Status.money);
		Assert.Equal("17+44", Ammo(pistol));
		Assert.Equal("30+70", Ammo(player.weapons.Last()));
		Lever lever = Item("Interactive").AddComponent<Lever>();
		EngineHost.Run(0.2f);
		Engine.UI.ClickInteractive();
		Assert.Equal(1, lever.used);

		// Grenades: thrown one a press, the blast hurts around where it lands; none left, it is put away.
		player.BonusGrenade(2);
		while (player.currentWeapon.id != WeaponID.Grenade)
		{
			Engine.UI.changeWeapon.OnClick.Invoke();
			EngineHost.Run(0.6f);
		}
		NPCBase far = Npc(12f);
		Hold("Shot", 0.1f);
		EngineHost.Run(3f);
		Assert.True(far.currentHealth < far.health);
		Hold("Shot", 0.1f);
		EngineHost.Run(3f);
		Assert.Equal("0+0", Ammo(player.currentWeapon));
		Assert.False(player.equippedWeapon);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ArmorImmortalityExplosionDeathRestoreAndKick()
	{
		Start();
		GameObject buttons = GameObject.FindGameObjectWithTag("PlayerInterface");
		bool died = false;
		SCEventsManager.PlayerDie onDie = d => died = d;
		SCEventsManager.OnPlayerDie += onDie;

		// Armor takes the whole hit while any is left; the HP offer opens under 15%.
		player.AddArmor(10);
		player.Damage(30, null, DamageTypes.Direct, Vector3.zero, 0);
		Assert.Equal(0f, player.currentArmor);
		Assert.Equal(100f, player.currentHealth);
		player.Damage(80, null, DamageTypes.Direct, Vector3.zero, 0);
		Assert.False(Engine.UI.hpOffer.activeSelf);
		player.Damage(10, null, DamageTypes.Direct, Vector3.zero, 0);
		Assert.True(Engine.UI.hpOffer.activeSelf);
		Engine.UI.CloseHPOffer();

		// An explosion knocks the player down for 3.2 s.
		player.HealthRegen(100);
		player.Damage(20, Engine.UI.transform, DamageTypes.Explosion, Vector3.zero, 5);
		EngineHost.Run(3f);
		Assert.True(player.isRagdoll);
		EngineHost.Run(0.4f);
		Assert.False(player.isRagdoll);

		// Death: HUDDead, the event, the interface off; restored with half HP and ten seconds immortal.
		player.Damage(500, null, DamageTypes.Direct, Vector3.zero, 0);
		EngineHost.Run(0.5f);
		SCEventsManager.OnPlayerDie -= onDie;
		Assert.True(player.dead && died);
		Assert.Contains("HUDDead", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
		Assert.False(buttons.activeSelf);
		player.RestorePlayer(50);
		EngineHost.Run(4f);
		Assert.False(player.dead);
		Assert.True(buttons.activeSelf);
		Assert.Equal(50f, player.currentHealth);
		player.Damage(30, null, DamageTypes.Direct, Vector3.zero, 0);
		Assert.Equal(50f, player.currentHealth);
		EngineHost.Run(7f);
		player.Damage(30, null, DamageTypes.Direct, Vector3.zero, 0);
		Assert.Equal(20f, player.currentHealth);

		// Kick: a touch after the cooldown costs 50 stamina and its animation event hurts what is in front.
		NPCBase npc = Npc(1f);
		Assert.True(TCKInput.GetControllerEnable("Kick"));
		TCKInput.HostPress("Kick");
		EngineHost.Frame();
		EngineHost.Frame();
		TCKInput.HostRelease("Kick");
		Assert.InRange(player.currentStamina, 50f, 51f);
		Assert.False(TCKInput.GetControllerEnable("Kick"));
		EngineHost.Run(1f);
		Assert.True(npc.currentHealth <= npc.health - 25);   // 25 a collider hit (body and head box)
		EngineHost.Run(3f);
		Assert.False(TCKInput.GetControllerEnable("Kick"));
		EngineHost.Run(1.5f);
		Assert.True(TCKInput.GetControllerEnable("Kick"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AHeroKilledWhileKnockedDownByABlastStaysDown()
	{
		Start();
		player.Damage(20, Engine.UI.transform, DamageTypes.Explosion, Vector3.zero, 5);
		EngineHost.Run(1f);
		player.Damage(500, Engine.UI.transform, DamageTypes.Explosion, Vector3.zero, 5);
		EngineHost.Run(4f);
		Assert.True(player.dead);
		Assert.True(player.isRagdoll);
		Assert.NotEqual(Animator.StringToHash("WakeUp"), player.animator.GetCurrentAnimatorStateInfo(0).tagHash);
	}

	[Fact]
	public void AmmoIsSavedPerPlayerAfterTheTutorialAndLoadedNextSession()
	{
		TestHost.Fresh();
		PlayerPrefs.SetInt("playerId", 1);
		TestHost.StartGame(3f);
		EngineHost.Run(30f);
		Assert.False(PlayerPrefs.HasKey("bullets1Pistol"));   // not during the tutorial
		Preferences.SetBool("tutorial_completed", true);
		player.FreeWeapon(WeaponID.AK47, 90);
		EngineHost.Run(1f);
		player.weapons[0].currentAmmo = 5;
		EngineHost.Run(30f);
		Assert.Equal(36, PlayerPrefs.GetInt("bullets1Pistol"));

		string prefs = PlayerPrefs.path;
		EngineHost.Reset();
		PlayerPrefs.path = prefs;
		TestHost.StartGame(3f);
		Assert.Same(GameScene.players[1], player);
		Assert.Equal(new[] { "Pistol 17+19", "AK47 30+60", "Baseball 1+0" }, player.weapons.Select(w => w.id + " " + Ammo(w)));

		// Fewer rounds than a clip all go to the reserve.
		player.FreeWeapon(WeaponID.Shotgun, 5);
		EngineHost.Run(1f);
		Assert.Equal("7+5", Ammo(player.weapons.Last()));
	}
}
