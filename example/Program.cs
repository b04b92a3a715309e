// The host: loads the game scene and runs it for the seconds of game time given on the command
// line (default 20), printing what the HUD shows each game second.
using System;
using System.Globalization;
using GameEngine;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20f;
		GameScene.Register();
		EngineHost.LoadScene(GameScene.NAME);
		Transform player = Engine.playerTransfrom;
		for (int second = 1; second <= seconds; second++)
		{
			// A paused game (time scale 0) still gets its frames, as a second of real time.
			float end = Time.time + 1f, endReal = Time.unscaledTime + 1f;
			while (Time.time < end && Time.unscaledTime < endReal + 1f) EngineHost.Frame();
			if (second == 1)
				Console.WriteLine("player " + player.name + " spawned at " + player.position + " with "
					+ string.Join(", ", Engine.player.weapons.ConvertAll(w => w.id + " " + w.currentAmmo + "+" + w.reloadBullets)));
			Console.WriteLine($"t={second,3}s  HP {GameScene.textHP.text}  armor {GameScene.textArmor.text}  money {GameScene.textMoney.text}"
				+ $"  enemies {GameScene.textZombies.text}  player at {player.position}  weapon {(Engine.player.currentWeapon ? Engine.player.currentWeapon.id.ToString() : "-")}");
		}
	}
}
