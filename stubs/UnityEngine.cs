// Stand-in for the Unity engine, which can't run here: only the members that src/, the example and
// the tests call. Objects live in the active scene; Engine.Frame runs one frame as Unity's loop does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in Engine.objects)
				if (g.activeSelf)
					foreach (Component c in g.components)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			if (activeSelf)
			{
				Engine.Call(component, "Awake");
				Engine.Call(component, "OnEnable");
			}
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T found) return found;
			return default;
		}

		public static GameObject FindGameObjectWithTag(string tag) =>
			Engine.objects.Find(g => g.activeSelf && g.tag == tag);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static float Distance(Vector3 a, Vector3 b) =>
			(float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) => (int)Math.Floor(f);
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Animator : Behaviour
	{
		public string currentState { get; private set; }
		public void Play(string stateName) => currentState = stateName;
	}

	/// <summary>Plays nothing: PlayClipAtPoint logs the clip it was given.</summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public bool loop;
		public void Play() { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Debug.Log("Sound: " + clip?.name);
	}

	public class AudioClip : Object { }

	public class Canvas : Behaviour { }

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void DeleteAll() => ints.Clear();
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		/// <summary>Keys the host holds down.</summary>
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
	}

	public static class Application
	{
		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
		public static void OpenURL(string url) => Debug.Log("Opened " + url);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	/// <summary>The engine's loop, driven by the host one frame at a time.</summary>
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public double wait;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		internal static bool inFrame;

		internal static void Call(Component component, string method) =>
			component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine routine = new Routine { owner = owner, body = body };
			routines.Add(routine);
			Step(routine);
		}

		static void Step(Routine routine)
		{
			if (routine.body.MoveNext())
				routine.wait = routine.body.Current is WaitForSeconds w ? w.seconds : 0;
			else
				routines.Remove(routine);
		}

		static List<Behaviour> Live()
		{
			List<Behaviour> live = new List<Behaviour>();
			foreach (GameObject g in objects)
				if (g.activeSelf)
					foreach (Component c in g.components)
						if (c is Behaviour b && b.enabled) live.Add(b);
			return live;
		}

		/// <summary>Calls Start once on each behaviour that has not started.</summary>
		internal static void StartAll()
		{
			foreach (Behaviour b in Live())
				if (started.Add(b)) Call(b, "Start");
		}

		/// <summary>One frame of the given seconds: Start, Update, the coroutines whose wait is over
		/// (those started in this frame wait for the next), then a scene load asked for meanwhile.</summary>
		public static void Frame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Routine[] waiting = routines.ToArray();
			inFrame = true;
			StartAll();
			foreach (Behaviour b in Live())
				if (b.gameObject.activeSelf && b.enabled) Call(b, "Update");
			foreach (Routine routine in waiting)
			{
				if (!routine.owner.gameObject.activeSelf)
					routines.Remove(routine);
				else if ((routine.wait -= Time.deltaTime) <= 0)
					Step(routine);
			}
			inFrame = false;
			SceneManager.LoadPending();
		}

		/// <summary>Destroys the objects of the scene that is unloaded, with their coroutines.</summary>
		internal static void Clear()
		{
			objects.Clear();
			routines.Clear();
			started.Clear();
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}

	public class Button : Behaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();
			public void AddListener(Action call) => listeners.Add(call);
			public void Invoke() => listeners.ForEach(call => call());
		}
	}
}

namespace UnityEngine.AI
{
	/// <summary>Moves straight toward its destination at a fixed speed each frame; no navigation mesh.</summary>
	public class NavMeshAgent : Behaviour
	{
		const float speed = 3.5f;
		Vector3 destination;
		bool hasPath, stopped;

		public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0;

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			return true;
		}

		public void Stop() => stopped = true;
		public void Resume() => stopped = false;

		void Update()
		{
			if (stopped || !hasPath) return;
			Vector3 p = transform.position;
			float left = remainingDistance, k = left <= speed * Time.deltaTime ? 1 : speed * Time.deltaTime / left;
			transform.position = new Vector3(p.x + (destination.x - p.x) * k, p.y + (destination.y - p.y) * k, p.z + (destination.z - p.z) * k);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
	}

	/// <summary>Loads a scene by destroying the active scene's objects; the host builds the new scene's
	/// objects on sceneLoaded. A scene's build index is the order in which its name was first loaded.</summary>
	public static class SceneManager
	{
		static readonly List<string> buildOrder = new List<string>();
		static Scene active;
		static string pending;
		public static event Action<string> sceneLoaded;

		public static Scene GetActiveScene() => active;

		public static void LoadScene(int buildIndex) => LoadScene(buildOrder[buildIndex]);

		/// <summary>Takes effect at once, or when the frame that asks for it is done.</summary>
		public static void LoadScene(string sceneName)
		{
			pending = sceneName;
			if (!Engine.inFrame) LoadPending();
		}

		internal static void LoadPending()
		{
			if (pending == null) return;
			string sceneName = pending;
			pending = null;
			Engine.Clear();
			if (!buildOrder.Contains(sceneName)) buildOrder.Add(sceneName);
			active = new Scene { name = sceneName, buildIndex = buildOrder.IndexOf(sceneName) };
			Debug.Log("Scene loaded: " + sceneName);
			sceneLoaded?.Invoke(sceneName);
			// The new scene's first frame starts its behaviours before the host can click.
			Engine.StartAll();
		}
	}
}
