// A plain stand-in for the Unity engine, which hosts the scripts in src/ and which no registry serves:
// only the members that the scripts, example/ and tests/ call; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class ExecuteInEditMode : Attribute { }
	public static class Application { public static bool isPlaying; }
	public static class Time { public static float time, deltaTime; }
	public static class Mathf { public static float Floor(float f) => (float)Math.Floor(f); }

	// The host sets button 0 and the mouse once a frame.
	public static class Input
	{
		static bool held, was_held;
		public static Vector3 mousePosition;
		public static void SetMouse(bool button0, Vector3 position) { was_held = held; held = button0; mousePosition = position; }
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !was_held;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && was_held && !held;
	}

	public struct Vector2
	{
		public float x, y;
		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static readonly Vector3 zero = new Vector3();
		public float magnitude => (float)Math.Sqrt(Dot(this, this));
		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
		public static Vector3 operator -(Vector3 a) => a * -1;
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		/// <summary>
		/// Every vector hashes to 0 here, unlike Unity, which hashes the components.
		/// </summary>
		public override int GetHashCode() => 0;
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	// Held as its forward, with world up, as LookRotation makes it.
	public struct Quaternion
	{
		Vector3 forward;
		public static readonly Quaternion identity = LookRotation(new Vector3(0, 0, 1));
		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		static Vector3 Unit(Vector3 v) => v * (1 / v.magnitude);
		public static Quaternion LookRotation(Vector3 forward) => new Quaternion { forward = Unit(forward) };

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 right = Unit(Cross(new Vector3(0, 1, 0), q.forward));
			return right * v.x + Cross(q.forward, right) * v.y + q.forward * v.z;
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color operator *(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f, c.a * f);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public class Object
	{
		public virtual string name { get; set; }
		/// <summary>
		/// Only a GameObject can be cloned here; Unity also accepts a component and returns its
		/// copied component.
		/// </summary>
		public static Object Instantiate(Object original) => ((GameObject)original).Clone(null, original.name + "(Clone)");
		/// <summary>
		/// Only drops a root, at once; Unity destroys any object, with its children, after the
		/// frame's updates.
		/// </summary>
		public static void Destroy(Object obj) => GameObject.roots.Remove(obj as GameObject);
	}

	public class GameObject : Object
	{
		public static readonly List<GameObject> roots = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			roots.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;
		public void SetActive(bool value) => activeSelf = value;
		public T AddComponent<T>() where T : Component, new() { T c = new T { gameObject = this }; components.Add(c); return c; }
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		internal GameObject Clone(Transform parent, string clone_name)
		{
			GameObject clone = new GameObject(clone_name) { activeSelf = activeSelf };
			clone.transform.parent = parent;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.rotation = transform.rotation;
			foreach (Component c in components.Skip(1))
				clone.components.Add(c.CopyTo(clone));
			foreach (Transform child in transform.children)
				child.gameObject.Clone(clone.transform, child.name);
			return clone;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.GetComponent<Renderer>();
		public Component GetComponent(string type) => gameObject.components.Find(c => c.GetType().Name == type);
		/// <summary>
		/// Inactive children are included here, unlike Unity's default, which skips them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component =>
			gameObject.components.OfType<T>().Concat(transform.children.SelectMany(t => t.GetComponentsInChildren<T>())).ToArray();

		internal Component CopyTo(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class MonoBehaviour : Component { }

	// A child keeps its offset from its parent, not turned by the parent's rotation.
	public class Transform : Component
	{
		Transform parent_transform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 right => rotation * new Vector3(1, 0, 0);
		public Vector3 up => rotation * new Vector3(0, 1, 0);
		public Vector3 forward => rotation * new Vector3(0, 0, 1);

		public Transform parent
		{
			get => parent_transform;
			set
			{
				parent_transform?.children.Remove(this);
				(parent_transform = value)?.children.Add(this);
				// Here the local position is kept, so the world position moves; Unity's parent
				// setter keeps the world position. A null parent does not make the object a root
				// again.
				if (value != null)
					GameObject.roots.Remove(gameObject);
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
	}

	public class Material : Object { public Vector2 mainTextureOffset; }

	public class Renderer : Component
	{
		public Material sharedMaterial = new Material();
		Material own_material;
		public Material material => own_material ??= new Material { mainTextureOffset = sharedMaterial.mainTextureOffset };
	}

	// Orthographic along the camera's axes: one world unit a pixel, z the depth.
	public class Camera : Component
	{
		/// <summary>
		/// A settable field here; in Unity, main is a read-only lookup of the camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main;
		public Color backgroundColor;

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 d = point - transform.position;
			return new Vector3(Vector3.Dot(d, transform.right), Vector3.Dot(d, transform.up), Vector3.Dot(d, transform.forward));
		}

		public Vector3 ScreenToWorldPoint(Vector3 point) =>
			transform.position + transform.right * point.x + transform.up * point.y + transform.forward * point.z;
	}
}
