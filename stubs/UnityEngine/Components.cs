// Stand-in for the Unity engine's components, physics, audio, camera and input: only the members the
// scripts call, in their plainest working form. Nothing is rendered and no sound is made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

		/// <summary>Hits the nearest active collider whose axis-aligned bounds the ray meets within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.GetBounds(out Vector3 min, out Vector3 max))
				{
					continue;
				}
				float near = 0f, far = maxDistance;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (direction[i] == 0f)
					{
						far = origin[i] < min[i] || origin[i] > max[i] ? -1f : far;
						continue;
					}
					float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far)
				{
					maxDistance = near;
					hitInfo.transform = c.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}

	public abstract class Collider : Component
	{
		internal abstract bool GetBounds(out Vector3 min, out Vector3 max);
	}

	/// <summary>A box of the given size centred on its object.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override bool GetBounds(out Vector3 min, out Vector3 max)
		{
			min = transform.position - size / 2f;
			max = transform.position + size / 2f;
			return true;
		}
	}

	/// <summary>The bounds of its mesh's vertices, taken as world positions.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override bool GetBounds(out Vector3 min, out Vector3 max)
		{
			Vector3[] v = sharedMesh?.vertices ?? new Vector3[0];
			min = v.Length == 0 ? default : new Vector3(v.Min(p => p.x), v.Min(p => p.y), v.Min(p => p.z));
			max = v.Length == 0 ? default : new Vector3(v.Max(p => p.x), v.Max(p => p.y), v.Max(p => p.z));
			return v.Length > 0;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		public void Clear() => vertices = new Vector3[0];
	}

	public class Material : Object { }

	public enum LineAlignment { TransformZ }

	public class LineRenderer : Behaviour
	{
		public float widthMultiplier = 1f;

		public Material material;

		public LineAlignment alignment;

		Vector3[] _positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) => _positions[index] = position;

		public Vector3 GetPosition(int index) => _positions[index];

		/// <summary>The line's two ends, widened by its width, into the mesh.</summary>
		public void BakeMesh(Mesh mesh, bool useTransform)
		{
			Vector3 half = Vector3.one * (widthMultiplier / 2f);
			mesh.vertices = new[] { _positions[0] - half, _positions[0] + half, _positions[1] - half, _positions[1] + half };
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component
	{
		public float mass = 1f;

		public Vector3 velocity, angularVelocity;

		public Quaternion rotation = Quaternion.identity;

		public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;

		public void AddTorque(Vector3 torque) => angularVelocity += torque / mass;
	}

	/// <summary>A blank placeholder: a name and a length, no samples.</summary>
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public float volume = 1f, pitch = 1f, spatialBlend;

		bool _called;

		public double startTime { get; private set; }

		/// <summary>From the call until Stop, or until the clip's length after its start.</summary>
		public bool isPlaying => _called && Host.time < startTime + clip.length;

		public void Play() => PlayScheduled(Host.time);

		public void PlayScheduled(double time)
		{
			startTime = time;
			_called = true;
		}

		public void Stop() => _called = false;
	}

	public static class AudioSettings
	{
		public static double dspTime => Host.time;
	}

	public static class Screen
	{
		public static int width = 800, height = 600;
	}

	/// <summary>Orthographic, looking along +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main => Object.FindObjectOfType<Camera>();

		public Vector3 ScreenToWorldPoint(Vector3 p) =>
			transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0f) * (2f * orthographicSize / Screen.height) + Vector3.forward * p.z;

		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
	}

	public enum KeyCode { Mouse0, LeftShift, Delete }

	/// <summary>The host presses and releases keys; a key is down or up for the one frame after.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;

		static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => _held.Contains(key);

		public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

		public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

		public static void Press(KeyCode key)
		{
			_held.Add(key);
			_down.Add(key);
		}

		public static void Release(KeyCode key)
		{
			_held.Remove(key);
			_up.Add(key);
		}

		internal static void Advance()
		{
			_down.Clear();
			_up.Clear();
		}

		internal static void Clear()
		{
			Advance();
			_held.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		public static string version => typeof(Application).Assembly.GetName().Version.ToString(3);
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}
}
