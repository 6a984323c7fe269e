using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the player in-process, as example/ runs it, with its own data folder and captured output.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected Player P;
	readonly StringWriter m_Out = new StringWriter();
	readonly TextWriter m_OldOut = Console.Out;

	protected GameTest() { Console.SetOut(m_Out); }

	/// <summary>Starts at the title, as the program does; then runs the commands.</summary>
	protected void Start(string strNewsUrl = null, params string[] vCommands)
	{
		P = new Player(Dir, strNewsUrl);
		P.Start();
		Run(vCommands);
	}

	/// <summary>From the start into stage 1 or 2, its monsters loaded.</summary>
	protected void StartStage(int nStage)
	{
		Start(null, "wait 6", "tap BtnStrStage" + nStage, "wait 3");
	}

	protected void Run(params string[] vCommands)
	{
		foreach (string s in vCommands) P.Execute(s);
	}

	/// <summary>What was printed so far.</summary>
	protected string Log { get { return m_Out.ToString(); } }

	/// <summary>The first active component of the type in the scene.</summary>
	protected static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	protected static GameObject Go(string strPath) { return Player.Find(strPath); }

	public void Dispose()
	{
		if (P != null) P.Stop();
		Console.SetOut(m_OldOut);
		try { Directory.Delete(Dir, true); } catch (IOException) { }
	}
}
