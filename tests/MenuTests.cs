/*
 * Runs the game's menus, dialogs and helper classes through scripted play and checks what the
 * player would see and hear. Each test begins with the inherited Start or StartStage, passing an
 * optional news address and commands such as wait, tap, key, down, move, up, type, pause and
 * resume, then continues with Run. It reads results from the scene through Go and Find, from the
 * recorded Log, from P.Stopped, and from the engine's recorded URLs and GUI labels. Several tests
 * call Start more than once, and later checks rely on what earlier launches left in PlayerPrefs
 * and in files under Dir.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	static string Level { get { return Application.loadedLevelName; } }
	static bool On(string strPath) { return Go(strPath) != null; }
	static void Co(IEnumerator e) { Find<GameInput>().StartCoroutine(e); }
	/// <summary>
	/// Splitting on s gives one more piece than there are matches, so "a-x-a" split on "a" gives
	/// three pieces and a count of two.
	/// </summary>
	int Count(string s) { return Log.Split(s).Length - 1; }
	/// <summary>
	/// Projects both world points with the camera and measures their on-screen distance, leaving
	/// out the depth that WorldToScreenPoint returns in z; screen points (100, 200) and (103, 204)
	/// give 5.
	/// </summary>
	static float Px(Camera c, Vector3 a, Vector3 b) { Vector3 d = c.WorldToScreenPoint(a) - c.WorldToScreenPoint(b); return new Vector2(d.x, d.y).magnitude; }

	// The news files in the test's own folder, served with a file:// address.
	string News(string strVersion, bool bTexture = true, bool bLink = true)
	{
		string d = Path.Combine(Dir, "news");
		Directory.CreateDirectory(d);
		// The folder is emptied first so each call describes one state: a null version writes no
		// version file, bTexture false writes no image, and bLink false writes no link file.
		foreach (string f in Directory.GetFiles(d)) File.Delete(f);
		if (strVersion != null) File.WriteAllText(Path.Combine(d, "version.txt"), strVersion);
		if (bTexture) File.WriteAllBytes(Path.Combine(d, "news.png"), new byte[] { 137, 80, 78, 71 });
		if (bLink) File.WriteAllText(Path.Combine(d, "link.txt"), "http://news.example/" + strVersion);
		return "file://" + d;
	}

	[Fact]
	public void TitleImagesFadeInTurnThenMenuFadesTheLastOut()
	{
		// With no news address, half a second in, the first title image is partway through its
		// fade-in; 2.7 s later the second image is showing, and 2 s after that the MainMenu level
		// is loaded.
		Start(null, "wait 0.5");
		GUITexture g = Find<TitileScreen>()._GUITexture;
		Assert.Equal("TitleImage1", g.texture.name);
		Assert.InRange(g.color.a, 0.2f, 0.3f);
		Run("wait 2.7");
		Assert.Equal("TitleImage2", g.texture.name);
		Assert.InRange(g.color.a, 0.05f, 0.2f);
		Run("wait 2");
		Assert.Equal("MainMenu", Level);
		// The overlay fades its image first while the background stays fully opaque, then fades
		// the background, and about two seconds after the load the overlay object is gone.
		FromTitileScreen ft = Find<FromTitileScreen>();
		Assert.InRange(ft._GUITextureImage.color.a, 0.1f, 0.9f);
		Assert.Equal(1f, ft._GUITextureBgrnd.color.a);
		Run("wait 1");
		Assert.Equal(0f, ft._GUITextureImage.color.a);
		Assert.InRange(ft._GUITextureBgrnd.color.a, 0.1f, 0.9f);
		Run("wait 1");
		Assert.Null(Find<FromTitileScreen>());

		// On a fresh launch, Escape one second in, while the title images are still running, stops
		// play and logs Application.Quit exactly once.
		Start(null, "wait 1", "key Escape");
		Assert.True(P.Stopped);
		Assert.Equal(1, Count("Application.Quit"));
	}

	[Fact]
	public void StageButtonFadesToTheStageAndBack_VolumeFollows()
	{
		Start(null, "wait 6", "tap BtnStrStage1");
		// The tap turns the fade camera on and game input off until the fade is over.
		FadeScreen fs = Find<FadeScreen>();
		Assert.True(fs._Camera.enabled);
		Assert.False(GameInput.IsActive);
		Run("wait 0.2");
		Assert.Equal("MainMenu", Level);
		float v = AudioListener.volume;
		Assert.InRange(v, 0.1f, 0.9f);
		// The volume follows the fade: it stays within 0.1 of one minus the blend, so a blend of
		// 0.4 gives a volume near 0.6.
		Assert.Equal(1 - fs._FadeInOut.Blend, v, 0.1f);
		Run("wait 0.1");
		Assert.True(AudioListener.volume < v);
		Run("wait 0.3");
		// The stage level loads about 0.6 s after the tap while the volume is still low. One
		// second later the volume is back at 1, the fade object and FadeScreen are off, input is
		// back on, and the same FadeScreen has survived the load.
		Assert.Equal("Game_music01", Level);
		Assert.InRange(AudioListener.volume, 0f, 0.5f);
		Run("wait 1");
		Assert.Equal(1f, AudioListener.volume);
		Assert.False(fs._FadeInOut.gameObject.activeSelf);
		Assert.False(fs.enabled);
		Assert.True(GameInput.IsActive);
		Assert.Same(fs, Find<FadeScreen>());

		// The second stage button leads to the second music level in the same way.
		Start(null, "wait 6", "tap BtnStrStage2", "wait 1.5");
		Assert.Equal("Game_music02", Level);
	}

	[Fact]
	public void ExitAsksToQuit_NoCloses_YesQuits_EscapeToo()
	{
		// Exit opens the confirm dialog showing only its quit-game text. NO closes it, and Escape
		// opens and closes it in turn without quitting; only YES stops play.
		Start(null, "wait 6", "tap BtnExit", "wait 1");
		Assert.True(On("DialogConfirm/TextQuitGame"));
		Assert.False(On("DialogConfirm/TextQuitStage") || On("DialogConfirm/TextDeleteSong"));
		Run("tap NO", "wait 1");
		Assert.False(On("DialogConfirm"));
		Run("key Escape", "wait 1");
		Assert.True(On("DialogConfirm/TextQuitGame"));
		Run("key Escape", "wait 1");
		Assert.False(On("DialogConfirm"));
		Assert.False(P.Stopped);
		Run("key Escape", "wait 1", "tap YES");
		Assert.True(P.Stopped);
		Assert.Equal(1, Count("Application.Quit"));
	}

	[Fact]
	public void CreditsScrollAndFollowADrag_BackOrEscapeReturns()
	{
		Start(null, "wait 6", "tap BtnCredits", "wait 1");
		Assert.True(On("Credits"));
		Assert.False(On("DialogMainMenu"));
		Transform s = Go("Credits/Scroll").transform;
		float y = s.position.y;
		Run("wait 1");
		// Left alone, the credits scroll up by about half a unit per second.
		Assert.InRange(s.position.y - y, 0.45f, 0.55f);
		y = s.position.y;
		// Moving touch 0 from (320, 600) to (320, 700) shifts the scroll by a further 1.0 to 1.1
		// units.
		Run("down 0 320 600", "move 0 320 700");
		Assert.InRange(s.position.y - y, 1.0f, 1.1f);
		// BtnBack and Escape both bring back the main menu dialog, and Escape here does not open
		// the confirm dialog.
		Run("up 0", "tap BtnBack", "wait 1");
		Assert.True(On("DialogMainMenu"));
		Assert.False(On("Credits"));
		Run("tap BtnCredits", "wait 1", "key Escape", "wait 1");
		Assert.True(On("DialogMainMenu"));
		Assert.False(On("Credits") || On("DialogConfirm"));
	}

	[Fact]
	public void LinksOpenTheirAddresses()
	{
		// The two link buttons each open their address once, recorded in the order they were
		// tapped.
		Start(null, "wait 6", "tap BtnMoreGames", "tap BtnIDLogo");
		Assert.Equal(new[] { "http://www.gamestudio.example/MoreGames/", "http://gamestudio.example" }, Engine.OpenedUrls);
	}

	[Fact]
	public void NewsShowsOncePerVersionFromTheFifthLaunch()
	{
		// Every Start here is a new launch against the same news folder; the first four launches
		// show no news.
		string url = News("3");
		for (int i = 1; i <= 4; i++)
		{
			Start(url, "wait 6");
			Assert.False(On("DialogNews"));
		}
		Start(url, "wait 6");
		// The fifth launch shows the news, and tapping the banner opens the address written in the
		// link file.
		Assert.True(On("DialogNews"));
		Run("tap Banner");
		Assert.Equal(new[] { "http://news.example/3" }, Engine.OpenedUrls);
		Run("tap DialogNews/BtnExit", "wait 1");
		Assert.False(On("DialogNews"));
		Assert.True(On("DialogMainMenu"));
		// Closing the news hands focus back to the main menu dialog.
		Assert.True(Find<DialogMainMenu>().IsActive);

		// A later launch with the same version does not show the news again.
		Start(url, "wait 6");
		Assert.False(On("DialogNews"));

		// A new version is shown at once. Escape closes it without opening the quit confirm, and
		// the shown version is saved under NewsVesrion.
		Start(News("4"), "wait 6");
		Assert.True(On("DialogNews"));
		Run("key Escape", "wait 1");
		Assert.False(On("DialogNews") || On("DialogConfirm"));
		Assert.True(On("DialogMainMenu"));
		Assert.Equal(4, PlayerPrefs.GetInt("NewsVesrion", -1));
	}

	[Fact]
	public void BadOrMissingNewsFilesAreReportedAsFailedDownloads()
	{
		// The handler counts every failure reported through the static event; it is removed in
		// finally, so runs in other tests are not counted.
		int nFails = 0;
		Action a = () => nFails++;
		IDNews.EventTextureFailDownloaded += a;
		try
		{
			// A version file that is not a number, a missing version file and a missing image each
			// report one failure and write their own log line.
			Start(News("three"), "wait 6");
			Assert.Equal(1, nFails);
			Assert.Contains("Niepoprawna zawartosc pliku txt", Log);
			Start(News(null), "wait 6");
			Assert.Equal(2, nFails);
			Assert.Contains("No text file with version number", Log);
			Start(News("5", false), "wait 6");
			Assert.Equal(3, nFails);
			Assert.Contains("No texture to download", Log);
			// The texture comes, the link does not: on the fifth launch the banner opens nothing.
			for (int i = 4; i <= 5; i++)
			{
				Start(News("6", true, false), "wait 6");
				// Launches four and five still report a failure each, yet the fifth launch shows
				// the dialog. Its NewsVersion stays -1, and the banner opens nothing.
				Assert.Equal(i, nFails);
			}
			Assert.True(On("DialogNews"));
			Assert.Equal(-1, Find<IDNews>().NewsVersion);
			Run("tap Banner");
			Assert.Empty(Engine.OpenedUrls);
		}
		finally { IDNews.EventTextureFailDownloaded -= a; }
		// The five Starts in the try block add up to five in NumGameEntered.
		Assert.Equal(5, PlayerPrefs.GetInt("NumGameEntered", 0));
	}

	[Fact]
	public void SessionAndEventsReachAnalytics()
	{
		// One stage start logs one session start and one timed stage event. Pausing ends that
		// event and logs leaving the stage, resuming starts it again, and the random button logs
		// its own event.
		StartStage(1);
		Assert.Equal(1, Count("Flurry: session started, key FLURRY_SECONDARY_KEY_PLACEHOLDER"));
		Assert.Equal(1, Count("Flurry: timed event started: Start Stage Game_music01"));
		Run("pause");
		Assert.Contains("Flurry: timed event ended: Start Stage Game_music01", Log);
		Assert.Contains("Flurry: event: Left Stage Game_music01", Log);
		Run("resume", "tap 4.BtnRandom");
		Assert.Equal(2, Count("Flurry: timed event started: Start Stage Game_music01"));
		Assert.Contains("Flurry: event: BtnRandomPressed", Log);
	}

	[Fact]
	public void FocusModalEscapeAndMenuAnimations()
	{
		Start(null, "wait 6");
		DialogMultiFadeInOut glow = Find<DialogMainMenu>()._GlowFadeInOut;
		TDialog confirm = DialogManager.singleton["DialogConfirm"];
		// These handlers record end-of-show and end-of-hide events in order, and the order is
		// checked at the end.
		List<string> vEnds = new List<string>();
		foreach (TDialog d in new[] { DialogManager.singleton["Credits"], confirm })
		{
			d.EvDialogEndShowing += n => vEnds.Add(n + " shown");
			d.EvDialogEndHiding += n => vEnds.Add(n + " hidden");
		}
		glow._EvHidingEnd += () => vEnds.Add("glow hidden");
		// The menu's fade and its glow's multi-fade end hidden; focus goes to Credits.
		Run("tap BtnCredits", "wait 2.2");
		Assert.False(On("DialogMainMenu"));
		Assert.False(glow.gameObject.activeSelf);
		Run("key Escape", "wait 1");
		Assert.True(On("DialogMainMenu"));
		Assert.True(glow.Visible);
		Assert.False(On("DialogConfirm"));
		// The modal confirm (bounce-scale) takes every touch, even outside it.
		Run("tap BtnExit", "wait 1");
		Assert.True(confirm.IsActive);
		// Under the modal confirm, taps on the logo and on a stage button do nothing: no URL opens
		// and the level stays MainMenu.
		Run("tap BtnIDLogo", "tap BtnStrStage1", "wait 1");
		Assert.Empty(Engine.OpenedUrls);
		Assert.True(On("DialogConfirm"));
		Assert.Equal("MainMenu", Level);
		Run("key Escape", "wait 1");
		Assert.False(On("DialogConfirm"));
		Assert.False(P.Stopped);
		// Once the confirm is gone, the logo works again and opens exactly one address.
		Run("tap BtnIDLogo");
		Assert.Single(Engine.OpenedUrls);
		// Credits finish showing, then the glow finishes hiding, then the credits hide after
		// Escape, and last the confirm shows and hides.
		Assert.Equal(new[] { "Credits shown", "glow hidden", "Credits hidden", "DialogConfirm shown", "DialogConfirm hidden" }, vEnds);
	}

	[Fact]
	public void StageDialogsScaleAndBounceFadeEndInTheirCallbacks()
	{
		StartStage(1);
		// Two taps on 1.BtnRecord a second apart do not open the keyboard at once; it opens one
		// second later.
		Run("tap 1.BtnRecord", "wait 1", "tap 1.BtnRecord");
		Assert.DoesNotContain("Keyboard open", Log);
		Run("wait 1");
		Assert.Contains("Keyboard open: New Song 1", Log);
		string strSong = Path.Combine(Dir, "Documents", "Song_2_0.dat");
		// The typed name does not write the song file straight away; the file appears under
		// Documents 1.5 s later.
		Run("type Abc");
		Assert.False(File.Exists(strSong));
		Run("wait 1.5");
		Assert.True(File.Exists(strSong));
		// Once the selector has scaled out, focus is back on the stage menu.
		Run("tap BtnClose", "wait 1", "key Escape", "wait 1");
		Assert.True(On("DialogConfirm/TextQuitStage"));
	}

	[Fact]
	public void FrameRateShownAsLabel()
	{
		Start(null, "wait 6");
		Assert.Equal(30, Application.targetFrameRate);
		// The only GUI label drawn is the frame rate. It is parsed with the invariant culture and
		// must be within half a frame of the 30 target.
		Assert.InRange(float.Parse(Assert.Single(Engine.GuiLabels), System.Globalization.CultureInfo.InvariantCulture), 29.5f, 30.5f);
	}

	[Fact]
	public void AssetBundlesFromMemoryFileOrDownload()
	{
		// The loader keeps bundles in static state, so it is cleared first; otherwise the first
		// call could be answered from memory.
		AssetBundleLoader.UnloadAll();
		Start(null);
		string src = Path.Combine(Dir, "b.unity3d"), saved = Path.Combine(Dir, "Documents", "Pack.assetbundle");
		string url = "file://" + src, bad = "file://" + Path.Combine(Dir, "none.unity3d");
		File.WriteAllBytes(src, Encoding.ASCII.GetBytes("UnityFS bundle"));
		AssetBundle got = null;
		string strFail = null;
		Action<AssetBundle, string> ok = (b, n) => got = b;
		Action<string> fail = e => strFail = e;

		Co(AssetBundleLoader.OpenBundleOrDownloadThanSave(null, "Pack", url, ok, fail));
		Run("wait 0.1");
		AssetBundle first = got;
		// The first load is named after the source file, b, is kept under Pack, and writes a
		// byte-for-byte copy to Documents/Pack.assetbundle.
		Assert.Equal("b", first.name);
		Assert.Same(first, AssetBundleLoader.GetBundle("Pack"));
		Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(saved));
		// From memory: the address is not read again.
		got = null;
		Co(AssetBundleLoader.OpenBundleOrDownloadThanSave(null, "Pack", bad, ok, fail));
		// got is already set with no Run in between, so a bundle held in memory is handed back
		// without a frame passing.
		Assert.Same(first, got);
		// From the saved file once unloaded.
		AssetBundleLoader.UnloadBundle("Pack");
		Assert.Null(AssetBundleLoader.GetBundle("Pack"));
		Co(AssetBundleLoader.OpenBundleOrDownloadThanSave(null, "Pack", bad, ok, fail));
		Run("wait 0.1");
		// Unloading destroyed the first bundle, so it now compares equal to null through Object's
		// operator; the bundle read back from the saved file is named Pack.
		Assert.True(first == null);
		Assert.Equal("Pack", got.name);
		// A broken saved file is downloaded again and overwritten.
		AssetBundleLoader.UnloadAll();
		File.WriteAllText(saved, "junk");
		Co(AssetBundleLoader.OpenBundleOrDownloadThanSave(null, "Pack", url, ok, fail));
		Run("wait 0.1");
		Assert.Equal("b", got.name);
		Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(saved));
		// An unreadable address with no saved file calls the fail handler and keeps nothing under
		// Gone.
		Co(AssetBundleLoader.OpenBundleOrDownloadThanSave(null, "Gone", bad, ok, fail));
		Run("wait 0.1");
		Assert.NotNull(strFail);
		Assert.Null(AssetBundleLoader.GetBundle("Gone"));

		// LoadScene keeps a download per address and version.
		got = null;
		Co(AssetBundleLoader.LoadScene("Scene", null, url, 1, ok, fail));
		Run("wait 0.1");
		Assert.Same(got, AssetBundleLoader.GetBundle("Scene"));
		// With the source deleted, version 1 still loads because its download was kept. Version 2
		// must fetch again, so it fails, logs the error and keeps nothing.
		File.Delete(src);
		AssetBundleLoader.UnloadBundle("Scene");
		Co(AssetBundleLoader.LoadScene("Scene", null, url, 1, ok, fail));
		Run("wait 0.1");
		Assert.NotNull(AssetBundleLoader.GetBundle("Scene"));
		AssetBundleLoader.UnloadBundle("Scene");
		strFail = null;
		Co(AssetBundleLoader.LoadScene("Scene", null, url, 2, ok, fail));
		Run("wait 0.1");
		Assert.NotNull(strFail);
		Assert.Contains("Error Loading Scene " + url, Log);
		Assert.Null(AssetBundleLoader.GetBundle("Scene"));
		AssetBundleLoader.UnloadAll();
		Assert.Null(AssetBundleLoader.GetBundle("Pack"));
	}

	[Fact]
	public void Util_SavedTimesAnglesLerps()
	{
		Start(null);
		// A time saved eight days ago reads back as about eight days, and a missing key gives
		// about zero. A value that is not a date gives exactly zero and logs the parse failure.
		Util.SaveTime("T", DateTime.Now.AddDays(-8));
		Assert.InRange(Util.GetPassedTimeSinceLastTime("T").TotalDays, 7.99, 8.01);
		Assert.InRange(Util.GetPassedTimeSinceLastTime("Missing").TotalSeconds, 0, 1);
		PlayerPrefs.SetString("T", "not a date");
		Assert.Equal(TimeSpan.Zero, Util.GetPassedTimeSinceLastTime("T"));
		Assert.Contains("Nie udało sie wczytywanie date", Log);
		// Angle is signed: forward to right is 90, and right to forward is -90.
		Assert.Equal(90f, Util.Angle(Vector3.forward, Vector3.right), 3);
		Assert.Equal(-90f, Util.Angle(Vector3.right, Vector3.forward), 3);
		// Lerp does not clamp t, so 0 to 10 at t = 2 gives 20. Slerp from 0 to 1 at 0.5 gives
		// about 0.7071, and Approximately with zero tolerance is false even for equal values.
		Assert.Equal(20f, Util.Lerp(0, 10, 2));
		Assert.Equal(0.7071f, Util.Slerp(0, 1, 0.5f), 3);
		Assert.False(Util.Approximately(1, 1, 0));
	}

	[Fact]
	public void ExtensionAudioSource_FadesEndInCallbacks()
	{
		Start(null);
		AudioSource a = new GameObject("Src").AddComponent<AudioSource>();
		// Four seconds of one-channel audio at 44100 samples per second.
		AudioClip clip = AudioClip.Create("c", 44100 * 4, 1, 44100, false, false);
		a.clip = clip;
		bool bOut = false, bIn = false;
		// A one-second fade-out is still playing at about half volume halfway through. After 1.1 s
		// the callback has run and the volume is 0.
		Co(a.fadeOut(1, () => bOut = true));
		Run("wait 0.5");
		Assert.True(a.isPlaying);
		Assert.InRange(a.volume, 0.4f, 0.6f);
		Run("wait 0.6");
		Assert.True(bOut);
		Assert.Equal(0f, a.volume);
		a.clip = null;
		// Fading in a clip to 0.8 over 0.5 s puts the clip on the source, passes through middle
		// volumes, and calls back with the volume at exactly 0.8.
		Co(a.fadeIn(clip, 0.5f, 0.8f, () => bIn = true));
		Run("wait 0.2");
		Assert.Same(clip, a.clip);
		Assert.InRange(a.volume, 0.1f, 0.7f);
		Run("wait 0.5");
		Assert.True(bIn);
		Assert.Equal(0.8f, a.volume);
	}

	[Fact]
	public void ManagerSortScale_DepthByHeightKeepsScreenPoint()
	{
		StartStage(1);
		ManagerSortScale m = ManagerSortScale.singleton;
		// Depth follows height: y 8 gives -0.5 and y -8 gives -5.5, while x 5 at y 0 gives -3, the
		// value midway between.
		Assert.Equal(-0.5f, m.GetPosZ(new Vector3(0, 8, 0)), 4);
		Assert.Equal(-5.5f, m.GetPosZ(new Vector3(0, -8, 0)), 4);
		Assert.Equal(-3f, m.GetPosZ(new Vector3(5, 0, 0)), 4);
		Camera c = Camera.main;
		// q and s both move p in depth but stay within half a pixel of it on screen, and s lies 22
		// plus p's depth from the camera.
		Vector3 p = new Vector3(2, -4, 0), q = m.GetVecPosZ(p), s = m.GetVecPosOnSlot(p);
		Assert.Equal(m.GetPosZ(p), q.z, 3);
		Assert.True(Px(c, p, q) < 0.5f);
		Assert.True(Px(c, p, s) < 0.5f);
		Assert.Equal(22 + m.GetPosZ(p), (c.transform.position - s).magnitude, 3);
	}

	[Fact]
	public void BorderedGUI_NineSliceKeepsCorners()
	{
		Start(null, "wait 6", "tap BtnExit", "wait 1");
		BorderedGUI b = Go("DialogConfirm/Frame").GetComponent<BorderedGUI>();
		Mesh m = b.GetComponent<MeshFilter>().mesh;
		// The confirm frame is a four-by-four grid of 16 vertices; its 9 quads of two triangles
		// use 54 indices.
		Assert.Equal(16, m.vertices.Length);
		Assert.Equal(54, m.triangles.Length);
		Assert.All(m.triangles, i => Assert.InRange(i, 0, 15));
		// Vertex 0 is the bottom-left corner and vertex 15 the top-right, so the frame is 5.4 by 4
		// and centred. The border is 0.3 units wide and takes 0.1 of the texture.
		Assert.Equal(new Vector3(-2.7f, -2, 0), m.vertices[0]);
		Assert.Equal(new Vector3(2.7f, 2, 0), m.vertices[15]);
		Assert.Equal(0.3f, m.vertices[5].x - m.vertices[0].x, 4);
		Assert.Equal(0.3f, m.vertices[15].y - m.vertices[11].y, 4);
		Assert.Equal(new Vector2(0, 1), m.uv[0]);
		Assert.Equal(new Vector2(0.1f, 0.9f), m.uv[5]);
		Assert.Equal(new Vector2(1, 0), m.uv[15]);
		// At 8 by 3 the border stays 0.3 and the middle widens, so x runs from -4 to 4.
		b.Wymiary = new Vector2(8, 3);
		b.UpdateSize();
		Assert.Equal(0.3f, m.vertices[5].x - m.vertices[0].x, 4);
		Assert.Equal(8f, m.vertices[3].x - m.vertices[0].x, 4);
		Assert.Equal(-4f, m.vertices[0].x, 4);
		// Anchored at its bottom left, the bottom row sits on Pozycja.
		b.Zaczepienie = BorderedGUI.eZaczepienie.LewyDolny;
		b.UpdateSize();
		Assert.Equal(Vector3.zero, m.vertices[12]);
	}

	[Fact]
	public void AudioFadeInOut_MonsterSongFadesInOnSlotAndOutHome()
	{
		StartStage(1);
		AudioFadeInOut f = Go("Monster2").GetComponent<AudioFadeInOut>();
		AudioSource a = f._AudioSource;
		// Dropping Monster2 on Slot1 starts its song fading in. A second later it plays at full
		// volume in step with the master's timeSamples.
		Run("down 0 Monster2", "move 0 Slot1", "up 0", "wait 0.1");
		Assert.True(a.isPlaying);
		Assert.InRange(a.volume, 0.01f, 0.5f);
		Run("wait 1");
		Assert.Equal(1f, a.volume);
		Assert.Equal(Synchro.singleton.Master.timeSamples, f.TimeSamples);
		// Dragging it elsewhere fades the song out and then stops it.
		Run("down 0 Monster2", "move 0 320 500", "up 0", "wait 0.1");
		Assert.InRange(a.volume, 0.5f, 0.99f);
		Run("wait 1");
		Assert.Equal(0f, a.volume);
		Assert.False(a.isPlaying);
	}

	[Fact]
	public void TSingleton_FirstKeptNextSceneTakesOver()
	{
		Start(null, "wait 6");
		DialogManager first = DialogManager.singleton;
		Assert.Same(Find<DialogManager>(), first);
		// The duplicate is added while its object is inactive and gets its _Dialogs before being
		// turned on. The first DialogManager stays the singleton, and the duplicate is logged.
		GameObject go = new GameObject("Dup");
		go.SetActive(false);
		go.AddComponent<DialogManager>()._Dialogs = new TDialog[0];
		go.SetActive(true);
		Assert.Same(first, DialogManager.singleton);
		Assert.Contains("Istnieje juz singleton typu DialogManager", Log);
		Run("tap BtnCredits", "wait 1");
		Assert.True(On("Credits"));
		// After the stage loads, the singleton's camera is the GUICamera of the new scene.
		Run("tap BtnBack", "wait 1", "tap BtnStrStage1", "wait 2");
		Assert.Equal("GUICamera", DialogManager.singleton._Camera.name);
	}

	[Fact]
	public void ConfirmAnswersReachOnlyTheCurrentAsker()
	{
		StartStage(1);
		// From the stage, Escape and YES lead back to MainMenu without stopping play. The next
		// confirm, answered NO from the menu, leaves the menu dialog active and logs no exception.
		Run("key Escape", "wait 1", "tap YES", "wait 2");
		Assert.Equal("MainMenu", Level);
		Assert.False(P.Stopped);
		Run("key Escape", "wait 1", "tap NO", "wait 1");
		Assert.Equal("MainMenu", Level);
		Assert.False(P.Stopped);
		Assert.DoesNotContain("Exception", Log);
		Assert.True(Find<DialogMainMenu>().IsActive);
	}
}
