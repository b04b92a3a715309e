// Stand-in for the engine's animation (UnityEngine.Animator, AnimatorStateInfo, the legacy Animation
// component, AnimationClip, AnimationEvent, RuntimeAnimatorController): no poses are computed. A state
// is a name with a length, a tag, a loop flag, events and an optional next state; its time advances in
// scaled time each frame and its events are sent to the object's scripts as messages.
// The host builds the assets: a RuntimeAnimatorController with AddState(...) (the first state is the
// default one) and AnimationClip objects (length, loop, AddEvent) for the legacy component.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum HumanBodyBones
	{
		Hips = 0
	}

	/// <summary>
	/// An event on a controller state or a clip: when the state's time passes `time`, the animator
	/// sends `functionName` with `parameter` (an int, float, string or null) to its GameObject.
	/// `time` is in seconds, or a fraction of the length when `normalized` is set.
	/// </summary>
	public class AnimationEvent
	{
		public float time;
		public bool normalized;
		public string functionName;
		public object parameter;

		public AnimationEvent()
		{
		}

		public AnimationEvent(float time, string functionName, object parameter = null, bool normalized = false)
		{
			this.time = time;
			this.functionName = functionName;
			this.parameter = parameter;
			this.normalized = normalized;
		}

		internal float NormalizedTime(float length)
		{
			if (normalized)
				return time;
			return length > 0f ? time / length : 0f;
		}

		/// <summary>
		/// Sends the events whose normalized time falls in [from, to) (also at `to` when closeEnd),
		/// once per cycle for a looping state. Stops as soon as stillCurrent() turns false, i.e. a
		/// receiver played, stopped or disabled the animation.
		/// </summary>
		internal static void Fire(Component owner, List<AnimationEvent> events, float length, bool loop,
			float from, float to, bool closeEnd, Func<bool> stillCurrent)
		{
			if (events == null || events.Count == 0 || to < from)
				return;

			List<AnimationEvent> sorted = new List<AnimationEvent>(events);
			sorted.Sort((a, b) => a.NormalizedTime(length).CompareTo(b.NormalizedTime(length)));

			int firstCycle = loop ? (int)Math.Floor(from) : 0;
			int lastCycle = loop ? (int)Math.Floor(to) : 0;
			for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
			{
				foreach (AnimationEvent e in sorted)
				{
					float t = cycle + e.NormalizedTime(length);
					if (t < from || t > to || (t == to && !closeEnd))
						continue;

					owner.gameObject.SendMessage(e.functionName, e.parameter, SendMessageOptions.DontRequireReceiver);
					if (!stillCurrent())
						return;
				}
			}
		}
	}

	/// <summary>A controller state, filled by the host.</summary>
	public class AnimatorState
	{
		public string name;
		/// <summary>Animator.StringToHash(name); the host may set another hash for a state known by hash only.</summary>
		public int nameHash;
		public float length = 1f;
		public bool loop;
		public string tag;
		/// <summary>State entered when a non-looping state reaches its end (null: stay).</summary>
		public string next;
		public readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public AnimatorState AddEvent(AnimationEvent e)
		{
			events.Add(e);
			return this;
		}

		internal int fullPathHash
		{
			get { return name != null ? Animator.StringToHash("Base Layer." + name) : nameHash; }
		}

		internal bool Matches(int hash)
		{
			return hash == nameHash || hash == fullPathHash;
		}
	}

	/// <summary>The animator's controller asset: its states (the first one is the default state).</summary>
	public class RuntimeAnimatorController : Object
	{
		public readonly List<AnimatorState> states = new List<AnimatorState>();

		public AnimatorState AddState(string name, float length = 1f, bool loop = false, string tag = null, string next = null)
		{
			AnimatorState state = new AnimatorState
			{
				name = name,
				nameHash = Animator.StringToHash(name),
				length = length,
				loop = loop,
				tag = tag,
				next = next
			};
			states.Add(state);
			return state;
		}

		internal AnimatorState Find(int hash)
		{
			foreach (AnimatorState state in states)
			{
				if (state.Matches(hash))
					return state;
			}
			return null;
		}
	}

	public struct AnimatorStateInfo
	{
		int m_FullPathHash;
		int m_ShortNameHash;
		int m_TagHash;
		float m_NormalizedTime;
		float m_Length;

		internal AnimatorStateInfo(AnimatorState state, float normalizedTime)
		{
			m_FullPathHash = state.fullPathHash;
			m_ShortNameHash = state.nameHash;
			m_TagHash = Animator.StringToHash(state.tag ?? "");
			m_NormalizedTime = normalizedTime;
			m_Length = state.length;
		}

		public int fullPathHash { get { return m_FullPathHash; } }
		public int tagHash { get { return m_TagHash; } }
		/// <summary>Integer part: completed cycles; fractional part: progress in the current one.</summary>
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }

		/// <summary>True for the state's short name or its "Base Layer." path.</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_FullPathHash || hash == m_ShortNameHash;
		}

	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController m_Controller;
		AnimatorState m_State;
		float m_Time;
		int m_Version;
		Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				m_State = null;
			}
		}

		/// <summary>CRC-32 of the name's UTF-8 bytes, as the engine hashes state, tag and parameter names.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			m_Floats[id] = value;
		}

		public float GetFloat(int id)
		{
			float value;
			return m_Floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetBool(int id, bool value)
		{
			m_Bools[id] = value;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Enter(FindState(stateName), normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Enter(FindState(stateNameHash), normalizedTime);
		}

		/// <summary>The blend is not modelled: the state becomes current at once.</summary>
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1,
			float normalizedTimeOffset = float.NegativeInfinity)
		{
			Enter(FindState(stateHashName), normalizedTimeOffset);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureState();
			return new AnimatorStateInfo(m_State, m_Time);
		}

		/// <summary>The first child transform (at any depth) whose name ends with the bone's name; the
		/// animator's own transform when there is none.</summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			string bone = humanBoneId.ToString();
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				if (t != transform && t.name.EndsWith(bone, StringComparison.OrdinalIgnoreCase))
					return t;
			}
			return transform;
		}

		AnimatorState FindState(string name)
		{
			AnimatorState state = m_Controller != null ? m_Controller.Find(StringToHash(name)) : null;
			return state ?? new AnimatorState { name = name, nameHash = StringToHash(name) };
		}

		AnimatorState FindState(int hash)
		{
			AnimatorState state = m_Controller != null ? m_Controller.Find(hash) : null;
			return state ?? new AnimatorState { nameHash = hash };
		}

		void EnsureState()
		{
			if (m_State != null)
				return;
			if (m_Controller != null && m_Controller.states.Count > 0)
				m_State = m_Controller.states[0];
			else
				m_State = new AnimatorState { name = "", nameHash = 0 };
			m_Time = 0f;
		}

		/// <summary>Without a time (negative infinity) the current state keeps running and another
		/// state starts from 0, as in the engine.</summary>
		void Enter(AnimatorState state, float normalizedTime)
		{
			EnsureState();
			bool same = m_State == state || m_State.Matches(state.nameHash);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (same)
					return;
				normalizedTime = 0f;
			}
			m_State = state;
			m_Time = normalizedTime;
			m_Version++;
		}

		internal override void EngineTick(float deltaTime)
		{
			EnsureState();
			if (deltaTime <= 0f)
				return;

			AnimatorState state = m_State;
			int version = m_Version;
			float from = m_Time;
			float to = state.length > 0f ? from + deltaTime / state.length : Math.Max(from, 1f);
			bool ends = !state.loop && state.next != null && to >= 1f;
			m_Time = to;

			AnimationEvent.Fire(this, state.events, state.length, state.loop, from, ends ? 1f : to, ends,
				() => m_Version == version && IsAlive(this) && isActiveAndEnabled);

			if (ends && m_Version == version)
				Enter(FindState(state.next), 0f);
		}
	}

	/// <summary>A clip for the legacy Animation component: its length in seconds, loop flag and events.</summary>
	public class AnimationClip : Object
	{
		public float length = 1f;
		public bool loop;
		public readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}
	}

	/// <summary>Legacy animation: plays its clip (1 s without one) and is playing until the clip's time is over.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;

		bool m_Playing;
		float m_Time;
		int m_Version;

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		/// <summary>Starts the clip from its beginning; a clip already playing is not rewound.</summary>
		public bool Play()
		{
			if (!m_Playing)
			{
				m_Playing = true;
				m_Time = 0f;
				m_Version++;
			}
			return true;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
			m_Version++;
		}

		internal override void EngineTick(float deltaTime)
		{
			if (!m_Playing || deltaTime <= 0f)
				return;

			float length = clip != null ? clip.length : 1f;
			bool loop = clip != null && clip.loop;
			int version = m_Version;
			float from = m_Time;
			m_Time += deltaTime;
			bool ends = !loop && m_Time >= length;

			if (clip != null && length > 0f)
			{
				AnimationEvent.Fire(this, clip.events, length, loop, from / length, ends ? 1f : m_Time / length, ends,
					() => m_Version == version && IsAlive(this) && isActiveAndEnabled);
			}

			if (ends && m_Version == version)
			{
				m_Playing = false;
				m_Time = 0f;
			}
		}
	}
}
