// Stand-in for the engine's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour, coroutines and the editor attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_bDestroyed;
		string m_strName = "";

		public virtual string name { get { return m_strName; } set { m_strName = value; } }

		/// <summary>A destroyed object equals null and converts to false.</summary>
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_bDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool bNullA = !a, bNullB = !b;
			if (bNullA || bNullB) return bNullA && bNullB;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object o) { Engine.Destroy(o, 0); }
		public static void Destroy(Object o, float t) { Engine.Destroy(o, t); }
		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (go) go.transform.root.gameObject.m_bKeep = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_vComponents)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_vComponents = new List<Component>();
		[NonSerialized] internal bool m_bActive = true, m_bAsset, m_bKeep;
		[NonSerialized] internal Transform m_Transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = (Transform)AddComponent(typeof(Transform));
			Engine.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy
		{
			get { return m_bActive && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_bActive == value) return;
			// Turning an object off here only clears the flag; Unity also sends OnDisable to its
			// scripts.
			m_bActive = value;
			if (value) Engine.Wake(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_vComponents.Add(c);
			if (m_Transform != null) Engine.Wake(this);
			return c;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_vComponents)
				if (type.IsInstanceOfType(c) && !c.m_bDestroyed) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> v = new List<T>();
			Collect(this, v);
			return v.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> v) where T : Component
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.m_vComponents)
				if (c is T && !c.m_bDestroyed) v.Add((T)c);
			foreach (Transform t in go.transform) Collect(t.gameObject, v);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		/// <summary>An active object by name, or by a path of names from a root.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					if (go.transform.parent == null)
					{
						string[] v = name.TrimStart('/').Split(new[] { '/' }, 2);
						Transform t = go.name == v[0] ? go.transform.Find(v[1]) : null;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				else if (go.name == name) return go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }

		public AudioSource audio { get { return m_GameObject.audio; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Animation animation { get { return m_GameObject.animation; } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_bEnabled = true;
		/// <summary>
		/// Setting enabled here only stores the flag; Unity also sends OnEnable or OnDisable to the
		/// script.
		/// </summary>
		public bool enabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_Routine;
		internal MonoBehaviour m_Owner;
		internal bool m_bDone;
		internal float m_fWakeTime;
		internal Coroutine m_WaitFor;
		internal int m_nFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_bAwoken, m_bStarted;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException(string message) : base(message) { }
	}

	/// <summary>
	/// These attributes keep none of their constructor arguments, while Unity's keep them for the
	/// editor to use.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponentAttribute : Attribute { public RequireComponentAttribute(Type type) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
