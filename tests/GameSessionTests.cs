/*
 * Starts a game from stored preferences and checks that the hero chosen by playerId is the one
 * spawned, armed and shown on the HUD, then that damage and healing reach the HP text and the
 * low-HP notice.
 */
using GameEngine;
using UnityEngine;
using Xunit;

public class GameSessionTests
{
	[Fact]
	public void StartsTheStoredHeroAtASpawnPointWithItsWeaponsAndTheHudFollows()
	{
		TestHost.Fresh();
		PlayerPrefs.SetInt("playerId", 1);
		PlayerPrefs.SetInt("money", 250);

		TestHost.StartGame();

		Assert.Same(GameScene.players[1], Engine.player);
		Assert.True(Engine.player.gameObject.activeSelf);
		Assert.False(GameScene.players[0].gameObject.activeSelf);
		// The spawn point is not fixed, so either of the two positions passes.
		Assert.Contains(Engine.playerTransfrom.position, new[] { new Vector3(10, 0, 5), new Vector3(-10, 0, 5) });
		Assert.Equal(new[] { WeaponID.Pistol, WeaponID.Baseball }, Engine.player.weapons.ConvertAll(w => w.id));
		Assert.Equal("100", GameScene.textHP.text);
		// The stored 250 shows padded to seven digits after the dollar sign.
		Assert.Equal("$0000250", GameScene.textMoney.text);
		Assert.Equal("0", GameScene.textZombies.text);

		Engine.player.Damage(30, null, DamageTypes.Direct, Vector3.zero, 0);
		EngineHost.Run(0.5f);
		Assert.Equal("70", GameScene.textHP.text);

		// The low-HP notice shows at 50 HP or less and hides above.
		GameObject notice = Engine.UI.mainCanvas.transform.Find("OfferLowHP").gameObject;
		Assert.False(notice.activeSelf);
		Engine.player.Damage(20, null, DamageTypes.Direct, Vector3.zero, 0);
		EngineHost.Run(0.5f);
		Assert.True(notice.activeSelf);
		Engine.player.HealthRegen(1);
		EngineHost.Run(0.5f);
		Assert.False(notice.activeSelf);
	}

}
