// A plain stand-in for the Unity engine, which can't be had here: only the members that src/, the
// example and the tests call. It makes no sound and draws nothing. Engine.RunFrames does the
// player loop's part: it wakes new behaviours, moves time and playing sources on, and resumes
// coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private const float FramesPerSecond = 50f;

		private static int frames;

		private static List<Component> components = new List<Component>();

		private static List<MonoBehaviour> unwoken = new List<MonoBehaviour>();

		internal static List<Coroutine> coroutines = new List<Coroutine>();

		internal static void Add(Component component)
		{
			Engine.components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Engine.unwoken.Add(behaviour);
			}
		}

		/// <summary>
		/// Drops every object and coroutine, as loading an empty scene does. Time goes on.
		/// </summary>
		public static void NewScene()
		{
			Engine.components.Clear();
			Engine.unwoken.Clear();
			Engine.coroutines.Clear();
		}

		/// <summary>
		/// Runs frames of 0.02 s for the given time, at least one. The first frame after components
		/// were added calls Awake on each new MonoBehaviour, then Start on each.
		/// </summary>
		public static void RunFrames(float seconds)
		{
			int last = Engine.frames + Math.Max(1, (int)Math.Round(seconds * Engine.FramesPerSecond));
			while (Engine.frames < last)
			{
				Engine.frames++;
				Time.time = Engine.frames / Engine.FramesPerSecond;
				List<MonoBehaviour> woken = new List<MonoBehaviour>(Engine.unwoken);
				Engine.unwoken.Clear();
				woken.ForEach(behaviour => Engine.Call(behaviour, "Awake"));
				woken.ForEach(behaviour => Engine.Call(behaviour, "Start"));
				foreach (Component component in Engine.components)
				{
					if (component is AudioSource source && source.isPlaying)
					{
						source.time += 1f / Engine.FramesPerSecond;
						if (source.time >= source.clip.length)
						{
							source.Stop();
						}
					}
				}
				foreach (Coroutine coroutine in Engine.coroutines.ToArray())
				{
					coroutine.ResumeIfReady();
				}
			}
		}

		private static void Call(MonoBehaviour behaviour, string method)
		{
			MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null)
			{
				info.Invoke(behaviour, null);
			}
		}
	}

	public class GameObject
	{
		public string name;

		private List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			this.AddComponent<Transform>();
		}

		public Transform transform
		{
			get
			{
				return this.GetComponent<Transform>();
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			this.components.Add(component);
			Engine.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in this.components)
			{
				if (component is T found)
				{
					return found;
				}
			}
			return default(T);
		}
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get
			{
				return this.gameObject.transform;
			}
		}

		public AudioSource audio
		{
			get
			{
				return this.gameObject.GetComponent<AudioSource>();
			}
		}

		public T GetComponent<T>()
		{
			return this.gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		public bool useGUILayout = true;

		/// <summary>
		/// Runs the routine at once up to its first yield; the frames resume it from there.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(routine);
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}
	}

	public sealed class Coroutine
	{
		private IEnumerator routine;

		private bool done;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
		}

		internal void Step()
		{
			this.done = !this.routine.MoveNext();
			if (this.done)
			{
				Engine.coroutines.Remove(this);
			}
		}

		internal void ResumeIfReady()
		{
			object awaited = this.routine.Current;
			if ((awaited is WaitForSeconds wait && Time.time < wait.until) || (awaited is Coroutine other && !other.done))
			{
				return;
			}
			this.Step();
		}
	}

	public sealed class WaitForSeconds
	{
		internal float until;

		public WaitForSeconds(float seconds)
		{
			this.until = Time.time + seconds;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;

		private Transform parentTransform;

		private List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get
			{
				return this.parentTransform;
			}
			set
			{
				this.parentTransform?.children.Remove(this);
				this.parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			get
			{
				return this.parent == null ? this.localPosition : this.parent.position + this.localPosition;
			}
			set
			{
				this.localPosition = this.parent == null ? value : value - this.parent.position;
			}
		}

		public int childCount
		{
			get
			{
				return this.children.Count;
			}
		}

		public Transform GetChild(int index)
		{
			return this.children[index];
		}

		/// <summary>
		/// The first direct child with that name, or null.
		/// </summary>
		public Transform FindChild(string name)
		{
			return this.children.Find(child => child.gameObject.name == name);
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;

		public float volume = 1f;

		/// <summary>
		/// Seconds played of the clip; the frames move it on while the source plays.
		/// </summary>
		public float time;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			this.time = 0f;
			this.isPlaying = true;
		}

		public void Stop()
		{
			this.time = 0f;
			this.isPlaying = false;
		}
	}

	public sealed class AudioClip
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { length = (float)lengthSamples / frequency };
		}
	}

	public class ParticleSystem : Component
	{
		public int particleCount { get; private set; }

		public void Emit(int count)
		{
			this.particleCount += count;
		}
	}

	public struct Vector3
	{
		public float x;

		public float y;

		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get
			{
				return new Vector3(0f, 0f, 0f);
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public override string ToString()
		{
			return "(" + this.x + ", " + this.y + ", " + this.z + ")";
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		/// <summary>
		/// An int from min up to, but not including, max.
		/// </summary>
		public static int Range(int min, int max)
		{
			return Random.generator.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}
}
