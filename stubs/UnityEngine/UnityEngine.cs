/*
 * A plain stand-in for the Unity engine, not Unity itself: only the members that src/ and example/
 * call, written so that the game's scripts run as they would in a scene. There is no rendering,
 * no physics beyond overlapping bounds, and no sound. Engine.Frame is the player loop; the host
 * (example/) builds the scene, sets Screen, feeds Input and runs the frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		/// <summary>False for null and for an object whose scene was unloaded, as in Unity.</summary>
		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		/// <summary>Clones a GameObject with its components and children; references inside the
		/// cloned hierarchy are pointed at the clones. The clone is a root object.</summary>
		public static Object Instantiate(Object original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = ((GameObject)original).Clone(null, map);
			foreach (Object copy in map.Values)
				foreach (FieldInfo f in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.GetValue(copy) is Object o && map.TryGetValue(o, out Object mapped))
						f.SetValue(copy, mapped);
			return clone;
		}

		public static Object FindObjectOfType(Type type)
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		/// <summary>Turning an object off sends OnDisable to the live behaviours of it and its children.</summary>
		public void SetActive(bool value)
		{
			List<MonoBehaviour> live = activeInHierarchy ? Tree().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.woke && b.enabled).ToList() : null;
			activeSelf = value;
			if (!value && live != null)
				foreach (MonoBehaviour b in live)
					Engine.Send(b, "OnDisable");
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		internal IEnumerable<GameObject> Tree()
		{
			return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));
		}

		internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			map[this] = g;
			map[transform] = g.transform;
			g.transform.parent = parent;
			g.transform.localPosition = transform.localPosition;
			g.transform.localScale = transform.localScale;
			foreach (Component c in components.Where(c => c != transform))
			{
				Component copy = c.Copy();
				copy.gameObject = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in transform.children)
				child.gameObject.Clone(g.transform, map);
			return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component
	{
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>World position: the parent's position plus localPosition.</summary>
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position;
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
				position = p;
			}
		}
	}

	public class RectTransform : Transform { }
	public class CanvasRenderer : Component { }

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool woke, started;

		/// <summary>Runs the routine to its first yield; the player loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double wakeAt;
		internal bool endOfFrame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		/// <summary>Stand-in only: the sprite size the scene gives this renderer.</summary>
		public Vector2 size;
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : new Vector2(0, 0); }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D { }

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		/// <summary>Stand-in only: the state last asked for by Play.</summary>
		public string state { get; private set; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; }
		public static Camera main { get { return FindObjectOfType(typeof(Camera)) as Camera; } }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Repeat(float t, float length) { return Math.Clamp(t - MathF.Floor(t / length) * length, 0f, length); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		/// <summary>The maximum is excluded; min comes back when both are equal.</summary>
		public static int Range(int min, int max) { return min >= max ? min : random.Next(min, max); }
	}

	public enum KeyCode { LeftArrow, RightArrow, Escape }

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspectorAttribute : Attribute { }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		/// <summary>Stand-in only: set by Quit, so the host stops.</summary>
		public static bool quitAsked { get; internal set; }
		public static void Quit() { quitAsked = true; }
	}

	public static class Time
	{
		public static float time { get { return (float)Engine.clock; } }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Screen
	{
		public static int width { get; set; } = 600;
		public static int height { get; set; } = 1000;
	}

	public static class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool tapped;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }

		/// <summary>Stand-in only: the key goes down and up in the next frame.</summary>
		public static void Press(KeyCode key) { keys.Add(key); }

		/// <summary>Stand-in only: a tap at that screen point in the next frame.</summary>
		public static void Tap(float x, float y)
		{
			tapped = true;
			mousePosition = new Vector3(x, y, 0);
		}

		internal static void Clear()
		{
			keys.Clear();
			tapped = false;
		}
	}

	/// <summary>Kept in a small file beside the program, so values last from one run to the next.</summary>
	public static class PlayerPrefs
	{
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values()
		{
			if (values == null)
				values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
			return values;
		}

		static void Save() { File.WriteAllLines(file, Values().Select(p => p.Key + "=" + p.Value)); }
		public static int GetInt(string key) { return Values().TryGetValue(key, out int v) ? v : 0; }
		public static bool HasKey(string key) { return Values().ContainsKey(key); }

		public static void SetInt(string key, int value)
		{
			Values()[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values().Clear();
			Save();
		}
	}

	public static class Resources
	{
		/// <summary>An object named after the file when Resources/path.png lies beside the program, else null.</summary>
		public static T Load<T>(string path) where T : Object, new()
		{
			return File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
		}
	}

	/// <summary>Stand-in only: the player loop, run by the host one frame at a time.</summary>
	public static class Engine
	{
		const float frameTime = 0.02f;
		internal static double clock;
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Unloads the scene: every object is gone, time and input start again.</summary>
		public static void Reset()
		{
			foreach (GameObject g in GameObject.all)
			{
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
			GameObject.all.Clear();
			coroutines.Clear();
			touching.Clear();
			Input.Clear();
			clock = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			Application.quitAsked = false;
		}

		/// <summary>One frame of 0.02 s game time.</summary>
		public static void Frame()
		{
			foreach (MonoBehaviour b in Live().Where(b => !b.woke))
			{
				Fill(b);
				b.woke = true;
				Send(b, "Awake");
			}
			foreach (MonoBehaviour b in Live().Where(b => b.woke && b.enabled && !b.started))
			{
				b.started = true;
				Send(b, "Start");
			}
			Time.deltaTime = frameTime * Time.timeScale;
			if (Time.timeScale > 0)
			{
				SendAll("FixedUpdate");
				Contacts();
			}
			clock += Time.deltaTime;
			SendAll("Update");
			foreach (Coroutine c in coroutines.Where(c => !c.endOfFrame && clock >= c.wakeAt - 1e-6).ToList())
				Step(c);
			SendAll("OnGUI");
			foreach (Coroutine c in coroutines.Where(c => c.endOfFrame).ToList())
				Step(c);
			Input.Clear();
		}

		static List<MonoBehaviour> Live()
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour b in Live().Where(b => b.enabled && b.started))
				Send(b, message);
		}

		/// <summary>Resumes a coroutine and notes what it waits for; one whose object is off stops.</summary>
		internal static void Step(Coroutine c)
		{
			if (!c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext())
			{
				coroutines.Remove(c);
				return;
			}
			c.endOfFrame = c.routine.Current is WaitForEndOfFrame;
			c.wakeAt = c.routine.Current is WaitForSeconds w ? clock + w.seconds : 0;
		}

		/// <summary>Calls the named message on the behaviour when its class has it, private ones included.</summary>
		internal static void Send(MonoBehaviour b, string message, object argument = null)
		{
			if (!methods.TryGetValue((b.GetType(), message), out MethodInfo m))
				methods[(b.GetType(), message)] = m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>Colliders whose renderer bounds begin to overlap get a trigger message when either is a
		/// trigger, else a collision message, on both objects' behaviours.</summary>
		static void Contacts()
		{
			List<Collider2D> colliders = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (!Overlap(a.GetComponent<Renderer>().bounds, b.GetComponent<Renderer>().bounds))
						continue;
					now.Add((a, b));
					if (touching.Contains((a, b)))
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
						Send(m, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D { gameObject = b.gameObject });
					foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
						Send(m, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D { gameObject = a.gameObject });
				}
			touching = now;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return Math.Abs(a.center.x - b.center.x) * 2 < a.size.x + b.size.x && Math.Abs(a.center.y - b.center.y) * 2 < a.size.y + b.size.y;
		}

		/// <summary>Fills serialized fields as Unity's loader does: a null public List or array becomes empty, a
		/// null serializable class field a new instance, recursing into serializable classes.</summary>
		static void Fill(object o)
		{
			foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (v == null)
				{
					if (t.IsArray)
						v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || Serializable(t) && t.GetConstructor(Type.EmptyTypes) != null)
						v = Activator.CreateInstance(t);
					f.SetValue(o, v);
				}
				if (v is IList list)
				{
					foreach (object e in list)
						if (e != null && Serializable(e.GetType()))
							Fill(e);
				}
				else if (v != null && Serializable(t))
					Fill(v);
			}
		}

		static bool Serializable(Type t)
		{
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text { get; set; } = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite { get; set; }
	}

	public class Slider : Behaviour
	{
		public float value { get; set; }
	}

	public class Toggle : Behaviour
	{
		public bool isOn { get; set; }
	}
}
