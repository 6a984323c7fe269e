// Stand-in for the engine's runtime: the object registry, the frame loop and its messages,
// coroutines, Invoke, Destroy, Instantiate and level loading, with the hooks through which the
// player (example/) does the engine's part. It draws nothing and makes no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static string[] Levels = new string[0];
		/// <summary>Lays out a level's objects; they wake once it returns.</summary>
		public static Action<string> LevelBuilder;
		public static float FrameStep = 1f / 30f;
		public static bool Quit;
		public static List<string> GuiLabels = new List<string>();
		public static List<string> OpenedUrls = new List<string>();

		static List<GameObject> s_vObjects = new List<GameObject>();
		static int s_nSuspendWake;
		static List<Coroutine> s_vCoroutines = new List<Coroutine>();
		static List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> s_vInvokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
		static List<KeyValuePair<Object, float>> s_vDestroy = new List<KeyValuePair<Object, float>>();
		static string s_strPendingLevel;
		internal static Dictionary<string, Object> s_vResources = new Dictionary<string, Object>();
		static Dictionary<string, MethodInfo> s_vMethods = new Dictionary<string, MethodInfo>();
		static HashSet<KeyValuePair<Collider, Collider>> s_vTouching = new HashSet<KeyValuePair<Collider, Collider>>();
		static List<Component> s_vFrame = new List<Component>();

		#region Hooks for the player
		/// <summary>Resets every engine state; persistent data lives under dataRoot.</summary>
		public static void Init(string dataRoot)
		{
			Shutdown();
			Quit = false;
			GuiLabels.Clear();
			OpenedUrls.Clear();
			s_vResources.Clear();
			s_strPendingLevel = null;
			Time.Reset();
			Input.Reset();
			Random.s_Random = new System.Random(0);
			AudioListener.volume = 1;
			iPhoneSettings.screenOrientation = iPhoneScreenOrientation.Portrait;
			Application.s_strPersistent = Path.GetFullPath(Path.Combine(dataRoot, "Documents"));
			Application.s_strData = Path.GetFullPath(Path.Combine(dataRoot, "Game.app", "Data"));
			Application.s_nLevel = -1;
			Application.s_strLevel = "";
			Directory.CreateDirectory(Application.s_strPersistent);
			PlayerPrefs.Load();
		}

		public static IEnumerable<GameObject> Objects
		{
			get
			{
				List<GameObject> v = new List<GameObject>();
				foreach (GameObject go in s_vObjects)
					if (!go.m_bAsset && !go.m_bDestroyed) v.Add(go);
				return v;
			}
		}

		public static void Prefab(GameObject go)
		{
			go.m_bAsset = true;
			foreach (Transform t in go.transform) Prefab(t.gameObject);
		}

		public static void AddResource(string path, Object asset)
		{
			if (asset is GameObject) Prefab((GameObject)asset);
			s_vResources[path] = asset;
		}

		public static void TouchDown(int id, Vector2 pos) { Input.Queue(id, pos, TouchPhase.Began); }
		public static void TouchMove(int id, Vector2 pos) { Input.Queue(id, pos, TouchPhase.Moved); }
		public static void TouchUp(int id) { Input.Queue(id, null, TouchPhase.Ended); }
		public static void KeyUp(KeyCode key) { Input.s_vKeysQueued.Add(key); }
		public static void Tilt(Vector3 acceleration) { Input.acceleration = acceleration; }
		public static void Type(string text)
		{
			if (TouchScreenKeyboard.s_Last != null)
			{
				TouchScreenKeyboard.s_Last.text = text;
				TouchScreenKeyboard.s_Last.done = true;
			}
		}
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_bAwoken) Send(mb, "OnApplicationPause", paused);
		}

		/// <summary>One frame on the fixed step.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			Input.BeginFrame();
			s_vFrame.Clear();
			foreach (GameObject go in s_vObjects)
				if (!go.m_bAsset && !go.m_bDestroyed && go.activeInHierarchy) s_vFrame.AddRange(go.m_vComponents);
			List<MonoBehaviour> vBehaviours = Behaviours();

			foreach (MonoBehaviour mb in vBehaviours)
				if (mb.m_bAwoken && !mb.m_bStarted && Live(mb))
				{
					mb.m_bStarted = true;
					Send(mb, "Start");
				}
			foreach (MonoBehaviour mb in vBehaviours)
				if (mb.m_bStarted && Live(mb)) Send(mb, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (Component c in s_vFrame)
				if (c is Animation && Live((Behaviour)c)) ((Animation)c).Advance(Time.deltaTime);
			// Every playing source moves on, those made in this frame too, so songs started together
			// stay in step.
			foreach (GameObject go in Objects)
				foreach (Component c in go.m_vComponents)
					if (c is AudioSource && Live((Behaviour)c)) ((AudioSource)c).Advance(Time.deltaTime);
			CheckTriggers();
			// OnGUI runs once for the layout event and once for the repaint, as in the engine.
			for (int nPass = 0; nPass < 2; nPass++)
			{
				GuiLabels.Clear();
				foreach (MonoBehaviour mb in vBehaviours)
					if (mb.m_bStarted && Live(mb)) Send(mb, "OnGUI");
			}
			EndFrame();
		}

		/// <summary>Destroys every object, kept ones and assets too.</summary>
		public static void Shutdown()
		{
			foreach (GameObject go in new List<GameObject>(s_vObjects))
				if (go.transform.parent == null) DestroyNow(go);
			s_vObjects.Clear();
			s_vCoroutines.Clear();
			s_vInvokes.Clear();
			s_vDestroy.Clear();
			s_vTouching.Clear();
		}
		#endregion

		#region Registry and messages
		internal static void Register(GameObject go) { s_vObjects.Add(go); }

		static bool Live(Behaviour b) { return b.m_bEnabled && !b.m_bDestroyed && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> v = new List<MonoBehaviour>();
			foreach (Component c in s_vFrame)
				if (c is MonoBehaviour) v.Add((MonoBehaviour)c);
			return v;
		}

		/// <summary>Calls a message by name, private ones included, the most derived first.</summary>
		internal static void Send(Component c, string strName, params object[] args)
		{
			if (c.m_bDestroyed) return;
			Type type = c.GetType();
			string strKey = type.FullName + "." + strName + "/" + args.Length;
			MethodInfo mi;
			if (!s_vMethods.TryGetValue(strKey, out mi))
			{
				for (Type t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == strName && m.GetParameters().Length == args.Length) { mi = m; break; }
				s_vMethods[strKey] = mi;
			}
			if (mi == null) return;
			try
			{
				object result = mi.Invoke(c, args);
				if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
		}

		internal static void LogException(Exception e)
		{
			string[] vLines = e.ToString().Split('\n');
			// Only the first four lines of the exception text are logged, as an error, unlike
			// Unity's exception log, which keeps the whole stack trace.
			Debug.LogError("Exception: " + string.Join("\n", vLines, 0, Math.Min(vLines.Length, 4)));
		}

		/// <summary>Awake for the active, not yet woken scripts of an object and its children.</summary>
		internal static void Wake(GameObject go)
		{
			if (s_nSuspendWake > 0 || go.m_bAsset || go.m_bDestroyed || !go.activeInHierarchy) return;
			foreach (Component c in new List<Component>(go.m_vComponents))
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bAwoken || mb.m_bDestroyed) continue;
				if (!go.activeInHierarchy) return;
				mb.m_bAwoken = true;
				Send(mb, "Awake");
			}
			foreach (Transform t in go.transform) Wake(t.gameObject);
		}
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Routine = routine, m_Owner = owner };
			s_vCoroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			try
			{
				if (!co.m_Routine.MoveNext()) { co.m_bDone = true; return; }
			}
			catch (Exception e)
			{
				co.m_bDone = true;
				LogException(e);
				return;
			}
			object o = co.m_Routine.Current;
			co.m_nFrame = Time.frameCount + 1;
			co.m_WaitFor = null;
			co.m_fWakeTime = 0;
			if (o is WaitForSeconds) co.m_fWakeTime = Time.time + ((WaitForSeconds)o).m_fSeconds;
			else if (o is Coroutine) co.m_WaitFor = (Coroutine)o;
			else if (o is IEnumerator) co.m_WaitFor = StartCoroutine(co.m_Owner, (IEnumerator)o);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in new List<Coroutine>(s_vCoroutines))
			{
				if (!co.m_bDone && (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy)) co.m_bDone = true;
				if (co.m_bDone) { s_vCoroutines.Remove(co); continue; }
				if (co.m_WaitFor != null && !co.m_WaitFor.m_bDone) continue;
				if (Time.time + 1e-4f < co.m_fWakeTime || Time.frameCount < co.m_nFrame) continue;
				Step(co);
			}
		}

		internal static void Invoke(MonoBehaviour mb, string strName, float fTime)
		{
			s_vInvokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(mb, new KeyValuePair<string, float>(strName, Time.time + fTime)));
		}

		static void RunInvokes()
		{
			foreach (var inv in new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>(s_vInvokes))
			{
				if (inv.Value.Value > Time.time + 1e-4f) continue;
				s_vInvokes.Remove(inv);
				if (inv.Key) Send(inv.Key, inv.Value.Key);
			}
		}
		#endregion

		#region Triggers
		static void CheckTriggers()
		{
			List<Collider> v = new List<Collider>();
			foreach (Component c in s_vFrame)
				if (c is Collider && ((Collider)c).Hittable) v.Add((Collider)c);
			HashSet<KeyValuePair<Collider, Collider>> vNow = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < v.Count; i++)
				for (int j = i + 1; j < v.Count; j++)
					if ((v[i].isTrigger || v[j].isTrigger) && v[i].Overlaps(v[j]))
						vNow.Add(new KeyValuePair<Collider, Collider>(v[i], v[j]));
			foreach (var p in vNow)
				if (!s_vTouching.Contains(p)) SendPair(p, "OnTriggerEnter");
			foreach (var p in s_vTouching)
				if (!vNow.Contains(p)) SendPair(p, "OnTriggerExit");
			s_vTouching = vNow;
		}

		static void SendPair(KeyValuePair<Collider, Collider> p, string strName)
		{
			foreach (Component c in p.Key.gameObject.m_vComponents.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).m_bAwoken) Send(c, strName, p.Value);
			foreach (Component c in p.Value.gameObject.m_vComponents.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).m_bAwoken) Send(c, strName, p.Key);
		}
		#endregion

		#region Destroy and levels
		internal static void Destroy(Object o, float fDelay)
		{
			if (o) s_vDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + fDelay));
		}

		static void EndFrame()
		{
			foreach (var d in new List<KeyValuePair<Object, float>>(s_vDestroy))
			{
				if (d.Value > Time.time + 1e-4f) continue;
				s_vDestroy.Remove(d);
				DestroyNow(d.Key);
			}
			if (s_strPendingLevel != null)
			{
				string strLevel = s_strPendingLevel;
				s_strPendingLevel = null;
				LoadNow(strLevel);
			}
		}

		static void DestroyNow(Object o)
		{
			if (!o) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform t in go.transform) DestroyNow(t.gameObject);
				foreach (Component c in go.m_vComponents.ToArray()) DestroyNow(c);
				go.m_bDestroyed = true;
				go.transform.SetParentKeepLocal(null);
				s_vObjects.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp is MonoBehaviour && ((MonoBehaviour)comp).m_bAwoken) Send(comp, "OnDestroy");
			o.m_bDestroyed = true;
			if (comp != null && !(comp is Transform)) comp.gameObject.m_vComponents.Remove(comp);
		}

		internal static void LoadLevel(string strName) { s_strPendingLevel = strName; }

		static void LoadNow(string strName)
		{
			int nLevel = Array.IndexOf(Levels, strName);
			if (nLevel < 0)
			{
				Debug.LogError("Level '" + strName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in new List<GameObject>(s_vObjects))
			{
				if (go.m_bAsset) { go.m_bDestroyed = true; s_vObjects.Remove(go); }
				else if (go.transform.parent == null && !go.m_bKeep) DestroyNow(go);
			}
			s_vResources.Clear();
			s_vTouching.Clear();
			Application.s_nLevel = nLevel;
			Application.s_strLevel = strName;
			int nFirst = s_vObjects.Count;
			s_nSuspendWake++;
			try
			{
				if (LevelBuilder != null) LevelBuilder(strName);
			}
			finally
			{
				s_nSuspendWake--;
			}
			foreach (GameObject go in s_vObjects.GetRange(nFirst, s_vObjects.Count - nFirst))
				if (go.transform.parent == null) Wake(go);
		}
		#endregion

		#region Instantiate
		/// <summary>Copies an object with its children and components; references inside the copy
		/// point at the copies. The copy then wakes.</summary>
		internal static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied, and a component passed here throws
			// InvalidCastException, unlike Unity, which also copies a component's whole object and
			// returns the copied component.
			GameObject src = (GameObject)original;
			Dictionary<object, object> vMap = new Dictionary<object, object>();
			List<Component[]> vPairs = new List<Component[]>();
			GameObject copy;
			s_nSuspendWake++;
			try
			{
				copy = CopyTree(src, null, vMap, vPairs);
				foreach (Component[] p in vPairs) CopyFields(p[0], p[1], vMap);
			}
			finally
			{
				s_nSuspendWake--;
			}
			Wake(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> vMap, List<Component[]> vPairs)
		{
			// The copy keeps the original's name exactly, unlike Unity, which appends "(Clone)" to
			// an instantiated object's name.
			GameObject go = new GameObject(src.name);
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_bActive = src.m_bActive;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParentKeepLocal(parent);
			vMap[src] = go;
			vMap[src.transform] = go.transform;
			foreach (Component c in src.m_vComponents)
			{
				if (c is Transform) continue;
				Component nc = go.AddComponent(c.GetType());
				vMap[c] = nc;
				vPairs.Add(new[] { c, nc });
			}
			foreach (Transform t in src.transform) CopyTree(t.gameObject, go.transform, vMap, vPairs);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> vMap)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields without a serialization attribute are copied too, as every
					// instance field but NonSerialized ones and delegates passes this test, unlike
					// Unity, which copies only serialized fields and leaves other private fields
					// at their initial values.
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					object v;
					if (Remap(f.GetValue(src), vMap, out v)) f.SetValue(dst, v);
				}
		}

		/// <summary>False where the engine would not copy the value (it keeps the new object's own).</summary>
		static bool Remap(object v, Dictionary<object, object> vMap, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			object mapped;
			if (v is Object) { if (vMap.TryGetValue(v, out mapped)) result = mapped; return true; }
			if (v is Array)
			{
				Array a = (Array)v, b = Array.CreateInstance(v.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; if (Remap(a.GetValue(i), vMap, out e)) b.SetValue(e, i); }
				result = b;
				return true;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList b = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) { object r; Remap(e, vMap, out r); b.Add(r); }
				result = b;
				return true;
			}
			Type type = v.GetType();
			if (type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == null || type.Namespace == "UnityEngine"))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(v, copy, vMap);
				result = copy;
				return true;
			}
			return false;
		}
		#endregion
	}
}
