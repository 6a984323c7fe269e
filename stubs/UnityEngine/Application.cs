// Stand-in for the engine's application services: levels, time on a fixed step, input fed by the
// player, the on-screen keyboard, PlayerPrefs kept in a file, resources, logging and WWW fetches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static string s_strPersistent = ".", s_strData = "./Game.app/Data", s_strLevel = "";
		internal static int s_nLevel = -1;
		public static int targetFrameRate;
		public static string persistentDataPath { get { return s_strPersistent; } }
		public static string dataPath { get { return s_strData; } }
		public static int loadedLevel { get { return s_nLevel; } }
		public static string loadedLevelName { get { return s_strLevel; } }
		/// <summary>
		/// Always reports a network here, unlike Unity, which gives the device's actual
		/// reachability.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void LoadLevel(int index) { Engine.LoadLevel(Engine.Levels[index]); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); Engine.OpenedUrls.Add(url); }
	}

	public static class Time
	{
		static float s_fTime;
		static int s_nFrame;
		public static float time { get { return s_fTime; } }
		public static float deltaTime { get { return Engine.FrameStep; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		/// <summary>
		/// Equal to the frame-stepped game time here, unlike Unity, where it is wall-clock time
		/// since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_fTime; } }
		public static int frameCount { get { return s_nFrame; } }
		internal static void Reset() { s_fTime = 0; s_nFrame = 0; }
		internal static void Advance(float dt) { s_fTime += dt; s_nFrame++; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, F = 102, L = 108, R = 114
	}

	public static class Input
	{
		static List<Touch> s_vTouches = new List<Touch>();
		static List<KeyValuePair<Touch, bool>> s_vQueued = new List<KeyValuePair<Touch, bool>>();
		internal static List<KeyCode> s_vKeysQueued = new List<KeyCode>();
		static List<KeyCode> s_vKeysUp = new List<KeyCode>();
		public static Vector3 acceleration = new Vector3(0, 0, -1);

		public static int touchCount { get { return s_vTouches.Count; } }
		public static Touch GetTouch(int index) { return s_vTouches[index]; }
		public static bool GetKeyUp(KeyCode key) { return s_vKeysUp.Contains(key); }

		internal static void Reset()
		{
			s_vTouches.Clear(); s_vQueued.Clear(); s_vKeysQueued.Clear(); s_vKeysUp.Clear();
			acceleration = new Vector3(0, 0, -1);
		}

		internal static void Queue(int id, Vector2? pos, TouchPhase phase)
		{
			Touch t = new Touch { fingerId = id, phase = phase, position = pos ?? Vector2.zero };
			s_vQueued.Add(new KeyValuePair<Touch, bool>(t, pos.HasValue));
		}

		/// <summary>Ended touches leave, held ones turn stationary, then the queued changes apply.</summary>
		internal static void BeginFrame()
		{
			s_vTouches.RemoveAll(t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < s_vTouches.Count; i++)
			{
				Touch t = s_vTouches[i];
				t.phase = TouchPhase.Stationary;
				s_vTouches[i] = t;
			}
			foreach (KeyValuePair<Touch, bool> q in s_vQueued)
			{
				int i = s_vTouches.FindIndex(t => t.fingerId == q.Key.fingerId);
				Touch n = q.Key;
				if (i < 0)
				{
					if (n.phase == TouchPhase.Began) s_vTouches.Add(n);
					continue;
				}
				Touch old = s_vTouches[i];
				if (!q.Value) n.position = old.position;
				if (old.phase == TouchPhase.Began && n.phase == TouchPhase.Moved) n.phase = TouchPhase.Began;
				s_vTouches[i] = n;
			}
			s_vQueued.Clear();
			s_vKeysUp = new List<KeyCode>(s_vKeysQueued);
			s_vKeysQueued.Clear();
		}
	}

	public enum TouchScreenKeyboardType { Default }

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_Last;
		public string text;
		public bool done;
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			Debug.Log("Keyboard open: " + text);
			return s_Last = new TouchScreenKeyboard { text = text };
		}
	}

	public enum iPhoneScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class iPhoneSettings
	{
		public static bool screenCanDarken = true;
		public static iPhoneScreenOrientation screenOrientation = iPhoneScreenOrientation.Portrait;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object o;
			return Engine.s_vResources.TryGetValue(path, out o) ? o : null;
		}
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_vValues = new Dictionary<string, JsonElement>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			s_vValues = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
				: new Dictionary<string, JsonElement>();
		}
		/// <summary>
		/// Every change writes the file at once, unlike Unity, which keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value)
		{
			s_vValues[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(s_vValues)); }
		public static bool HasKey(string key) { return s_vValues.ContainsKey(key); }
		public static void DeleteKey(string key) { s_vValues.Remove(key); Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			return s_vValues.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement e;
			return s_vValues.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return s_vValues.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
	}

	/// <summary>A real fetch of http(s) and file addresses, finished at once.</summary>
	public class WWW
	{
		static readonly HttpClient s_Http = new HttpClient();
		static Dictionary<string, byte[]> s_vCache = new Dictionary<string, byte[]>();
		public readonly string url;
		public byte[] bytes = new byte[0];
		public string error;
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://"))
				{
					string strPath = url.Substring(7);
					int nQuery = strPath.IndexOf('?');
					bytes = File.ReadAllBytes(Uri.UnescapeDataString(nQuery >= 0 ? strPath.Substring(0, nQuery) : strPath));
				}
				else
				{
					HttpResponseMessage r = s_Http.GetAsync(url).GetAwaiter().GetResult();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
					else bytes = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public Texture2D texture
		{
			// Always an 8 by 8 texture holding the raw bytes, unlike Unity, which decodes the
			// image into a texture of the image's own size.
			get { return new Texture2D(8, 8) { name = url, m_vBytes = bytes }; }
		}

		/// <summary>Bytes that begin with the bundle signature open, once, as a bundle named after the
		/// file.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && error == null && bytes.Length >= 7 && Encoding.ASCII.GetString(bytes, 0, 7) == "UnityFS")
					m_Bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(url.Split('?')[0]) };
				return m_Bundle;
			}
		}
		AssetBundle m_Bundle;

		/// <summary>
		/// The cache lives in memory for this run only, unlike Unity's, which is kept on disk.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string strKey = version + "|" + url;
			byte[] v;
			if (s_vCache.TryGetValue(strKey, out v)) return new WWW(url, v);
			WWW www = new WWW(url);
			if (www.error == null) s_vCache[strKey] = www.bytes;
			return www;
		}
		WWW(string url, byte[] cached) { this.url = url; bytes = cached; }
	}
}
