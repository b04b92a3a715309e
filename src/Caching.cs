/*
 * Loads the audio mixer, the first of its groups matching "SFX", and every sprite under the main
 * atlas path, all once, on first access to any field.
 */
using UnityEngine;
using UnityEngine.Audio;

public static class Caching {
  public static AudioMixer audioMixer;
  public static AudioMixerGroup audioGroupSFX;
  public static Sprite[] mainAtlas;

  static Caching() {
    audioMixer = Resources.Load<AudioMixer>("Mixer");
    // FindMatchingGroups returns an array, and indexing [0] throws if no group matches "SFX".
    audioGroupSFX = audioMixer.FindMatchingGroups("SFX")[0];
    mainAtlas = Resources.LoadAll<Sprite>("Sprites/MainAtlas");
  }
}
