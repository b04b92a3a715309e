// Vehicles (damage, detonation, crashes, getting in and out, fuel), on the example's game
// scene with vehicle prefabs built here as the game's scene holds them.
using GameEngine;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class VehicleTests
{
	/// <summary>A car prefab: shootable body with two materials, a layer-8 part, the destroy effects.</summary>
	static GameObject CarPrefab(bool tutorial = false) => EngineHost.Prefab("Car", go =>
	{
		go.tag = "Vehicle";
		// The body sits on the shootable layer, and two materials let the test check that every
		// material turns charred.
		go.layer = Engine.LAYER_SHOOTABLE;
		go.AddComponent<Rigidbody>();
		var box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.75f, 0);
		box.size = new Vector3(2, 1.5f, 4);
		go.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
		go.AddComponent<CarComponents>();
		go.AddComponent<VehicleControl>();
		VehicleBase vehicle = go.AddComponent<VehicleBase>();
		vehicle.charredMaterial = new Material { name = "Charred" };
		vehicle.destroyPlaces = new[] { new Vector3(0, 2, 0) };
		vehicle.isTutorialCar = tutorial;
		// The layer-8 part is the one hidden on destruction. The three destroy effects start
		// inactive and are switched on by damage.
		Child(go, "Glass").layer = 8;
		GameObject destroy = Child(go, "VehicleDestroy");
		foreach (string effect in new[] { "DestroySmoke", "DestroyFire", "DestroyExplosion" })
			Child(destroy, effect).SetActive(false);
	});

	static GameObject Child(GameObject parent, string name)
	{
		// A child takes its parent's layer unless a caller changes it.
		var go = new GameObject(name) { layer = parent.layer };
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static VehicleBase Car(Vector3 position)
	{
		// The frame lets the new car's components start before the test uses it.
		var go = (GameObject)Object.Instantiate(CarPrefab(), position, Quaternion.identity);
		EngineHost.Frame();
		return go.GetComponent<VehicleBase>();
	}

	/// <summary>
	/// The button is clicked with a null event, so its handler must not read the event data.
	/// </summary>
	static void Click() => Engine.UI.inVehicle.OnPointerClick(null);

	static void Start()
	{
		TestHost.Fresh();
		// Game.vehicleFuel is static and is written while driving, so it is zeroed first. It must
		// not carry a low value into the fuel offer check.
		Game.vehicleFuel = 0;
		Npcs.Register();
		TestHost.StartGame();
	}

	/// <summary>What explosions and crashes hand an IDamagable.</summary>
	class Target : MonoBehaviour, IDamagable
	{
		public float taken;
		public bool Damage(float value, Transform source, DamageTypes type, Vector3 hitPosition, float force)
		{
			taken += value;
			return false;
		}
	}

	static Target Wall(Vector3 position, int layer)
	{
		var go = new GameObject("Target") { layer = layer };
		go.transform.position = position;
		// A 0.2 cube, so the hit distance is measured to a point close to the given position.
		go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		return go.AddComponent<Target>();
	}

	[Fact]
	public void VehiclesSpawnOnStartGameTheButtonDrivesOneAndAShotCarBlowsUpBurningTheNpcBesideIt()
	{
		Start();
		Vector3 at = Engine.playerTransfrom.position + new Vector3(3, 0, 0);
		GameObject prefab = CarPrefab();
		var spawner = new GameObject("DynamicSpawner").AddComponent<DynamicSpawner>();
		foreach (Vector3 offset in new[] { Vector3.zero, new Vector3(0, 0, -30) })
		{
			SpawnVehicle point = Child(spawner.gameObject, "Point").AddComponent<SpawnVehicle>();
			point.transform.position = at + offset;
			point.prefabs = new[] { prefab };
		}
		GameScene.mode.enabled = false; // no survival waves in this scene
		EngineHost.Frame();
		Engine.Events.OnTrigger(Triggers.StartGame);
		// After the first StartGame and 0.8 s one vehicle exists. After a second StartGame both
		// points have spawned, and the car at the nearer point starts with 15 to 20 fuel.
		EngineHost.Run(0.8f);
		Assert.Single(Object.FindObjectsOfType<VehicleBase>());
		Engine.Events.OnTrigger(Triggers.StartGame);
		EngineHost.Run(2f);
		VehicleBase[] vehicles = Object.FindObjectsOfType<VehicleBase>();
		Assert.Equal(2, vehicles.Length);
		VehicleBase car = System.Array.Find(vehicles, v => v.transform.position.z == at.z);
		Assert.InRange(car.fuel, 15, 20);

		// In by the HUD button, drive, out again.
		PlayerBase player = Engine.player;
		// With this flag the weapon is unequipped while driving and re-equipped on leaving the
		// car.
		player.hideWeaponOnVehicle = true;
		Assert.True(player.equippedWeapon);
		Assert.True(Engine.UI.inVehicle.gameObject.activeSelf);
		Click();
		Assert.False(player.equippedWeapon);
		Assert.Same(car.transform, player.transform.parent);
		Assert.Same(car, player.currentVehicle);
		Assert.True(player.panelVehicle2.activeSelf);
		float fuel = car.fuel;
		// Two seconds of full forward stick push the speed above 30 and burn fuel, and
		// Game.vehicleFuel mirrors the car's fuel.
		TCKInput.HostSetAxes("Joystick", 0, 1);
		EngineHost.Run(2f);
		TCKInput.HostSetAxes("Joystick", 0, 0);
		Assert.True(car.GetComponent<VehicleControl>().speed > 30);
		Assert.True(car.fuel < fuel);
		Assert.Equal(car.fuel, Game.vehicleFuel);
		EngineHost.Run(0.6f);
		// The HUD gauge shows fuel out of 100, so 18 fuel fills it to 0.18.
		Assert.Equal(car.fuel / 100, GameScene.game.vehicleFuelImage.fillAmount, 3);
		Click();
		Assert.Null(player.transform.parent);
		Assert.Null(player.currentVehicle);
		Assert.False(player.panelVehicle2.activeSelf);
		Assert.True(player.equippedWeapon);

		// Shot to pieces with a static NPC beside it.
		EngineHost.Run(3f);
		CharacterData data = Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Static, 0);
		// A static gangster is placed 3 to the car's right, inside the blast that follows.
		var npc = (NPCBase)Object.Instantiate(data.models[0], car.transform.position + car.transform.right * 3, Quaternion.identity);
		npc.CalculateHP(1);
		npc.gameObject.SetActive(true);
		EngineHost.Frame();
		float npcHealth = npc.currentHealth;
		Transform smoke = car.transform.Find("VehicleDestroy/DestroySmoke"), fire = car.transform.Find("VehicleDestroy/DestroyFire");
		GameObject explosion = car.transform.Find("VehicleDestroy/DestroyExplosion").gameObject;
		// 50 damage shows smoke and 100 shows fire. The explosion follows between 2.5 s and 2.8 s
		// later and hurts the nearby NPC.
		car.Damage(50, player.transform, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.True(smoke.gameObject.activeSelf);
		car.Damage(50, player.transform, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.True(fire.gameObject.activeSelf);
		EngineHost.Run(2.5f);
		Assert.False(explosion.activeSelf);
		EngineHost.Run(0.3f);
		Assert.True(explosion.activeSelf);
		Assert.True(npc.currentHealth < npcHealth);
		// The wreck swaps every material for the charred one, moves to layer 9 and hides its
		// glass.
		Assert.All(car.GetComponent<MeshRenderer>().materials, m => Assert.Same(car.charredMaterial, m));
		Assert.Equal(9, car.gameObject.layer);
		Assert.False(car.transform.Find("Glass").gameObject.activeSelf);
		// The wreck itself is destroyed within 9.5 more seconds.
		EngineHost.Run(9.5f);
		Assert.False(car);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TheBlastDamagesLayer11ByDistanceAndKillsTheDriverAndHitsShortenTheCountdown()
	{
		Start();
		VehicleBase car = Car(Engine.playerTransfrom.position + new Vector3(0, 0, 3));
		Click();
		Assert.Same(car, Engine.player.currentVehicle);
		// The blast centre: the destroy place (0, 2, 0) lowered by 2, i.e. the car's position.
		Vector3 centre = car.transform.position;
		// The near target is on the shootable layer 4.5 ahead. The far one is 9.5 ahead, and the
		// third is on layer 0 at 4.5.
		Target near = Wall(centre + new Vector3(0, 0, 4.5f), Engine.LAYER_SHOOTABLE);
		Target far = Wall(centre + new Vector3(0, 0, 9.5f), Engine.LAYER_SHOOTABLE);
		Target other = Wall(centre + new Vector3(0, 0, -4.5f), 0);

		// 49 damage stays below the smoke threshold. 51 more brings the total to 100 and starts
		// the fire countdown.
		car.Damage(49, null, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.False(car.transform.Find("VehicleDestroy/DestroySmoke").gameObject.activeSelf);
		car.Damage(51, null, DamageTypes.Weapon, Vector3.zero, 0);
		// A 200 hit in the countdown takes 200 / 150 s off its 2.67 s.
		car.Damage(200, null, DamageTypes.Weapon, Vector3.zero, 0);
		// The countdown of 2.67 − 1.33 = 1.34 s ends between 1.2 s and 1.4 s, with the fire
		// already showing.
		EngineHost.Run(1.2f);
		Assert.True(car.transform.Find("VehicleDestroy/DestroyFire").gameObject.activeSelf);
		EngineHost.Run(0.2f);

		// 4.4 from the centre to the target's nearest point.
		Assert.Equal(250 * (1 - 4.4f / 9), near.taken, 2);
		// Blast damage falls off linearly as 250 × (1 − d / 9), so 4.4 gives about 127.8. The far
		// target's nearest point at 9.4 is out of range, and layer 0 is not hit.
		Assert.Equal(0f, far.taken);
		Assert.Equal(0f, other.taken);
		Assert.True(Engine.player.dead);

		// The dead driver is off the car and outlives the wreck, on the ground where it stood.
		EngineHost.Run(10f);
		Assert.False(car);
		Assert.True(Engine.player);
		Assert.Null(Engine.playerTransfrom.parent);
		// The dead driver is left unparented at the car's position rather than carried along with
		// the wreck.
		Assert.Equal(centre, Engine.playerTransfrom.position);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ACrashAtSpeedFiveOrMoreHurtsBothSidesAndTwoVehiclesOnlyCompareSpeeds()
	{
		Start();
		Vector3 at = Engine.playerTransfrom.position + new Vector3(0, 0, 40);
		VehicleBase fast = Car(at), slow = Car(at + new Vector3(10, 0, 0));
		Target fastWall = Wall(at + new Vector3(0, 0.5f, 3), 0), slowWall = Wall(at + new Vector3(10, 0, 3), 0);
		// The fast car meets the wall 3 ahead at speed 10. The wall takes more than 10 damage and
		// the car loses 35 % of that.
		fast.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		slow.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 1);
		EngineHost.Run(1f);
		Assert.True(fastWall.taken > 2 * 5);
		Assert.Equal(fast.health - fastWall.taken * 0.35f, fast.currentHealth, 2);
		// At speed 1 there is no crash damage to either side.
		Assert.Equal(0f, slowWall.taken);
		Assert.Equal(slow.health, slow.currentHealth);

		VehicleBase a = Car(at + new Vector3(30, 0, 0)), b = Car(at + new Vector3(30, 0, 6));
		// Two cars closing head-on at 10 each both keep full health.
		a.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		b.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -10);
		EngineHost.Run(1f);
		Assert.Equal(a.health, a.currentHealth);
		Assert.Equal(b.health, b.currentHealth);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TheFuelOfferOpensOnceUnderTenUnlessSavedAndItsRewardedAdRefillsAndReArmsIt()
	{
		Start();
		// The ad SDK is initialised so that the rewarded-ad refill can run.
		Advertisement.Initialize("test"); // the ad SDK ready
		Game game = GameScene.game;
		VehicleBase car = Car(Engine.playerTransfrom.position + new Vector3(0, 0, 3));
		Click();
		// At 14 fuel the gauge animation plays but the offer stays closed. At 9 the offer opens
		// and pauses the game.
		car.fuel = 14;
		EngineHost.Run(0.6f);
		Assert.True(game.vehicleFuelImage.GetComponent<Animation>().enabled);
		Assert.False(game.fuelOffer.activeSelf);

		car.fuel = 9;
		EngineHost.Run(0.6f);
		Assert.True(game.fuelOffer.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		// Closing the offer resumes time, and it does not reopen at 8.
		game.CloseOffer();
		Assert.Equal(1f, Time.timeScale);
		car.fuel = 8;
		EngineHost.Run(0.6f);
		Assert.False(game.fuelOffer.activeSelf);

		// The rewarded refill sets 100 fuel, keeps time running and re-arms the offer, which opens
		// again at 9.
		game.RewardFullFuel();
		Assert.Equal(100f, car.fuel);
		Assert.Equal(1f, Time.timeScale);
		car.fuel = 9;
		EngineHost.Run(0.6f);
		Assert.True(game.fuelOffer.activeSelf);

		TestHost.Fresh();
		// With "isFuelOffer" saved as true, a new session does not open the offer even at 9 fuel,
		// read here from Game.vehicleFuel without a car.
		PlayerPrefsUtility.SetBool("isFuelOffer", true);
		TestHost.StartGame();
		Game.vehicleFuel = 9;
		EngineHost.Run(0.6f);
		Assert.False(GameScene.game.fuelOffer.activeSelf);
		Assert.Empty(EngineHost.errors);
	}
}
