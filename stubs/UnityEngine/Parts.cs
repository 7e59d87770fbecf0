// Stand-in for the Unity engine's parts (UnityEngine): plain physics, cameras, sound, input, PlayerPrefs
// kept in a file, and WWW reading a folder that stands in for the web (WWW_ROOT, else www beside the build).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	[AttributeUsage (AttributeTargets.Class)]
	public class RequireComponent : Attribute
	{
		internal Type type;

		public RequireComponent (Type type)
		{
			this.type = type;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public bool isKinematic;
		public float mass = 1.0f;

		public void AddForceAtPosition (Vector3 force, Vector3 position)
		{
			velocity += force / mass * Time.deltaTime;
		}
	}

	public class ConstantForce : Component
	{
		public Vector3 force;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public struct WheelHit
	{
		public Vector3 point;
	}

	public class WheelCollider : Collider
	{
		public bool isGrounded;
		public float radius = 0.5f, suspensionDistance = 0.1f, steerAngle;

		public bool GetGroundHit (out WheelHit hit)
		{
			hit = new WheelHit { point = transform.position - transform.up * radius };
			return isGrounded;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Transform transform;
	}

	public static class Physics
	{
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit { distance = maxDistance };
			direction = direction.normalized;
			foreach (GameObject go in Engine.objects) {
				BoxCollider box = go.GetComponent<BoxCollider> ();
				if (box == null || !box.enabled)
					continue;
				Vector3 min = go.transform.position + box.center - box.size / 2, max = min + box.size;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				int face = -1;
				for (int i = 0; i < 3; i++) {
					if (direction[i] == 0) {
						if (origin[i] < min[i] || origin[i] > max[i])
							far = -1;
						continue;
					}
					float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
					if (Math.Min (t1, t2) > near) {
						near = Math.Min (t1, t2);
						face = i;
					}
					far = Math.Min (far, Math.Max (t1, t2));
				}
				if (face < 0 || near < 0 || near > far || near > hit.distance)
					continue;
				Vector3 normal = Vector3.zero;
				normal[face] = direction[face] > 0 ? -1 : 1;
				hit = new RaycastHit { point = origin + direction * near, normal = normal, distance = near, transform = go.transform };
			}
			return hit.transform is not null;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Transform transform;
		public ContactPoint[] contacts;
	}

	public class Camera : Behaviour
	{
		public static Camera main {
			get {
				foreach (GameObject go in Engine.objects)
					if (go.tag == "MainCamera" && go.GetComponent<Camera> () is Camera camera && camera.enabled)
						return camera;
				return null;
			}
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f, pitch = 1.0f;
		public bool isPlaying;

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh = new Mesh ();
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe (float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve (params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public float Evaluate (float time)
		{
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
			return keys[keys.Length - 1].value;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public static class Resources
	{
		public static T Load<T> (string path) where T : Object, new ()
		{
			return new T { name = path };
		}
	}

	public enum KeyCode { W, S, Escape }

	public static class Input
	{
		public static HashSet<KeyCode> held = new HashSet<KeyCode> ();
		internal static HashSet<KeyCode> previous = new HashSet<KeyCode> ();
		public static Vector3 acceleration;

		public static bool GetKey (KeyCode key)
		{
			return held.Contains (key);
		}

		public static bool GetKeyDown (KeyCode key)
		{
			return held.Contains (key) && !previous.Contains (key);
		}
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> values = File.Exists (file)
			? File.ReadAllLines (file).Select (line => line.Split ('=')).ToDictionary (kv => kv[0], kv => int.Parse (kv[1]))
			: new Dictionary<string, int> ();

		public static bool HasKey (string key)
		{
			return values.ContainsKey (key);
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return values.TryGetValue (key, out int value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			values[key] = value;
		}

		public static void Save ()
		{
			File.WriteAllLines (file, values.Select (kv => kv.Key + "=" + kv.Value));
		}

		public static void DeleteAll ()
		{
			values.Clear ();
			File.Delete (file);
		}
	}

	public class WWW : IDisposable
	{
		public string text = "", error;
		public byte[] bytes = new byte[0];
		public bool isDone = true;
		internal static int open;
		readonly string url;

		public WWW (string url)
		{
			this.url = url;
			open++;
			string root = Environment.GetEnvironmentVariable ("WWW_ROOT") ?? Path.Combine (AppContext.BaseDirectory, "www");
			string path = url == "" ? "" : Path.Combine (root, url.Substring (url.IndexOf ("://") + 3).Split ('?')[0]);
			if (!File.Exists (path)) {
				error = url == "" ? "empty url" : "404 Not Found";
				return;
			}
			bytes = File.ReadAllBytes (path);
			text = Encoding.UTF8.GetString (bytes);
		}

		public Texture2D texture {
			get { return new Texture2D { name = error == null ? url : "error" }; }
		}

		public void Dispose ()
		{
			open--;
		}
	}
}
