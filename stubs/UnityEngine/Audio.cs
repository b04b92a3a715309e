// Stand-in for the engine's audio (UnityEngine.AudioSource, AudioClip, AudioSettings and the
// UnityEngine.Audio mixer types): nothing is heard. A source remembers what it plays: `clip` and
// `isPlaying` (true from the start time for the clip's length, or until Stop when looping), and the last
// one-shot clip with a count. The host builds clips (`new AudioClip { name = ..., length = ... }`) and
// mixers (`new AudioMixer("Master", "Master/SFX", ...)`, group paths).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Length in seconds (set by the host).</summary>
		public float length = 1f;
	}

	public static class AudioSettings
	{
		/// <summary>The audio clock: seconds since the game started, unaffected by the time scale.</summary>
		public static double dspTime
		{
			get { return Time.realtimeSinceStartup; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;

		/// <summary>Record for tests: the last clip given to PlayOneShot and how many were played.</summary>
		public AudioClip lastOneShot;
		public int oneShotCount;

		bool m_Started;
		double m_StartTime;

		/// <summary>Playing from the (scheduled) start time for the clip's length; a looping source until Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_Started || clip == null)
					return false;
				double now = AudioSettings.dspTime;
				if (now < m_StartTime)
					return false;
				return loop || now < m_StartTime + clip.length;
			}
		}

		public void Play()
		{
			PlayScheduled(AudioSettings.dspTime);
		}

		public void PlayScheduled(double time)
		{
			m_Started = true;
			m_StartTime = time;
		}

		public void Stop()
		{
			m_Started = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			lastOneShot = clip;
			oneShotCount++;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		internal string path;

		public AudioMixer audioMixer { get; internal set; }
	}

	/// <summary>A mixer asset made of groups given by path ("Master", "Master/SFX"); a group's name is the
	/// last part of its path.</summary>
	public class AudioMixer : Object
	{
		readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

		/// <summary>A new mixer has only its Master group.</summary>
		public AudioMixer() : this("Master")
		{
		}

		public AudioMixer(params string[] groupPaths)
		{
			foreach (string path in groupPaths)
			{
				AudioMixerGroup group = new AudioMixerGroup();
				group.path = path;
				group.name = path.Substring(path.LastIndexOf('/') + 1);
				group.audioMixer = this;
				m_Groups.Add(group);
			}
		}

		/// <summary>The groups whose path contains subPath.</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup group in m_Groups)
			{
				if (group.path.Contains(subPath))
					found.Add(group);
			}
			return found.ToArray();
		}
	}
}
