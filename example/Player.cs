// The player: it does the engine's part for the game's scripts. It lays out the scenes the engine's
// editor would have made (Scenes.cs), starts at TitleScreen, runs frames on the fixed step and reads
// commands, one a line, from a file or standard input:
//   wait SECONDS            run frames for that long
//   tap NAME | tap X Y      a touch down in one frame and up in the next, on the centre on screen of
//                           the named active object's collider (PARENT/NAME where names repeat)
//   down ID NAME|X Y, move ID NAME|X Y, up ID     one finger's touch, a frame each
//   key KEYNAME             a key (KeyCode name) released;  type TEXT   into the open keyboard
//   tilt X Y Z              the acceleration;  pause / resume   the application paused or resumed
//   orient NAME             the screen orientation (iPhoneScreenOrientation name)
//   screen                  prints what is shown
// It stops at the end of the commands or on Application.Quit, destroying everything.
// Usage: Player [--data DIR] [--news URL] [SCRIPT]. Everything prints to Console.Out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Player
{
	/// <summary>Folder of PlayerPrefs and saved songs.</summary>
	public readonly string DataDir;
	/// <summary>Base address of the news files, or null.</summary>
	public readonly string NewsUrl;
	public bool Stopped { get; private set; }

	readonly HashSet<int> m_vHeld = new HashSet<int>();
	static readonly CultureInfo CI = CultureInfo.InvariantCulture;

	public Player(string strDataDir = null, string strNewsUrl = null)
	{
		DataDir = strDataDir ?? Path.Combine(Directory.GetCurrentDirectory(), "player-data");
		NewsUrl = strNewsUrl;
	}

	public static int Main(string[] args)
	{
		string strData = null, strNews = null, strScript = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) strData = args[++i];
			else if (args[i] == "--news" && i + 1 < args.Length) strNews = args[++i];
			else if (strScript == null && !args[i].StartsWith("--")) strScript = args[i];
			else
			{
				Console.Error.WriteLine("usage: Player [--data DIR] [--news URL] [SCRIPT]");
				return 2;
			}
		}
		Player p = new Player(strData, strNews);
		p.Start();
		using (TextReader r = strScript == null ? Console.In : new StreamReader(strScript))
		{
			string strLine;
			while (!p.Stopped && (strLine = r.ReadLine()) != null)
				p.Execute(strLine);
		}
		p.Stop();
		return 0;
	}

	/// <summary>Resets the engine, hands it the scenes and loads the first level.</summary>
	public void Start()
	{
		Engine.Init(DataDir);
		Engine.Levels = new[] { "TitleScreen", "MainMenu", "Game_music01", "Game_music02" };
		Scenes.NewsUrl = NewsUrl;
		Engine.LevelBuilder = Scenes.Build;
		Stopped = false;
		m_vHeld.Clear();
		Application.LoadLevel(0);
		Frame();
	}

	/// <summary>Destroys everything; later commands do nothing.</summary>
	public void Stop()
	{
		if (Stopped)
			return;
		Stopped = true;
		Engine.Shutdown();
	}

	/// <summary>Runs one frame; stops on Application.Quit.</summary>
	public void Frame()
	{
		if (Stopped)
			return;
		Engine.Frame();
		if (Engine.Quit)
			Stop();
	}

	/// <summary>Runs one command line.</summary>
	public void Execute(string strLine)
	{
		strLine = strLine.Trim();
		string[] v = strLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (Stopped || v.Length == 0 || v[0].StartsWith("#"))
			return;
		try
		{
			Vector2? p;
			switch (v[0])
			{
			case "wait":
				for (int n = (int)Math.Round(F(v[1]) / Engine.FrameStep); n > 0 && !Stopped; n--)
					Frame();
				break;
			case "tap":
				if ((p = Point(v, 1)) == null)
					break;
				int nId = 0;
				while (m_vHeld.Contains(nId))
					nId++;
				Engine.TouchDown(nId, p.Value);
				Frame();
				Engine.TouchUp(nId);
				Frame();
				break;
			case "down":
				if ((p = Point(v, 2)) == null)
					break;
				m_vHeld.Add(int.Parse(v[1], CI));
				Engine.TouchDown(int.Parse(v[1], CI), p.Value);
				Frame();
				break;
			case "move":
				if ((p = Point(v, 2)) == null)
					break;
				Engine.TouchMove(int.Parse(v[1], CI), p.Value);
				Frame();
				break;
			case "up":
				m_vHeld.Remove(int.Parse(v[1], CI));
				Engine.TouchUp(int.Parse(v[1], CI));
				Frame();
				break;
			case "key":
				Engine.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), v[1], true));
				Frame();
				break;
			case "type":
				Engine.Type(strLine.Length > 4 ? strLine.Substring(5) : "");
				Frame();
				break;
			case "tilt":
				Engine.Tilt(new Vector3(F(v[1]), F(v[2]), F(v[3])));
				Frame();
				break;
			case "orient":
				iPhoneSettings.screenOrientation = (iPhoneScreenOrientation)Enum.Parse(typeof(iPhoneScreenOrientation), v[1], true);
				Frame();
				break;
			case "pause":
				Engine.Pause(true);
				break;
			case "resume":
				Engine.Pause(false);
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.Out.WriteLine("Player: unknown command: " + strLine);
				break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
		{
			Console.Out.WriteLine("Player: bad command: " + strLine);
		}
	}

	static float F(string s) { return float.Parse(s, CI); }

	// X Y at v[i], v[i + 1], or a name at v[i].
	static Vector2? Point(string[] v, int i)
	{
		if (v.Length > i + 1)
			return new Vector2(F(v[i]), F(v[i + 1]));
		Vector2? p = ScreenPointOf(v[i]);
		if (p == null)
			Console.Out.WriteLine("Player: no active object " + v[i] + " on screen");
		return p;
	}

	/// <summary>An active object by name, or by the names of its parents and its own: A/B/NAME.</summary>
	public static GameObject Find(string strPath)
	{
		string[] v = strPath.Split('/');
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy || go.name != v[v.Length - 1])
				continue;
			Transform t = go.transform.parent;
			int i = v.Length - 2;
			for (; i >= 0 && t != null && t.name == v[i]; i--)
				t = t.parent;
			if (i < 0)
				return go;
		}
		return null;
	}

	/// <summary>The screen point of the named object's collider centre (or its position), or null.</summary>
	public static Vector2? ScreenPointOf(string strPath)
	{
		GameObject go = Find(strPath);
		if (go == null)
			return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		return OnScreen(box != null ? go.transform.TransformPoint(box.center) : go.transform.position);
	}

	/// <summary>A world point on screen, through the enabled camera of highest depth that has it in view.</summary>
	public static Vector2? OnScreen(Vector3 w)
	{
		Camera best = null;
		Vector3 s = Vector3.zero;
		foreach (GameObject o in Engine.Objects)
		{
			Camera c = o.GetComponent<Camera>();
			if (c == null || !c.enabled || !o.activeInHierarchy)
				continue;
			Vector3 p = c.WorldToScreenPoint(w);
			if (p.z > 0 && p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height && (best == null || c.depth > best.depth))
			{
				best = c;
				s = p;
			}
		}
		return best == null ? (Vector2?)null : new Vector2(s.x, s.y);
	}

	/// <summary>
	/// What is shown: active objects with an enabled renderer and their colour's alpha, TextMesh
	/// texts, each with its place on screen in pixels (and its scale where it is not 1; scaled to 0
	/// is not shown), GUITextures and the last frame's GUI labels.
	/// </summary>
	public static void PrintScreen()
	{
		TextWriter o = Console.Out;
		o.WriteLine("screen " + Application.loadedLevelName + " t=" + Time.time.ToString("0.00", CI));
		foreach (GameObject go in Engine.Objects)
		{
			float fScale = go.transform.lossyScale.x;
			if (!go.activeInHierarchy || fScale == 0)
				continue;
			Vector2? p = OnScreen(go.transform.position);
			string strWhere = (p == null ? "" : " at " + p.Value.x.ToString("0", CI) + "," + p.Value.y.ToString("0", CI))
				+ (Math.Abs(fScale - 1) > 1e-3f ? " scale " + A(fScale) : "");
			Renderer r = go.GetComponent<Renderer>();
			if (r != null && r.enabled)
				o.WriteLine("  " + PathOf(go) + " alpha " + A(r.sharedMaterial != null ? r.sharedMaterial.color.a : 1) + strWhere);
			TextMesh tm = go.GetComponent<TextMesh>();
			if (tm != null)
				o.WriteLine("  " + PathOf(go) + " text \"" + tm.text.Replace("\n", "\\n") + "\"" + strWhere);
			GUITexture g = go.GetComponent<GUITexture>();
			if (g != null && g.enabled)
				o.WriteLine("  " + PathOf(go) + " guitexture " + (g.texture != null ? g.texture.name : "none") + " alpha " + A(g.color.a));
		}
		foreach (string s in Engine.GuiLabels)
			o.WriteLine("  label \"" + s + "\"");
	}

	static string A(float f) { return f.ToString("0.00", CI); }

	static string PathOf(GameObject go)
	{
		string s = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			s = t.name + "/" + s;
		return s;
	}
}
