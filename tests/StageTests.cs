/*
 * Exercises the music stage end to end by scripting taps, drags, typed text, key presses and waits
 * through the inherited Run and Start helpers, then checking state on MonsterManager, the slots,
 * the dialogs, PlayerPrefs and the saved song files. Small static accessors fetch singletons,
 * monsters, slots and dialogs by name so each assertion reads in the game's own terms. Most tests
 * open a stage with StartStage, and many first call Record to make one three-second song in slot
 * 0, which later steps play, delete, corrupt or overwrite. Tests that subscribe to static events
 * remove their handler in finally, so a failed assertion leaves no handler behind for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stage and MonsterManager's rules, driven from the start through the player.
public class StageTests : GameTest
{
	static MonsterManager MM { get { return MonsterManager.singleton; } }
	/// <summary>
	/// Looks a monster up by its scene name, so M(2) is the item indexed as "Monster2".
	/// </summary>
	static Item M(int n) { return MM["Monster" + n]; }
	/// <summary>
	/// Slot numbers here are 1-based to match the scene names Slot1, Slot2; S(1) reads index 0 of
	/// the slot list.
	/// </summary>
	static Slot S(int n) { return SlotManager.singleton._Slots[n - 1]; }
	static DialogStageMenu Menu { get { return Find<DialogStageMenu>(); } }
	static bool Shown(string s) { return TSingleton<DialogManager>.singleton.IsDialogVisible(s); }
	static T D<T>(string s) where T : TDialog { return (T)TSingleton<DialogManager>.singleton[s]; }
	static DialogSongSelector Sel { get { return D<DialogSongSelector>("DialogSongSelector"); } }
	/// <summary>
	/// Reads the name-and-time label of a selector slot by 0-based index, e.g.
	/// "&lt;b&gt;Tune&lt;/b&gt;\n(00:03)" or one containing "Empty".
	/// </summary>
	static string SlotText(int i) { return Sel._Slots[i]._TextNameTime.text; }
	static string Playing { get { return D<DialogNowPlaying>("DialogNowPlaying")._SongName.text; } }
	/// <summary>
	/// Stage 1 with song slot 0 maps to the "2_0" suffix; stage 2 uses "3_0", as
	/// SongsAreKeptPerStage checks.
	/// </summary>
	string File0 { get { return Path.Combine(Dir, "Documents", "Song_2_0.dat"); } }

	// A 3 s song: Monster2 dragged onto Slot1 a second in; then named.
	void Record(string strName)
	{
		// The first BtnRecord tap starts recording, the drag lands a second in, and the second tap
		// comes about three seconds after the first, so the stored length falls between 3 and 3.2
		// s; the typed name then goes to the keyboard that opens on stopping.
		Run("tap 1.BtnRecord", "wait 1", "down 0 Monster2", "move 0 Slot1", "up 0", "wait 2", "tap 1.BtnRecord", "wait 1.5", "type " + strName, "wait 2", "tap BtnClose", "wait 1");
	}

	[Fact]
	public void StageLoadsMonstersOneByOneThenStarts()
	{
		Start(null, "wait 6", "tap BtnStrStage1");
		// Counting below must begin on the stage's first frame, so this waits until Game_music01
		// is the loaded level.
		while (Application.loadedLevelName != "Game_music01")
			P.Frame();
		List<int> vLoaded = new List<int>(), vPlaying = new List<int>();
		// Over eight frames one more monster appears each frame up to six; none plays until the
		// sixth, when all six start together, and input and the stage menu stay off while fewer
		// than six exist.
		for (int i = 0; i < 8; i++)
		{
			P.Frame();
			vLoaded.Add(MM._Monsters.Count(m => m != null));
			vPlaying.Add(MM._Monsters.Count(m => m != null && m.audio.isPlaying));
			if (vLoaded.Last() < 6)
				Assert.False(GameInput.IsActive || Menu.enabled);
		}
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 6, 6 }, vLoaded);
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 6, 6, 6 }, vPlaying);
		Assert.True(GameInput.IsActive && Menu.enabled && Menu._AnimShow.isPlaying);
		AccelLights al = Go("AccelLights").GetComponent<AccelLights>();
		// The lights' enter animation runs first and the component is only enabled once it ends,
		// about 1.2 s later.
		Assert.True(al._AnimEnter.isPlaying && !al.enabled);
		Run("wait 1.2");
		Assert.True(al.enabled);
	}

	[Fact]
	public void DragOntoSlotSwapsAndGoesHome()
	{
		StartStage(1);
		int nIn = 0, nOut = 0;
		Action enter = () => nIn++, leave = () => nOut++;
		Item.EventMonsterEnteredStage += enter;
		Item.EventMonsterLeftStage += leave;
		try
		{
			Vector3 vHome = M(2).transform.position;
			Run("down 0 Monster2", "move 0 320 700", "wait 0.1");
			// Grabbing plays the grab sound and hides the monster's shadow until it is dropped.
			Assert.True(MM._SfxMonterGrabbed.isPlaying && !M(2)._Shadow.gameObject.activeSelf);
			Vector2 p = Player.OnScreen(M(2).transform.position).Value;
			// The horizontal tolerance is 5 px while the vertical one is 40 px; stage 2 checks
			// both within 2 px.
			Assert.True(Mathf.Abs(p.x - 320) < 5 && Mathf.Abs(p.y - 700) < 40, p.ToString());
			Run("move 0 Slot1", "up 0");
			Assert.True(M(2)._Shadow.gameObject.activeSelf);
			Assert.Same(S(1), M(2).COSlot);
			Assert.Same(M(2), S(1).COMonsterOnSlot);
			Assert.True(M(2).audio.isPlaying && !M(2).audio.mute);
			// The dropped monster's audio must join the master track within 1500 samples either
			// way, not restart from zero.
			Assert.InRange(M(2).audio.timeSamples - Synchro.singleton.Master.timeSamples, -1500, 1500);
			Assert.Equal(1, nIn);
			// Monster3 goes onto Slot2, then onto Slot1 held by Monster2: the two swap, Monster2
			// ending on Slot2, and since neither leaves the stage the left count stays 0.
			Run("wait 1", "down 0 Monster3", "move 0 Slot2", "up 0", "wait 1", "down 0 Monster3", "move 0 Slot1", "up 0", "wait 1");
			Assert.Same(S(1), M(3).COSlot);
			Assert.Same(S(2), M(2).COSlot);
			Assert.True(nIn == 2 && nOut == 0);
			// From off the stage onto a taken slot: the one there goes home.
			Run("down 0 Monster4", "move 0 Slot1", "up 0", "wait 1");
			Assert.Same(S(1), M(4).COSlot);
			Assert.False(M(3).IsOnStage);
			Assert.Equal(1, nOut);
			// A drop away from every slot sends the monster home: it leaves the stage, frees its
			// slot, and after two seconds sits within 0.1 of its starting position.
			Run("down 0 Monster2", "move 0 320 300", "up 0", "wait 2");
			Assert.False(M(2).IsOnStage);
			Assert.Null(S(2).COMonsterOnSlot);
			Assert.Equal(2, nOut);
			Assert.True((M(2).transform.position - vHome).magnitude < 0.1f);
		}
		finally
		{
			Item.EventMonsterEnteredStage -= enter;
			Item.EventMonsterLeftStage -= leave;
		}
	}

	[Fact]
	public void TwoFingersDragTwoMonsters()
	{
		StartStage(1);
		// Finger 1 lifts first, so Monster3 lands while Monster2, still held, is not yet counted
		// as on stage.
		Run("down 0 Monster2", "down 1 Monster3", "move 0 Slot1", "move 1 Slot2", "up 1");
		Assert.Same(S(2), M(3).COSlot);
		Assert.False(M(2).IsOnStage);
		Run("up 0");
		Assert.Same(S(1), M(2).COSlot);
	}

	[Fact]
	public void Stage2_MonsterDrawnUnderFingerAndOnSlot()
	{
		StartStage(2);
		Run("down 0 Monster3", "move 0 100 900");
		Vector2 p = Player.OnScreen(M(3).transform.position).Value;
		Assert.True((p - new Vector2(100, 900)).magnitude < 2, p.ToString());
		Run("move 0 Slot2", "up 0", "wait 2");
		Assert.Same(S(2), M(3).COSlot);
		p = Player.OnScreen(M(3).transform.position).Value;
		Assert.True((p - Player.OnScreen(S(2).transform.position).Value).magnitude < 2, p.ToString());
	}

	[Fact]
	public void RandomizerActsEveryOtherLoopUntilOff()
	{
		StartStage(2);
		List<int> vCounts = new List<int>();
		// Records how many monsters are on stage each time a loop ends.
		Action<int, int> loop = (n, s) => vCounts.Add(MM.NumMonstersOnStage);
		Synchro.EventLoop += loop;
		try
		{
			Run("tap 4.BtnRandom");
			Assert.True(MM.RandomEnabled && Menu._BtnRandomGlow.activeSelf);
			Assert.Equal(1, MM.NumMonstersOnStage);
			Run("wait 25");
			// Turning random on adds one monster at once; later loop counts read 1, 2, 2, 3, one
			// more every other loop.
			Assert.Equal(new[] { 1, 2, 2, 3 }, vCounts.Take(4));
			Run("tap 4.BtnRandom");
			Assert.False(MM.RandomEnabled || Menu._BtnRandomGlow.activeSelf);
			int nCount = MM.NumMonstersOnStage;
			vCounts.Clear();
			// Thirteen seconds covers two loop events here, and with random off both keep the
			// count unchanged.
			Run("wait 13");
			Assert.Equal(new[] { nCount, nCount }, vCounts);
		}
		finally { Synchro.EventLoop -= loop; }
	}

	[Fact]
	public void Randomizer_KeepsMinimumOnStage()
	{
		StartStage(2);
		List<int> vCounts = new List<int>();
		Action<int, int> loop = (n, s) => vCounts.Add(MM.NumMonstersOnStage);
		Synchro.EventLoop += loop;
		try
		{
			Run("tap 4.BtnRandom", "wait 240");
			// Random play may remove monsters but, once the count first reaches the minimum, it
			// never drops below it again over 240 s, while reaching 5 at some point.
			int nFirst = vCounts.IndexOf(MM._RandomMinNumMonsterOnScene);
			Assert.True(nFirst > 0);
			Assert.Contains(5, vCounts);
			Assert.All(vCounts.Skip(nFirst), n => Assert.True(n >= MM._RandomMinNumMonsterOnScene));
		}
		finally { Synchro.EventLoop -= loop; }
	}

	[Fact]
	public void RecordSavesToFirstEmptySlot()
	{
		StartStage(1);
		// The folder button fading out with the others opens nothing.
		Run("tap 1.BtnRecord", "tap 2.BtnFolder", "wait 1");
		Assert.True(Menu._BtnRecordGlow.activeSelf);
		Assert.False(Menu._BtnFolderFade.Visible || Menu._BtnRandomFade.Visible || Menu._BtnPlayFade.Visible || Shown("DialogSongSelector"));
		Run("wait 2", "tap 1.BtnRecord", "wait 1.5");
		Assert.True(Shown("DialogSongSelector"));
		Assert.Contains("Keyboard open: New Song 1", Log);
		Run("type A very long song name", "wait 2");
		Assert.True(File.Exists(File0));
		// Typed "A very long song name" is kept as its first 16 characters, "A very long song".
		Assert.Equal("A very long song", PlayerPrefs.GetString("SongName_2_0", ""));
		Assert.InRange(PlayerPrefs.GetFloat("SongLength_2_0", 0), 3f, 3.2f);
		Assert.Contains("<b>A very long song</b>\n(00:03)", SlotText(0));
		Assert.Contains("Empty", SlotText(1));
		Assert.True(Menu._BtnFolderFade.Visible && Menu._BtnFolderGlow.activeSelf);
	}

	[Fact]
	public void PlaySavedSongAfterStageReload()
	{
		StartStage(1);
		Record("Tune");
		// Escape and YES leave to the main menu and BtnStrStage1 reopens the stage, so the song
		// must be read back from storage.
		Run("key Escape", "wait 1", "tap YES", "wait 3", "tap BtnStrStage1", "wait 3", "tap 2.BtnFolder", "wait 1", "tap SongSlot1/BtnPlay");
		// Loading shows DialogWait first and clears the stage before playback places anything.
		Assert.True(Go("DialogWait").activeSelf);
		Assert.False(M(2).IsOnStage);
		Run("wait 1");
		Assert.True(Shown("DialogNowPlaying"));
		Assert.False(Shown("DialogSongSelector") || Menu._BtnRecordFade.Visible);
		Run("wait 1");
		Assert.Same(S(1), M(2).COSlot);
		// Monster2 was dropped one second into recording, so it lands on Slot1 at 00:01 of the
		// 00:03 song.
		Assert.Contains("Tune</b> (00:01 / 00:03)", Playing);
		Run("wait 3");
		Assert.Contains("(00:03 / 00:03)", Playing);
		// At the song's end the playing dialog closes and the record and folder buttons come back.
		Assert.False(Shown("DialogNowPlaying"));
		Assert.True(Menu._BtnRecordFade.Visible && Menu._BtnFolderFade.Visible);
		Run("tap 2.BtnFolder", "wait 1", "tap SongSlot1/BtnPlay", "wait 1.5");
		Assert.True(Shown("DialogNowPlaying"));
		Run("tap ButtonStop", "wait 1");
		Assert.False(Shown("DialogNowPlaying"));
		Assert.True(Menu._BtnRecordFade.Visible);
		Assert.DoesNotContain("Exception", Log);
	}

	[Fact]
	public void SongsAreKeptPerStage()
	{
		StartStage(1);
		Record("Tune");
		Run("key Escape", "wait 1", "tap YES", "wait 3", "tap BtnStrStage2", "wait 3");
		Assert.Contains("Empty", SlotText(0));
		Record("Other");
		Assert.True(File.Exists(File0) && File.Exists(Path.Combine(Dir, "Documents", "Song_3_0.dat")));
		Assert.Equal("Tune", PlayerPrefs.GetString("SongName_2_0", ""));
		Assert.Equal("Other", PlayerPrefs.GetString("SongName_3_0", ""));
	}

	[Fact]
	public void FailedLoad_PlaysNothing()
	{
		StartStage(1);
		Record("Tune");
		// Six bytes replace the saved song so that loading it fails with a warning instead of
		// playing.
		File.WriteAllBytes(File0, new byte[6]);
		Run("tap 2.BtnFolder", "wait 1", "tap SongSlot1/BtnPlay", "wait 2");
		Assert.Contains("Warning: Song 2_0 not loaded", Log);
		Assert.False(Shown("DialogNowPlaying"));
		Assert.True(Menu._BtnRecordFade.Visible);
	}

	[Fact]
	public void FailedSave_IsReportedAndStoresNoLength()
	{
		// A directory at the song file's path makes the save fail, and then no length is stored.
		Directory.CreateDirectory(File0);
		StartStage(1);
		Record("Tune");
		Assert.Contains("Warning: Song 2_0 not saved", Log);
		Assert.False(PlayerPrefs.HasKey("SongLength_2_0"));
	}

	[Fact]
	public void Save_OverwritesStaleLongerFile()
	{
		StartStage(1);
		// A 4096-byte file already sits at the path, so the recorded save must replace it entirely
		// for playback to work.
		File.WriteAllBytes(File0, Enumerable.Repeat((byte)0xFF, 4096).ToArray());
		Record("Tune");
		Run("tap 2.BtnFolder", "wait 1", "tap SongSlot1/BtnPlay", "wait 1");
		Assert.True(Shown("DialogNowPlaying"));
		Assert.False(M(2).IsOnStage);
		Run("wait 1");
		Assert.Same(S(1), M(2).COSlot);
	}

	[Fact]
	public void DeleteAsksThenYesRemovesSong()
	{
		StartStage(1);
		Record("Tune");
		Run("tap 2.BtnFolder", "wait 1", "tap SongSlot1/BtnDelete", "wait 1");
		DialogConfirm c = D<DialogConfirm>("DialogConfirm");
		// One confirm dialog serves both delete and quit; only the matching text is shown.
		Assert.True(Shown("DialogConfirm") && c._TextDeleteSong.activeSelf && !c._TextQuitStage.activeSelf);
		Run("tap NO", "wait 1");
		Assert.Contains("Tune", SlotText(0));
		Assert.True(File.Exists(File0) && PlayerPrefs.HasKey("SongLength_2_0"));
		Run("tap SongSlot1/BtnDelete", "wait 1", "tap YES", "wait 1");
		Assert.Contains("Empty", SlotText(0));
		// An emptied slot has no play button.
		Assert.Null(Go("SongSlot1/BtnPlay"));
		Assert.False(File.Exists(File0) || PlayerPrefs.HasKey("SongLength_2_0") || PlayerPrefs.HasKey("SongName_2_0"));
	}

	[Fact]
	public void AllSlotsFullRecordDeletesFirst()
	{
		StartStage(1);
		for (int i = 1; i <= 4; i++)
			Record("Song" + i);
		// All four song slots are full, so the record button shows as disabled.
		Assert.True(Menu._BtnRecordDisabled.activeSelf);
		// Closed without a delete, the selector starts nothing.
		Run("tap 1.BtnRecord", "wait 1", "tap BtnClose", "wait 1");
		Assert.False(Menu._BtnRecordGlow.activeSelf || Sel.DeleteSongToRecord);
		Run("tap 1.BtnRecord", "wait 1");
		Assert.True(Shown("DialogSongSelector") && Sel.DeleteSongToRecord);
		// In delete mode the selector shows no play buttons.
		Assert.Null(Go("SongSlot2/BtnPlay"));
		Run("tap SongSlot2/BtnDelete", "wait 1", "tap YES", "wait 1");
		// Deleting alone does not start recording; it begins when the selector is closed.
		Assert.False(Menu._BtnRecordGlow.activeSelf || Menu._BtnRecordDisabled.activeSelf);
		Run("tap BtnClose", "wait 1");
		Assert.True(Menu._BtnRecordGlow.activeSelf);
		Run("tap 1.BtnRecord", "wait 1.5");
		// The new song is named after the freed slot, SongSlot2, so the keyboard opens with "New
		// Song 2".
		Assert.EndsWith("Keyboard open: New Song 2", Log.Trim());
		Assert.DoesNotContain("Exception", Log);
	}

	[Fact]
	public void PlayScriptedLoopsHeldSongAndEndsRandom()
	{
		StartStage(1);
		Record("Tune");
		Run("tap 4.BtnRandom", "wait 0.5");
		Assert.True(MM.RandomEnabled);
		Run("tap 3.BtnPlayScripted", "wait 0.3");
		// Scripted play turns random off and empties the stage before playing the held song.
		Assert.False(MM.RandomEnabled || Menu._BtnRandomGlow.activeSelf);
		Assert.True(Menu._BtnPlayGlow.activeSelf);
		Assert.Equal(0, MM.NumMonstersOnStage);
		Run("wait 1");
		Assert.Same(S(1), M(2).COSlot);
		// The three-second song ends about 3.5 s after the start, removing Monster2, then loops
		// and places it again one second later.
		Run("wait 2.2");
		Assert.False(M(2).IsOnStage);
		Run("wait 1");
		Assert.Same(S(1), M(2).COSlot);
		Run("tap 3.BtnPlayScripted", "wait 2");
		// Stopping scripted play leaves the last placed monster on its slot.
		Assert.False(Menu._BtnPlayGlow.activeSelf);
		Assert.Same(S(1), M(2).COSlot);
	}

	[Fact]
	public void RandomPressEndsScriptedPlay()
	{
		StartStage(1);
		Record("Tune");
		Run("tap 3.BtnPlayScripted", "wait 1.5", "tap 4.BtnRandom", "wait 2.5");
		Assert.True(MM.RandomEnabled);
		Assert.Same(S(1), M(2).COSlot);
	}

	[Fact]
	public void QuitStageConfirmsThenFadesToMainMenu()
	{
		StartStage(1);
		DialogConfirm c = D<DialogConfirm>("DialogConfirm");
		Run("key Escape", "wait 1");
		Assert.True(Shown("DialogConfirm") && c._TextQuitStage.activeSelf && !c._TextDeleteSong.activeSelf);
		// MonsterManager stays disabled while the confirm dialog is open and is enabled again on
		// NO.
		Assert.False(MM.enabled);
		Run("tap NO", "wait 1");
		Assert.False(Shown("DialogConfirm"));
		Assert.True(MM.enabled);
		// The menu starts hidden: 5.BtnMainMenu first shows it; Fredzel hides it again.
		Run("tap 5.BtnMainMenu", "wait 1", "tap Fredzel", "wait 1", "tap 5.BtnMainMenu", "wait 1");
		Assert.False(Shown("DialogConfirm"));
		Run("tap 5.BtnMainMenu", "wait 1");
		Assert.True(Shown("DialogConfirm") && c._TextQuitStage.activeSelf);
		// Tapping the stage banner does not stop Escape from opening the quit confirm.
		Run("tap NO", "wait 1", "tap DialogStageBanner", "key Escape", "wait 1");
		Assert.True(Shown("DialogConfirm"));
		Run("tap YES", "wait 0.5");
		// After YES the audio volume fades down before the main menu loads.
		Assert.True(AudioListener.volume < 1);
		Run("wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	// With random on, play scripted, record and a saved song's start each switch it
	// off and raise EventRandomEnabled, which nothing subscribes to.
	[Fact]
	public void RandomOnThenPlayRecordOrSavedSongThrowsNothing()
	{
		StartStage(1);
		Run("tap 4.BtnRandom", "tap 3.BtnPlayScripted", "tap 4.BtnRandom");
		Record("Tune");
		Run("tap 4.BtnRandom", "tap 2.BtnFolder", "wait 1", "tap SongSlot1/BtnPlay", "wait 1");
		// Starting a saved song turns random off and clears the stage before placing Monster2.
		Assert.False(MM.RandomEnabled || M(2).IsOnStage);
		Run("wait 1");
		Assert.Same(S(1), M(2).COSlot);
		Assert.DoesNotContain("Exception", Log);
		Assert.DoesNotContain("not loaded", Log);
	}

	// A monster of weight 0 is never drawn while another has weight.
	[Fact]
	public void RandomAddSkipsZeroWeights()
	{
		StartStage(1);
		// Every monster gets weight 0 except Monster4, so the single monster added on turning
		// random on must be Monster4.
		foreach (Item m in MM._Monsters)
			m._RandomSongValue = 0;
		M(4)._RandomSongValue = 1;
		Run("tap 4.BtnRandom");
		Assert.True(M(4).IsOnStage);
		Assert.Equal(1, MM.NumMonstersOnStage);
	}
}
