// Stand-in for the Unity engine (4.x API): only the members that the game's scripts call, doing
// their plain work, and a small Engine class that plays the engine's own part of running scripts
// frame by frame. No rendering, physics, sound output or real animation; a host builds the
// scenes, feeds the input and shows what the scripts drew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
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

		public override string ToString()
		{
			return string.Format("({0:0.###}, {1:0.###}, {2:0.###})", x, y, z);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}

		public override string ToString()
		{
			return string.Format("{0:0.#},{1:0.#} {2:0.#}x{3:0.#}", x, y, width, height);
		}
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public enum KeyCode
	{
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public static class Input
	{
		// Set by the host for each frame: the touches of this frame and the keys held down.
		public static Touch[] touches = new Touch[0];
		public static List<KeyCode> held = new List<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}
	}

	public static class Application
	{
		// Takes effect at the end of the frame, as in the engine.
		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}
	}

	public class Texture
	{
		public string name;
	}

	public class AudioClip
	{
		public string name;
	}

	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class GUI
	{
		private static GUISkin current;
		private static GUISkin fallback = new GUISkin();

		// A null skin falls back to the default one.
		public static GUISkin skin
		{
			get { return current ?? fallback; }
			set { current = value; }
		}

		public static void Label(Rect position, string text)
		{
			Engine.drawn.Add(("label", position, text));
		}

		public static void Box(Rect position, string text)
		{
			Engine.drawn.Add(("box", position, text));
		}

		// True when the host's click for this frame falls inside the button.
		public static bool Button(Rect position, string text)
		{
			Engine.drawn.Add(("button", position, text));
			return Engine.click.HasValue && position.Contains(Engine.click.Value);
		}

		public static bool Button(Rect position, Texture image)
		{
			return Button(position, image.name);
		}
	}

	public class GameObject
	{
		public string name;
		public Transform transform;
		public List<Component> components = new List<Component>();

		// A new object belongs to the scene being built.
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public static GameObject Find(string name)
		{
			return Engine.scene.Find(o => o.name == name);
		}
	}

	public class Component
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public AudioSource audio
		{
			get { return (AudioSource)GetComponent(typeof(AudioSource)); }
		}

		public Renderer renderer
		{
			get { return (Renderer)GetComponent(typeof(Renderer)); }
		}

		public Component GetComponent(Type type)
		{
			return gameObject.components.Find(c => type.IsInstanceOfType(c));
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(routine);
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public void Translate(float x, float y, float z)
		{
			position = new Vector3(position.x + x, position.y + y, position.z + z);
		}
	}

	public class Renderer : Component
	{
		public Bounds bounds;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;

		// Nothing is heard: the clip's name is kept for the host.
		public void Play()
		{
			Engine.played.Add(clip.name);
		}
	}

	// An orthographic camera: the screen spans 2 * orthographicSize world units in height.
	public class Camera : Component
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get { return Engine.scene.SelectMany(o => o.components).OfType<Camera>().FirstOrDefault(); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			float unitsPerPixel = 2 * orthographicSize / Screen.height;
			return new Vector3(transform.position.x + (point.x - Screen.width / 2f) * unitsPerPixel,
			                   transform.position.y + (point.y - Screen.height / 2f) * unitsPerPixel,
			                   transform.position.z + point.z);
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}

	// No clips or transitions: a bool parameter set true moves the animator to the state that its
	// controller maps to that parameter, and the state stays until the next such move.
	public class Animator : Component
	{
		public Dictionary<string, string> controller = new Dictionary<string, string>();
		public string state = "";
		private Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
			if (value && controller.ContainsKey(name))
				state = controller[name];
		}

		public bool GetBool(string name)
		{
			return parameters.ContainsKey(name) && parameters[name];
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { nameHash = StringToHash(state) };
		}

		public static int StringToHash(string name)
		{
			int hash = 0;
			foreach (char c in name)
				hash = hash * 31 + c;
			return hash;
		}
	}

	// The engine's own part: the scene's objects, the frame loop and the coroutines. Each frame
	// runs Start once before a script's first Update, then Update, then the coroutines whose wait
	// has passed, then OnGUI; a level asked for during the frame is loaded at its end.
	public static class Engine
	{
		public static List<GameObject> scene = new List<GameObject>();
		public static Action<string> build;
		public static string pendingLevel;
		public static double time;

		public static Vector2? click;
		public static List<(string kind, Rect rect, string text)> drawn = new List<(string kind, Rect rect, string text)>();
		public static List<string> played = new List<string>();
		public static List<string> loaded = new List<string>();

		private class Routine
		{
			public IEnumerator body;
			public double wake;
		}

		private static List<Routine> routines = new List<Routine>();
		private static List<MonoBehaviour> started = new List<MonoBehaviour>();

		// Drops the scene's objects and coroutines and has the host build the named scene anew;
		// statics stay.
		public static void LoadLevel(string name)
		{
			scene.Clear();
			routines.Clear();
			started.Clear();
			drawn.Clear();
			loaded.Add(name);
			build(name);
		}

		public static void Frame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			time += Time.deltaTime;

			List<MonoBehaviour> scripts = scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour script in scripts.Except(started).ToList())
			{
				started.Add(script);
				Call(script, "Start");
			}
			foreach (MonoBehaviour script in scripts)
				Call(script, "Update");
			foreach (Routine routine in routines.Where(r => r.wake <= time).ToList())
				Step(routine);
			drawn.Clear();
			foreach (MonoBehaviour script in scripts)
				Call(script, "OnGUI");

			if (pendingLevel != null)
			{
				string name = pendingLevel;
				pendingLevel = null;
				LoadLevel(name);
			}
		}

		// Runs the coroutine at once up to its first wait, as the engine does.
		public static void StartCoroutine(IEnumerator body)
		{
			Routine routine = new Routine { body = body };
			routines.Add(routine);
			Step(routine);
		}

		private static void Step(Routine routine)
		{
			if (!routine.body.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.body.Current as WaitForSeconds;
			routine.wake = time + (wait == null ? 0 : wait.seconds);
		}

		// The scripts' messages are called by name, as the engine does.
		private static void Call(MonoBehaviour script, string message)
		{
			System.Reflection.MethodInfo method = script.GetType().GetMethod(message, Type.EmptyTypes);
			if (method != null)
				method.Invoke(script, null);
		}
	}
}
