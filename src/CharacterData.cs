/*
 * Per-enemy-type configuration asset, creatable from the Create menu, bundling model prefabs,
 * indicator sprite, animation hash values, sound sets, attack range and damage radius, and default
 * health, damage, reward, starting spawn count, speed and attack delay.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New character", menuName = "New character")]
public class CharacterData : ScriptableObject {
	public GameEngine.EnemyID type;
	public NPCBase[] models;
	public Sprite indicatorSprite;

	[Header("Positions")]
	public Vector3 damagePosition;

	[Header("Hashes")]
	public int moveHash;
	public int[] attackHashes;
	public int roarHash;
	public int idleRanged;

	[Header("Sounds")]
	public AudioClip[] audioDeath;
	public AudioClip[] audioRoar;
	public AudioClip[] audioEmotion;
	public AudioClip[] audioShoot;

	[Header("Configuration")]
	public float attackDistance  = 2f;
	public float damageRadius    = 0.6f;

	[Header("Default")]
	public float defaultHP = 220f;
	public float defaultDamage = 9f;
	public float defaultReward = 150f;
	public int maxInstantiateOnStart = 5;
	public float moveSpeed = 6f;
	public float attackDelay = 0.7f;
}
