// Stand-in for the Unity engine and its UI: only the members that src/ and the start call, on a
// plain in-memory world. Physics, rendering, sound and animation are not rebuilt: they keep what
// they are told. Engine, at the end, is the host's part that the real engine has no call for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		/// <summary>
		/// Clones the original's whole object with its children and components; fields that point
		/// into the original's hierarchy point into the clone's.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Copy(source, null, map).name = source.name + "(Clone)";
			foreach(Component c in map.Values.OfType<Component>()) {
				for(Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = f.GetValue(c);
						if(value is Object o && map.ContainsKey(o)) {
							f.SetValue(c, map[o]);
						} else if(value is Object[] array) {
							array = (Object[])array.Clone();
							for(int i = 0; i < array.Length; i++) {
								if(array[i] != null && map.ContainsKey(array[i])) {
									array[i] = map[array[i]];
								}
							}
							f.SetValue(c, array);
						}
					}
				}
			}
			return (T)map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			copy.SetActive(source.activeSelf);
			Transform from = source.transform, to = copy.transform;
			to.SetParent(parent);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[source] = copy;
			map[from] = to;
			foreach(Component c in source.components.Skip(1)) {
				Component clone = c.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[c] = clone;
			}
			foreach(Transform child in from) {
				Copy(child.gameObject, to, map);
			}
			return copy;
		}

		/// <summary>
		/// A GameObject goes at the end of the frame; other objects hold nothing here to free.
		/// </summary>
		public static void Destroy(Object obj) {
			if(obj is GameObject gameObject) {
				Engine.destroyed.Add(gameObject);
			}
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Objects.Add(this);
		}

		public void SetActive(bool value) {
			// Only sets the flag here. Unity also calls OnEnable or OnDisable on the object's
			// behaviours.
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			// Here Awake waits for the next Engine.Frame. Unity calls it during AddComponent on an
			// active object.
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Calls the named method, private ones too, on every component of this object.
		/// </summary>
		public void SendMessage(string methodName, object value) {
			// Here a method that no component has is skipped silently. Unity's default SendMessage
			// logs an error when nothing receives it.
			foreach(Component c in components.ToList()) {
				Engine.Call(c, methodName, value);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Renderer renderer => GetComponent<Renderer>();

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Clone() {
			return (Component)MemberwiseClone();
		}
	}

	public class MonoBehaviour : Component {
		public void Invoke(string methodName, float time) {
			Engine.invokes.Add((this, methodName, Time.time + time));
		}

		public void CancelInvoke(string methodName) {
			Engine.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName);
		}
	}

	public class Transform : Component, IEnumerable {
		List<Transform> children = new List<Transform>();
		Quaternion local = Quaternion.identity;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent { get; private set; }
		public int childCount => children.Count;

		public Quaternion localRotation { get => local; set => local = value.normalized; }

		public Quaternion rotation {
			get => parent == null ? local : parent.rotation * local;
			set => localRotation = parent == null ? value : parent.rotation.inverse * value;
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * new Vector3(0, 0, 1);

		/// <summary>
		/// Keeps the world position and rotation.
		/// </summary>
		public void SetParent(Transform newParent) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public Transform Find(string name) {
			// Matches only direct children, by exact name. Unity's Find also takes a
			// slash-separated path to deeper children.
			return children.FirstOrDefault(c => c.name == name);
		}

		public void SetAsLastSibling() {
			// A root transform has no parent here, so this throws for it. Unity also reorders root
			// objects.
			parent.children.Remove(this);
			parent.children.Add(this);
		}

		public void Rotate(Vector3 eulers) {
			localRotation = local * Quaternion.Euler(eulers);
		}

		public IEnumerator GetEnumerator() {
			return children.GetEnumerator();
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public static Vector3 zero => new Vector3(0, 0, 0);

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static float Distance(Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Turns about z, then x, then y, as the engine does.
		/// </summary>
		public static Quaternion Euler(Vector3 euler) {
			return Axis(new Vector3(0, 1, 0), euler.y) * Axis(new Vector3(1, 0, 0), euler.x) * Axis(new Vector3(0, 0, 1), euler.z);
		}

		static Quaternion Axis(Vector3 axis, float degrees) {
			float half = degrees * MathF.PI / 360f;
			Vector3 v = axis * MathF.Sin(half);
			return new Quaternion(v.x, v.y, v.z, MathF.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * q.inverse;
			return new Vector3(r.x, r.y, r.z);
		}

		internal Quaternion inverse => new Quaternion(-x, -y, -z, w);

		internal Quaternion normalized {
			get {
				float n = MathF.Sqrt(x * x + y * y + z * z + w * w);
				return new Quaternion(x / n, y / n, z / n, w / n);
			}
		}

		public Vector3 eulerAngles => new Vector3(
			Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
			Degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
			Degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

		static float Degrees(float radians) => (radians * 180f / MathF.PI + 360f) % 360f;
	}

	public static class Mathf {
		public static float Abs(float f) => Math.Abs(f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
	}

	public static class Random {
		static System.Random random = new System.Random();

		/// <summary>
		/// max is excluded.
		/// </summary>
		public static int Range(int min, int max) => random.Next(min, max);

		/// <summary>
		/// max is included.
		/// </summary>
		public static float Range(float min, float max) => min + (max - min) * random.Next(16777217) / 16777216f;
	}

	public struct Color {
		public float r, g, b, a;
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color white => new Color(1, 1, 1);

		public Color(float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		// The stand-in runs one physics step a frame.
		public static float fixedDeltaTime => smoothDeltaTime;
	}

	public enum KeyCode {
		None,
		Escape
	}

	public static class Input {
		internal static bool tap;
		internal static KeyCode released;
		public static bool simulateMouseWithTouches;

		/// <summary>
		/// Here only button 0 can report a press, and only in a frame where the host passes a tap.
		/// Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && tap;
		public static bool GetKeyUp(KeyCode key) => key == released;
	}

	public static class Application {
		public static void Quit() => Debug.Log("Application quits");
		public static void OpenURL(string url) => Debug.Log("Opening " + url);
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
			Engine.Log.Add(message.ToString());
		}
	}

	/// <summary>
	/// Held in memory.
	/// </summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, float> values = new Dictionary<string, float>();

		public static int GetInt(string key) => (int)GetFloat(key, 0);
		public static void SetInt(string key, int value) => values[key] = value;
		public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out float value) ? value : defaultValue;
		public static void SetFloat(string key, float value) => values[key] = value;
	}

	public struct Ray {
		public Vector3 origin, direction;
	}

	public struct RaycastHit {
		public Vector3 point;
	}

	/// <summary>
	/// Not rebuilt: rays hit nothing, and the host reports triggers and collisions.
	/// </summary>
	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = default;
			return false;
		}
	}

	public class Camera : Component {
		public static Camera main { get; private set; }
		public float aspect;

		public Camera() {
			// Here the last camera built becomes main. Unity gives the first enabled camera tagged
			// MainCamera.
			main = this;
		}

		/// <summary>
		/// The screen point is ignored, and the ray leaves the camera's position straight along its
		/// forward axis. Unity aims the ray through that point.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = transform.position, direction = transform.forward };
	}

	public class Collider : Component {
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;

		public Collision(Collider collider, Vector3 point) {
			this.collider = collider;
			contacts = new[] { new ContactPoint { point = point } };
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Returns a new shader for any name. Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object {
		public Color color = Color.white;
		public Shader shader;
		public Vector2 mainTextureOffset;

		public Material(Shader shader) {
			this.shader = shader;
		}

		public Material(Material source) {
			color = source.color;
			shader = source.shader;
			mainTextureOffset = source.mainTextureOffset;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) {
			if(propertyName == "_MainTex") {
				mainTextureOffset = offset;
			}
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] shared = new Material[0];
		bool own;

		/// <summary>
		/// Each renderer's own copies, made on first use.
		/// </summary>
		public Material[] materials {
			get {
				if(!own) {
					shared = shared.Select(m => new Material(m)).ToArray();
					own = true;
				}
				return shared;
			}
			set {
				shared = value;
				own = false;
			}
		}

		public Material material => materials[0];

		internal override Component Clone() {
			Renderer clone = (Renderer)base.Clone();
			clone.own = false;
			return clone;
		}
	}

	public class Texture2D : Object {
		/// <summary>
		/// Width and height are dropped here. Unity allocates a texture of that size.
		/// </summary>
		public Texture2D(int width, int height) {
		}
	}

	public class Sprite : Object {
	}

	public class AudioSource : Component {
		public bool isPlaying;
		public float pitch = 1f;

		public void Play() {
			// Here isPlaying stays true once set. In Unity it turns false when the clip ends or
			// the source stops.
			isPlaying = true;
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class Animation : Component {
		public string clip = "default";
		public string[] Playing = new string[0];
		public bool isPlaying => Playing.Length > 0;

		public void Play() {
			Play(clip);
		}

		public void Play(string name) {
			// Records the name as the only clip playing, with no check and no end. Unity's Play
			// fails for an unknown clip, and its isPlaying turns false when playback finishes.
			Playing = new[] { name };
		}

		public void Blend(string name) {
			Playing = Playing.Append(name).ToArray();
		}
	}

	/// <summary>
	/// The host's part, not the engine's: the start and the tests run frames and begin again
	/// through it.
	/// </summary>
	public static class Engine {
		public static List<GameObject> Objects = new List<GameObject>();
		public static List<string> Log = new List<string>();
		internal static List<GameObject> destroyed = new List<GameObject>();
		internal static List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

		public static void Clear() {
			Objects.Clear();
			Log.Clear();
			destroyed.Clear();
			invokes.Clear();
			started.Clear();
			PlayerPrefs.values.Clear();
			Time.time = 0;
			AudioListener.volume = 1f;
		}

		/// <summary>
		/// One frame of the given length with that frame's input.
		/// </summary>
		public static void Frame(float seconds, bool tap = false, KeyCode released = KeyCode.None) {
			Time.time += seconds;
			Time.smoothDeltaTime = seconds;
			Input.tap = tap;
			Input.released = released;

			List<MonoBehaviour> live = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			List<MonoBehaviour> fresh = live.Where(b => started.Add(b)).ToList();
			foreach(string method in new[] { "Awake", "Start", "FixedUpdate", "Update" }) {
				foreach(MonoBehaviour b in method == "Awake" || method == "Start" ? fresh : live) {
					if(b.gameObject.activeInHierarchy) {
						Call(b, method, null);
					}
				}
			}

			foreach(var due in invokes.Where(i => i.time <= Time.time).ToList()) {
				invokes.Remove(due);
				Call(due.behaviour, due.method, null);
			}

			foreach(GameObject obj in destroyed) {
				Objects.RemoveAll(o => Within(o.transform, obj.transform));
				obj.transform.SetParent(null);
			}
			destroyed.Clear();
		}

		static bool Within(Transform t, Transform root) => t != null && (t == root || Within(t.parent, root));

		internal static void Call(Component c, string method, object value) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}

	public class Image : Component {
		public Sprite sprite;
	}

	public class RawImage : Component {
		public Texture2D texture;
	}

	public class Button : Component {
		public Image image;
	}
}
