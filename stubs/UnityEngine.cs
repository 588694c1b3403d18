// Stand-in for the Unity engine, which can't run here and is not rebuilt: only the members that the
// race scripts, the example and the tests call, written from those callers. Engine.Step runs one
// frame as the scripts rely on: OnEnable and Start, triggers, Update, time, Invoke and coroutines,
// OnGUI. Nothing is drawn, loaded or opened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		private string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>
		/// Only a null reference is false here, whereas Unity also treats destroyed objects as
		/// false.
		/// </summary>
		public static implicit operator bool (Object thing) {
			return thing != null;
		}

		public static Object FindObjectOfType (Type type) {
			return FindObjectsOfType (type).FirstOrDefault ();
		}

		public static Object[] FindObjectsOfType (Type type) {
			var found = Engine.Components ().Where (type.IsInstanceOfType).ToArray ();
			var array = (Object[]) Array.CreateInstance (type, found.Length);
			Array.Copy (found, array, found.Length);
			return array;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }

		public Component GetComponent (string type) {
			return gameObject.GetComponent (type);
		}
	}

	public class Behaviour : Component {
		private bool on = true;
		internal bool started;

		public bool enabled {
			get { return on; }
			set {
				var turnedOn = value && !on;
				on = value;
				if (turnedOn && started) {
					Engine.Send (this, "OnEnable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		public void StartCoroutine (IEnumerator routine) {
			Engine.Resume (new Engine.Routine { body = routine });
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate) {
			Engine.invokes.Add (new Engine.Invoke { owner = this, method = methodName, due = Engine.now + time, rate = repeatRate });
		}

		public void CancelInvoke (string methodName) {
			Engine.invokes.RemoveAll (invoke => invoke.owner == this && invoke.method == methodName);
		}

		public bool IsInvoking (string methodName) {
			return Engine.invokes.Exists (invoke => invoke.owner == this && invoke.method == methodName);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		private bool active = true;
		public string tag;
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		/// <summary>
		/// Reads only the object's own flag, as there are no parents here; Unity also needs every
		/// parent to be active.
		/// </summary>
		public bool activeInHierarchy { get { return active; } }
		public GUIText guiText { get { return components.OfType<GUIText> ().FirstOrDefault (); } }
		public Rigidbody rigidbody { get { return components.OfType<Rigidbody> ().FirstOrDefault (); } }

		public void SetActive (bool value) {
			active = value;
		}

		public T AddComponent<T> () where T : Component, new () {
			var component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public Component GetComponent (string type) {
			return components.FirstOrDefault (component => component.GetType ().Name == type);
		}

		public static GameObject Find (string name) {
			return Engine.objects.FirstOrDefault (thing => thing.active && thing.name == name);
		}

		public static GameObject FindWithTag (string tag) {
			return FindGameObjectsWithTag (tag).FirstOrDefault ();
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.objects.Where (thing => thing.active && thing.tag == tag).ToArray ();
		}
	}

	public class Transform : Component {
		public Vector3 position;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static float Distance (Vector3 a, Vector3 b) {
			return (float) Math.Sqrt ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		}
	}

	public class Rigidbody : Component {
	}

	public class Collider : Component {
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return gameObject.rigidbody; } }
	}

	public class SphereCollider : Collider {
		public float radius;
	}

	public class GUIText : Component {
		public string text = "";
	}

	public class Renderer : Component {
		public Material[] sharedMaterials;
	}

	public class Material : Object {
		private Dictionary<string, Texture> textures = new Dictionary<string, Texture> ();

		public bool HasProperty (string propertyName) {
			return textures.ContainsKey (propertyName);
		}

		public void SetTexture (string propertyName, Texture texture) {
			textures[propertyName] = texture;
		}

		public Texture GetTexture (string propertyName) {
			// An unset property throws KeyNotFoundException here, whereas Unity logs an error and
			// returns null.
			return textures[propertyName];
		}
	}

	public class Texture : Object {
	}

	public class Cubemap : Texture {
	}

	public class GUISkin : Object {
	}

	// Where a button would be drawn; nothing is drawn here.
	public struct Rect {
		/// <summary>
		/// The arguments are dropped, so this Rect holds no position or size, unlike Unity's.
		/// </summary>
		public Rect (float x, float y, float width, float height) {
		}
	}

	public static class GUI {
		public static GUISkin skin;

		/// <summary>
		/// Draws nothing. It records the label and returns true only in the frame Engine.Click
		/// named that label, and then only for the first button with it; Unity returns true when
		/// the drawn button is clicked.
		/// </summary>
		public static bool Button (Rect position, string text) {
			Engine.Labels.Add (text);
			if (text != Engine.clicked) {
				return false;
			}
			Engine.clicked = null;
			return true;
		}

		public static bool Button (Rect position, Texture image) {
			return Button (position, image.name);
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1024 by 768 here, whereas Unity reports the real screen size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Application {
		public static void LoadLevel (string name) {
			// Only records the name, whereas Unity loads the scene.
			Engine.LevelAsked = name;
		}

		public static void OpenURL (string url) {
			// Only records the URL, whereas Unity opens it.
			Engine.PageAsked = url;
		}
	}

	public static class PlayerPrefs {
		private static Dictionary<string, object> prefs = new Dictionary<string, object> ();

		public static int GetInt (string key, int defaultValue) {
			return prefs.ContainsKey (key) ? (int) prefs[key] : defaultValue;
		}

		public static string GetString (string key, string defaultValue) {
			return prefs.ContainsKey (key) ? (string) prefs[key] : defaultValue;
		}

		public static void SetInt (string key, int value) {
			prefs[key] = value;
		}

		public static void SetString (string key, string value) {
			prefs[key] = value;
		}

		public static void DeleteAll () {
			prefs.Clear ();
		}
	}

	public static class Time {
		public static float time { get { return (float) Engine.now; } }
		public static float timeScale = 1;
	}

	public enum KeyCode {
		F8
	}

	public static class Input {
		public static bool GetKey (KeyCode key) {
			return Engine.held.Contains (key);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class HideInInspector : Attribute {
	}

	public class ExecuteInEditMode : Attribute {
	}

	/// <summary>
	/// The host's side of the stand-in: one Step a frame, and what a player does (clicks, keys).
	/// </summary>
	public static class Engine {
		internal class Invoke {
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
		}

		internal class Routine {
			public IEnumerator body;
			public double due;
		}

		// Waits end within this much of their time, so that float steps don't slip a frame.
		private const double slack = 1e-4;
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Invoke> invokes = new List<Invoke> ();
		internal static List<Routine> routines = new List<Routine> ();
		internal static HashSet<KeyCode> held = new HashSet<KeyCode> ();
		private static HashSet<Tuple<Collider, Collider>> inside = new HashSet<Tuple<Collider, Collider>> ();
		internal static double now;
		internal static string clicked;
		public static List<string> Labels = new List<string> ();
		public static string LevelAsked;
		public static string PageAsked;

		public static void Clear () {
			objects.Clear ();
			invokes.Clear ();
			routines.Clear ();
			held.Clear ();
			inside.Clear ();
			Labels.Clear ();
			now = 0;
			Time.timeScale = 1;
			clicked = LevelAsked = PageAsked = null;
		}

		public static void Click (string label) {
			clicked = label;
		}

		public static void Hold (KeyCode key, bool down) {
			if (down) {
				held.Add (key);
			} else {
				held.Remove (key);
			}
		}

		public static void Step (float dt) {
			foreach (var script in Scripts ().Where (script => !script.started).ToArray ()) {
				script.started = true;
				Send (script, "OnEnable");
				Send (script, "Start");
			}
			Triggers ();
			foreach (var script in Scripts ().ToArray ()) {
				Send (script, "Update");
			}
			now += dt * Time.timeScale;
			foreach (var invoke in invokes.Where (invoke => invoke.due <= now + slack).ToArray ()) {
				invoke.due += invoke.rate;
				Send (invoke.owner, invoke.method);
			}
			foreach (var routine in routines.Where (routine => routine.due <= now + slack).ToArray ()) {
				routines.Remove (routine);
				Resume (routine);
			}
			Labels = new List<string> ();
			foreach (var script in Scripts ().ToArray ()) {
				Send (script, "OnGUI");
			}
			clicked = null;
		}

		internal static IEnumerable<Component> Components () {
			return objects.Where (thing => thing.activeInHierarchy).SelectMany (thing => thing.components);
		}

		// Enabled scripts of active objects.
		private static IEnumerable<MonoBehaviour> Scripts () {
			return Components ().OfType<MonoBehaviour> ().Where (script => script.enabled);
		}

		// A car (a collider with a Rigidbody) entering a trigger sphere calls OnTriggerEnter on every
		// script of the trigger's object, once per entry.
		private static void Triggers () {
			var colliders = Components ().OfType<Collider> ().ToArray ();
			foreach (var trigger in colliders.OfType<SphereCollider> ().Where (collider => collider.isTrigger)) {
				foreach (var car in colliders.Where (collider => !collider.isTrigger && collider.attachedRigidbody)) {
					var pair = Tuple.Create<Collider, Collider> (trigger, car);
					// Only the trigger's radius and the two centres count here, not the car
					// collider's size, unlike Unity's overlap test.
					if (Vector3.Distance (trigger.transform.position, car.transform.position) > trigger.radius) {
						inside.Remove (pair);
					} else if (inside.Add (pair)) {
						foreach (var script in trigger.gameObject.components.OfType<MonoBehaviour> ().ToArray ()) {
							Send (script, "OnTriggerEnter", car);
						}
					}
				}
			}
		}

		internal static void Resume (Routine routine) {
			if (!routine.body.MoveNext ()) {
				return;
			}
			var wait = routine.body.Current as WaitForSeconds;
			routine.due = now + (wait == null ? 0 : wait.seconds);
			routines.Add (routine);
		}

		// Calls a script's message method, private or public, when it has one.
		internal static void Send (Component target, string method, params object[] args) {
			var found = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (found != null) {
				found.Invoke (target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
	}
}
