// Stand-in for the Unity engine, which is not rebuilt here: objects, components, messages, frames and
// coroutines, with only the members the scripts call, plus Host for the program that drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Only null reads as false here; in Unity a destroyed object also reads as false.
		/// </summary>
		public static implicit operator bool(Object o) => o is not null;

		public static void DontDestroyOnLoad(Object target) { }

		public static T[] FindObjectsOfType<T>() where T : Object =>
			GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		/// <summary>
		/// Clones the object and its children; public and [SerializeField] fields are copied, with
		/// references inside the original pointed at their clones. The clone is active.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = Clone(original, null, map);
			// The clone is always made active here, whereas Unity's clone keeps the original's
			// active state, so an inactive prefab gives an inactive clone there.
			clone.activeSelf = true;
			foreach (var pair in map)
			{
				for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
						{
							object value = f.GetValue(pair.Key);
							f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
						}
					}
				}
			}
			Host.Enable(clone);
			return clone;
		}

		static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(original.name) { activeSelf = original.activeSelf };
			clone.transform.parent = parent;
			map[original] = clone;
			map[original.transform] = clone.transform;
			foreach (Component c in original.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType());
				clone.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in original.transform.children)
			{
				Clone(child.gameObject, clone.transform, map);
			}
			return clone;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();

		internal List<Component> components = new List<Component>();

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			Attach(new Transform());
			all.Add(this);
		}

		public Transform transform => (Transform)components[0];

		public bool activeSelf { get; internal set; } = true;

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T();
			Attach(c);
			if (c is MonoBehaviour b)
			{
				Host.Wake(b);
			}
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>Sends OnEnable (Awake first, if never woken) or OnDisable to the behaviours below.</summary>
		public void SetActive(bool value)
		{
			if (value == activeSelf)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelf = value;
			if (value)
			{
				Host.Enable(this);
			}
			else if (was && Host.loaded)
			{
				Host.Each(this, b => { if (b.awoken && b.enabled) b.Send("OnDisable"); });
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default;
		}
	}

	/// <summary>World position, scale and rotation; nothing is propagated to children.</summary>
	public class Transform : Component
	{
		public Vector3 position;

		public Vector3 localScale = Vector3.one;

		public Quaternion rotation = Quaternion.identity;

		internal List<Transform> children = new List<Transform>();

		Transform _parent;

		public Transform parent
		{
			get => _parent;
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
			}
		}

		public Vector3 forward => rotation * Vector3.forward;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal void Send(string message) =>
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);

		public void StartCoroutine(IEnumerator routine) => Host.Step(routine);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class SerializeField : Attribute { }

	public class SpaceAttribute : Attribute { }

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	/// <summary>What the engine's player loop does, for the program that stands in for it.</summary>
	public static class Host
	{
		internal static bool loaded;

		internal static double time;

		static int frame;

		static List<(IEnumerator routine, double at, int frame)> waiting = new List<(IEnumerator, double, int)>();

		/// <summary>Runs one frame: the scene wakes on the first, then Start, FixedUpdate, Update and coroutines.</summary>
		public static void Frame(float seconds)
		{
			if (!loaded)
			{
				loaded = true;
				foreach (GameObject g in GameObject.all.ToArray())
				{
					if (g.transform.parent == null)
					{
						Enable(g);
					}
				}
			}
			time += seconds;
			frame++;
			MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
			foreach (MonoBehaviour b in live.Where(b => !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			// Every frame here sends FixedUpdate exactly once; Unity runs it on its fixed
			// timestep, zero or several times a frame.
			foreach (string message in new[] { "FixedUpdate", "Update" })
			{
				foreach (MonoBehaviour b in live.Where(b => b.enabled && b.gameObject.activeInHierarchy))
				{
					b.Send(message);
				}
			}
			foreach (var w in waiting.ToArray().Where(w => w.frame < frame && w.at <= time))
			{
				waiting.Remove(w);
				Step(w.routine);
			}
			Input.Advance();
		}

		/// <summary>Empties the scene, the clock, the coroutines and the input, for a fresh scene.</summary>
		public static void Clear()
		{
			foreach (GameObject g in GameObject.all.ToArray().Where(g => g.transform.parent == null))
			{
				g.SetActive(false);
			}
			GameObject.all.Clear();
			waiting.Clear();
			loaded = false;
			time = 0;
			frame = 0;
			Input.Clear();
		}

		internal static void Step(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				waiting.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f), frame));
			}
		}

		internal static void Enable(GameObject g)
		{
			if (loaded && g.activeInHierarchy)
			{
				Each(g, Wake);
			}
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!loaded || !b.gameObject.activeInHierarchy)
			{
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				b.Send("Awake");
			}
			if (b.enabled)
			{
				b.Send("OnEnable");
			}
		}

		internal static void Each(GameObject g, Action<MonoBehaviour> action)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
			{
				action(b);
			}
			foreach (Transform child in g.transform.children.ToArray().Where(c => c.gameObject.activeSelf))
			{
				Each(child.gameObject, action);
			}
		}
	}
}
