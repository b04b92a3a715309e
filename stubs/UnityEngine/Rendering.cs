// Stand-in for the engine's rendering (renderers, materials, particle systems, lights, gizmos): nothing
// is drawn. Renderers keep their enabled flag and materials, a particle system knows whether it plays
// and keeps its main-module values, gizmo calls do nothing.
namespace UnityEngine
{
	public class Material : Object
	{
		public Material()
		{
		}
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;

		/// <summary>A copy of the material slots; assigning replaces them all.</summary>
		public Material[] materials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		bool m_Playing;
		float m_StartSizeX = 1f;

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		/// <summary>Plays from the start; the system keeps playing until Stop.</summary>
		public void Play()
		{
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		/// <summary>A view of the system's main settings: writes go to the system even through a copy.</summary>
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public MinMaxCurve startSizeX
			{
				get { return m_System.m_StartSizeX; }
				set { m_System.m_StartSizeX = value.constant; }
			}
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}
	}

	public class Light : Behaviour
	{
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		internal static void ResetState()
		{
			color = Color.white;
		}
	}
}
