// Stand-in for the Unity engine (not Unity itself): objects, game objects, components and
// transforms, kept in the loaded scene's list (Engine.objects); no drawing, no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objName;
		public virtual string name { get { return objName; } set { objName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.destroyQueue.Add(Tuple.Create(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { if (obj) obj.Kill(); }
		internal virtual void Kill() { destroyed = true; }

		public static Object Instantiate(Object original) {
			if (original is Material) return new Material((Material)original);
			// Anything other than a Material or a GameObject fails this cast, whereas Unity also
			// clones a Component's game object and returns the copied component.
			GameObject clone = GameObject.Clone((GameObject)original, null);
			if (!Engine.building) Engine.Awake(clone);
			return clone;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) {
			Component[] found = Engine.Components(type).ToArray();
			Object[] list = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, list, found.Length);
			return list;
		}
	}

	public enum PrimitiveType { Cube }

	public class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool inScene = true;

		public GameObject(string name) {
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			Engine.objects.Add(this);
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			if (inScene && !Engine.building) Engine.Send(c, "Awake");
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponentInChildren(Type type) {
			return GetComponent(type) ?? transform.children.Select(t => t.gameObject.GetComponentInChildren(type)).FirstOrDefault(c => c != null);
		}

		/// <summary>
		/// Any tag is accepted here, and a tag nobody has gives null; Unity throws for a tag not
		/// defined in the project.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return Engine.objects.FirstOrDefault(o => o.tag == tag); }
		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject cube = new GameObject(type.ToString());
			cube.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			cube.AddComponent<MeshRenderer>();
			cube.AddComponent<BoxCollider>();
			return cube;
		}

		internal override void Kill() {
			base.Kill();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
			foreach (Component c in components) c.Kill();
			transform.parent = null;
			Engine.objects.Remove(this);
		}

		// A copy of the object with its children and components (their public fields copied).
		internal static GameObject Clone(GameObject original, Transform parent) {
			GameObject clone = new GameObject(parent ? original.name : original.name + "(Clone)");
			clone.tag = original.tag;
			clone.transform.parent = parent;
			foreach (Component c in original.components) {
				Component copy = c is Transform ? clone.transform : clone.AddComponentUnawake(c.GetType());
				// Only public fields are copied, by reference, so a field pointing into the
				// original's hierarchy still points there; Unity retargets such references to the
				// copy and also copies serialized private fields.
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(c));
			}
			foreach (Transform child in original.transform.children) Clone(child.gameObject, clone.transform);
			return clone;
		}
		Component AddComponentUnawake(Type type) {
			inScene = false;
			Component c = AddComponent(type);
			inScene = true;
			return c;
		}
	}

	public class Component : Object {
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return (T)owner.GetComponentInChildren(typeof(T)); }
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent {
			get { return parentTransform; }
			// The setter keeps localPosition, so the object moves with its new parent; Unity's
			// parent setter keeps the world position instead.
			set {
				if (parentTransform) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value) value.children.Add(this);
			}
		}
		public Vector3 lossyScale { get { return parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale; } }
		public Vector3 position {
			// Position and lossyScale ignore eulerAngles here, unlike Unity, which rotates a
			// child's offset by its parent's rotation.
			get { return parent ? parent.position + Vector3.Scale(parent.lossyScale, localPosition) : localPosition; }
			set {
				Vector3 s = parent ? parent.lossyScale : Vector3.one, p = parent ? value - parent.position : value;
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}
		public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }
		public void Rotate(Vector3 angles) { eulerAngles += angles; }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			c.Step();
			if (!c.done) Engine.routines.Add(c);
			return c;
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A routine that the loop steps once a frame; it waits on WaitForSeconds (scaled time) and on
	// another Coroutine that it yields.
	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		float until;
		Coroutine waitFor;

		internal void Step() {
			if (!owner) done = true;
			if (done || Time.time < until || (waitFor != null && !waitFor.done)) return;
			if (!routine.MoveNext()) { done = true; return; }
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			until = wait != null ? Time.time + wait.seconds : 0;
			waitFor = routine.Current as Coroutine;
		}
	}

	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public RequireComponent(Type type) { }
		public RequireComponent(Type type, Type type2) { }
	}
}
