// Stand-in for the game engine (UnityEngine): scene objects, components, the frame loop, coroutines,
// invokes, scene loading and PlayerPrefs, with only the members the scripts call. Rendering, audio,
// physics and animation are not rebuilt: the values set are kept, nothing more. Members marked
// "host-only" are for the example and the tests, which do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static float Distance(Vector3 a, Vector3 b) { Vector3 d = a - b; return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;
		public static Quaternion identity => new Quaternion();
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1, 1);
		public static Color green => new Color(0, 1, 0, 1);
		public static Color red => new Color(1, 0, 0, 1);
		public static Color gray => new Color(.5f, .5f, .5f, 1);
		public static Color Lerp(Color x, Color y, float t)
		{
			t = Math.Clamp(t, 0, 1);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) => (int)Math.Floor(f);
	}

	public static class Random
	{
		static System.Random rnd = new System.Random();
		public static int Range(int min, int max) => rnd.Next(min, max);
		static float Unit() => (float)rnd.NextDouble() * 1.14f - .57f;
		/// <summary>
		/// Each coordinate is drawn on its own from one fixed interval, so the point lies in a
		/// cube, unlike Unity, which returns a point inside the sphere of radius 1.
		/// </summary>
		public static Vector3 insideUnitSphere => new Vector3(Unit(), Unit(), Unit());
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class RenderSettings
	{
		public static float fogEndDistance;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static int GetInt(string key) => prefs.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static string GetString(string key) => prefs.TryGetValue(key, out object v) && v is string s ? s : "";
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		/// <summary>
		/// Does nothing in this stub, so prefs live only in memory; Unity writes them to disk.
		/// </summary>
		public static void Save() { }
		public static void DeleteAll() => prefs.Clear();
	}

	public static class Resources
	{
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		/// <summary>
		/// An unknown name throws KeyNotFoundException in this stub, unlike Unity, which returns
		/// null.
		/// </summary>
		public static GameObject Load(string name) => prefabs[name];
		public static void UnloadUnusedAssets() { }
		// host-only: takes a built object out of the scene and keeps it as the prefab of its name.
		public static void Register(GameObject prefab)
		{
			prefab.Leave(false);
			prefabs[prefab.name] = prefab;
		}
	}

	public class ExecuteInEditMode : Attribute { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
		public void AddField(string name, int value) => AddField(name, value.ToString());
	}

	// Posts the form over real HTTP and is done when the answer is in. The environment variable
	// GAME_SERVER (host:port) points the host game-server.example at the friends server stand-in.
	public class WWW
	{
		static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text = "", error;
		/// <summary>
		/// The request completes inside the constructor and blocks the frame, unlike Unity's WWW,
		/// which downloads in the background while the coroutine waits on it.
		/// </summary>
		public WWW(string url, WWWForm form)
		{
			string host = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (!string.IsNullOrEmpty(host)) url = url.Replace("game-server.example", host);
			try
			{
				HttpResponseMessage answer = http.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
				text = new StreamReader(answer.Content.ReadAsStream()).ReadToEnd();
				if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
		}
	}

	public class Object
	{
		string objectName;
		internal bool destroyed;
		public virtual string name { get => objectName; set => objectName = value; }
		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Takes effect at once and sends no OnDestroy, unlike Unity, which destroys after the
		/// current Update loop and calls OnDestroy; a destroyed component also stays in its
		/// object's component list.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is GameObject g)
			{
				g.transform.parent = null;
				g.Leave(true);
			}
			else if (o) o.destroyed = true;
		}

		// Copies the whole hierarchy; references inside it point at the copies.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original as GameObject, null, map);
			foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(c);
						if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
						if (v is Array a)
						{
							a = (Array)a.Clone();
							for (int i = 0; i < a.Length; i++)
								if (a.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) a.SetValue(m, i);
							f.SetValue(c, a);
						}
					}
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Application.Wake(copy);
			return copy as T;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localEulerAngles = source.transform.localEulerAngles;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				var k = (Component)c.MemberwiseClone();
				k.gameObject = copy;
				if (k is MonoBehaviour b) b.awoken = b.started = false;
				copy.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool inScene = true;
		internal bool active = true;

		public GameObject(string name = "GameObject", params Type[] types)
		{
			this.name = name;
			transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Application.objects.Add(this);
			foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// No OnEnable or OnDisable is sent in this stub, unlike Unity; turning an object on only
		/// runs an Awake that is still due.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
			if (value) Application.Wake(this);
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (!Application.loading) Application.Wake(this);
			return c;
		}

		internal void Leave(bool destroy)
		{
			inScene = false;
			destroyed |= destroy;
			Application.objects.Remove(this);
			foreach (Transform child in transform.children) child.gameObject.Leave(destroy);
		}

		static IEnumerable<GameObject> Active => Application.objects.Where(o => o.activeInHierarchy);
		public static GameObject Find(string name) => Active.FirstOrDefault(o => o.name == name);
		/// <summary>
		/// Any tag string is accepted: a tag that is not defined gives null here, or an empty array
		/// from the plural search, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(o => o.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(o => o.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localEulerAngles, localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}
		public Vector3 position
		{
			// Adds only the parent's position and ignores its rotation and scale, unlike Unity,
			// which applies the whole parent transform.
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}
		public Vector3 eulerAngles
		{
			get => parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
			set => localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles;
		}
		public Quaternion rotation { get => new Quaternion { eulerAngles = eulerAngles }; set => eulerAngles = value.eulerAngles; }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			// Sets only the turn about the vertical axis, unlike Unity, which also tilts toward
			// the target.
			eulerAngles = new Vector3(0, (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
		}
	}

	public class RectTransform : Transform { }

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public static void print(object message) => Debug.Log(message);

		public void StartCoroutine(IEnumerator routine) => StartRoutine(routine, null);
		public void StartCoroutine(string methodName, object value) =>
			StartRoutine((IEnumerator)Application.Call(this, methodName, value), methodName);
		void StartRoutine(IEnumerator routine, string name)
		{
			var t = new Application.Timer { owner = this, routine = routine, name = name };
			Application.timers.Add(t);
			Application.Resume(t);
		}
		public void StopCoroutine(string methodName) => Application.timers.RemoveAll(t => t.owner == this && t.name == methodName);
		public void InvokeRepeating(string method, float time, float repeatRate) =>
			Application.timers.Add(new Application.Timer { owner = this, method = method, at = Application.clock + time, rate = repeatRate, frame = Application.frame });
		public void CancelInvoke(string method = null) =>
			Application.timers.RemoveAll(t => t.owner == this && t.method != null && (method == null || t.method == method));
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = .3f, farClipPlane = 1000;
	}

	public class AudioClip : Object { }
	public class Texture : Object { }
	public class GUISkin : Object { }
	public class GUITexture : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		/// <summary>
		/// Only records the clip; Unity plays it and leaves the clip field unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip clip) => this.clip = clip;
	}

	public static class Application
	{
		internal class Timer
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public string method, name;
			public double at;
			public float rate;
			public int frame;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Timer> timers = new List<Timer>();
		internal static bool loading;
		internal static double clock;
		internal static int frame;
		static List<Action> nextFrame = new List<Action>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pending;

		// host-only: every exception a script threw; each is logged and the frame goes on.
		public static List<Exception> Errors = new List<Exception>();

		public static void LoadLevel(string name) => pending = name;

		// host-only: what Application.LoadLevel(name) builds.
		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// host-only: one frame of deltaTime seconds.
		public static void Step(float deltaTime)
		{
			frame++;
			List<Action> calls = nextFrame;
			nextFrame = new List<Action>();
			if (pending != null) Load();
			Time.deltaTime = deltaTime;
			clock += deltaTime;
			Time.time = (float)clock;
			foreach (Action a in calls) a();
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour b in live)
				if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in live)
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
			foreach (Timer t in timers.ToArray())
			{
				if (!t.owner) timers.Remove(t);
				else if (t.frame < frame && clock >= t.at - 1e-6 && t.owner.gameObject.activeInHierarchy && timers.Contains(t))
				{
					if (t.method == null) Resume(t);
					else
					{
						t.at += t.rate;
						Call(t.owner, t.method);
					}
				}
			}
		}

		// host-only: an empty engine, as at the program's start: no scene, no pending calls, no prefs.
		public static void Reset()
		{
			objects.Clear();
			timers.Clear();
			nextFrame.Clear();
			Errors.Clear();
			pending = null;
			PlayerPrefs.DeleteAll();
		}

		// host-only: the app gains (true) or loses (false) the focus.
		public static void SendFocus(bool focus) => Send("OnApplicationFocus", focus);

		static void Load()
		{
			string name = pending;
			pending = null;
			foreach (GameObject o in objects) o.destroyed = true;
			objects.Clear();
			timers.Clear();
			loading = true;
			try { scenes[name](); }
			finally { loading = false; }
			foreach (GameObject o in objects.ToArray()) Wake(o);
		}

		static List<MonoBehaviour> Behaviours() =>
			objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

		internal static void NextFrame(Action a) => nextFrame.Add(a);

		// Sends a message by name to every active MonoBehaviour.
		internal static void Send(string method, params object[] args)
		{
			foreach (MonoBehaviour b in Behaviours()) Call(b, method, args);
		}

		internal static void Wake(GameObject o)
		{
			if (!o.inScene || !o.activeInHierarchy) return;
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
				if (!b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
			foreach (Transform child in o.transform.children.ToArray()) Wake(child.gameObject);
		}

		internal static void Resume(Timer t)
		{
			try
			{
				if (!t.routine.MoveNext())
				{
					timers.Remove(t);
					return;
				}
			}
			catch (Exception e)
			{
				Log(e);
				timers.Remove(t);
				return;
			}
			t.frame = frame;
			t.at = clock + (t.routine.Current is WaitForSeconds w ? w.seconds : 0);
		}

		// Calls a method of that name, private ones too, and logs what it throws.
		internal static object Call(object target, string method, params object[] args)
		{
			Type type = target.GetType();
			if (!methods.TryGetValue((type, method), out MethodInfo m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method);
				methods[(type, method)] = m;
			}
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Log(e.InnerException); }
			return null;
		}

		static void Log(Exception e)
		{
			Errors.Add(e);
			Console.WriteLine("Exception: " + e);
		}
	}
}
