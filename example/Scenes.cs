// The player's scenes: the engine's part that its editor would have saved. Each level the game
// loads by name is laid out here with the objects, components, field values and placeholder art
// (blank textures, silent clips of a set length, materials with a colour) that the scripts read.
// Layout: dialogs live in their own space, 100 pixels a unit, seen by an orthographic camera (the
// main camera in MainMenu, GUICamera at x = 100 on the stages); FadeScreen's quad and camera sit at
// x = -100; a stage's world is seen by the main camera from z = -22 on stage 1, z = -5000 on
// stage 2 (about 71 pixels a unit at z = 0). Dialog colliders are on layer 8, monsters on layer 9,
// everything else on layer 0.
using UnityEngine;

/// <summary>
/// Builds each level's objects in code when it loads: Build adds a GameInput, then picks by level
/// name the title screen, the main menu or one of two stages, and an unknown name gets nothing
/// more. The level methods assemble managers and dialogs from the part builders. Those use the
/// helpers below for objects, coloured Diffuse materials, box colliders, silent clips, cameras and
/// animations with events. A dialog is finished by Done only after its children exist, and each
/// DialogManager receives its dialog array last. Stages also hand the monster objects to Engine as
/// resources, and the crystal sounds, the AdMobAdapter and the dancer's effect as prefabs.
/// </summary>
public static class Scenes
{
	/// <summary>Base address of the news files (version.txt, news.png, link.txt); null fetches none.</summary>
	public static string NewsUrl;

	/// <summary>
	/// The full-screen dialog size in units. With H / 2 as an orthographic size a camera sees
	/// exactly H units tall, and at 100 pixels a unit W by H is 640 by 1136 pixels.
	/// </summary>
	const float W = 6.4f, H = 11.36f;
	const int DIALOG_LAYER = 8, MONSTER_LAYER = 9;
	static readonly Color Navy = new Color(0.1f, 0.15f, 0.35f), Grey = new Color(0.6f, 0.6f, 0.65f),
		Green = new Color(0.2f, 0.7f, 0.3f), Red = new Color(0.8f, 0.2f, 0.2f), Gold = new Color(1f, 0.8f, 0.2f),
		Teal = new Color(0.1f, 0.6f, 0.6f), Cyan = new Color(0.4f, 0.9f, 1f);

	/// <summary>The product id that DonateMonster's purchase switch credits, read from its code, as
	/// the editor's inspector would have held it.</summary>
	static string DonationProductId()
	{
		// Only a non-public instance method of exactly this name matches; its body is then scanned
		// as raw IL bytes, not run.
		System.Reflection.MethodInfo mi = typeof(DonateMonster).GetMethod("EvPurchaseSuccesfull", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		byte[] il = mi.GetMethodBody().GetILAsByteArray();
		// The bound i + 4 < Length keeps the four operand bytes after the opcode inside the array;
		// il[i + 4] is the high byte of the little-endian token that ToInt32 reads from i + 1. The
		// first match wins, so the earliest such literal in the body is the one returned.
		for (int i = 0; i + 4 < il.Length; i++)
			if (il[i] == 0x72 && il[i + 4] == 0x70) // ldstr of a string token
				return mi.Module.ResolveString(System.BitConverter.ToInt32(il, i + 1));
		// With no such literal the donation monster is given a null product id.
		return null;
	}

	/// <summary>
	/// Every level, whatever its name, starts with a new GameInput object; the name must match a
	/// case exactly, or nothing else is built.
	/// </summary>
	public static void Build(string strLevel)
	{
		new GameObject("GameInput").AddComponent<GameInput>();
		switch (strLevel)
		{
		case "TitleScreen": TitleScreen(); break;
		case "MainMenu": MainMenu(); break;
		case "Game_music01": Stage(true); break;
		case "Game_music02": Stage(false); break;
		}
	}

	#region Scenes
	static void TitleScreen()
	{
		Cam("Main Camera", null, 0, 0, -10, true, H / 2, 0).tag = "MainCamera";
		GameObject go = Obj("TitileScreen", null, 0, 0, 0);
		// The GUITexture sits on the same object as TitileScreen, which gets both title images as
		// an array in this order.
		TitileScreen t = go.AddComponent<TitileScreen>();
		t._GUITexture = go.AddComponent<GUITexture>();
		t.TitleImages = new Texture[] { Tex("TitleImage1"), Tex("TitleImage2") };
	}

	static void MainMenu()
	{
		Camera cam = Cam("Main Camera", null, 0, 0, -10, true, H / 2, 0);
		cam.tag = "MainCamera";
		// Before FadeScreen, which marks the scene as entered from the menu when it first wakes.
		GameObject go = Obj("FromTitileScreen", null, 0, 0, 0);
		FromTitileScreen ft = go.AddComponent<FromTitileScreen>();
		ft.TitleImage = Tex("TitleImage2");
		ft.TitleBackground = Tex("TitleBackground");
		// Both GUITextures are children of FromTitileScreen and show the same texture objects held
		// in its fields, the background made first.
		ft._GUITextureBgrnd = GuiTexture("TitleBackground", go.transform, ft.TitleBackground);
		ft._GUITextureImage = GuiTexture("TitleImage", go.transform, ft.TitleImage);
		// In MainMenu the dialogs sit around x = 0, so the manager is given the main camera rather
		// than a separate GUI camera.
		DialogManager dm = Obj("DialogManager", null, 0, 0, 0).AddComponent<DialogManager>();
		dm._Camera = cam;
		BuildFadeScreen();
		FrameRateManager fr = Obj("FrameRateManager", null, 0, 0, 0).AddComponent<FrameRateManager>();
		fr._FPS = 30;
		fr._ScreenPos = new Vector2(10, 10);

		// Dialog depths: the menu at z = 4, credits at 3, news at 2 and the confirm box at 1. With
		// the camera at z = -10 looking along +z, a smaller z is nearer, so each of those dialogs
		// lies in front of the menu.
		DialogMainMenu mm = Dialog<DialogMainMenu>("DialogMainMenu", 0, 0, 4, W, H, Navy);
		Transform t = mm.transform;
		// Only the stage and exit buttons are kept in fields; each button is a coloured quad at
		// local z -0.05 (world 3.95) with a box collider of the given size.
		mm._StrStage1 = Button("BtnStrStage1", t, 0, 2.2f, 4, 1.2f, Teal);
		mm._StrStage2 = Button("BtnStrStage2", t, 0, 0.6f, 4, 1.2f, Teal);
		Button("BtnCredits", t, 0, -1, 3, 1, Teal);
		// More games and exit share a row: centres at ±1.5 and a width of 2.6 put their inner
		// edges at ±0.2, leaving a 0.4 gap between them.
		Button("BtnMoreGames", t, -1.5f, -2.6f, 2.6f, 1, Teal);
		mm._BtnExit = Button("BtnExit", t, 1.5f, -2.6f, 2.6f, 1, Red);
		Button("BtnIDLogo", t, 0, -4.4f, 2, 1, Grey);
		// A 0.5 s clip on the menu root itself, kept in no field, while the button sound gets its
		// own child object.
		Sound(mm.gameObject, "SfxStagePressed", 0.5f);
		mm._SfxBtnPressed = Sound(Obj("SfxBtnPressed", t, 0, 0, 0), "SfxBtnPressed", 0.2f);
		// Shown from the start (not hidden on awake); the returned fade is handed to the glow
		// fader below as the menu's fade.
		DialogFadeInOut fade = Done<DialogFadeInOut>(mm, false);
		// The stage buttons' glows, faded in turn while the menu shows (not part of the menu's fade).
		// Not under the menu, which goes inactive once hidden: the glow's own hide must run to its end.
		GameObject glow = Obj("Glow", null, 0, 0, 3.8f);
		mm._Stage1Glow = Quad("Stage1Glow", glow.transform, 0, 2.2f, Gold);
		mm._StrStage1Glow = Quad("StrStage1Glow", glow.transform, 0, 2.2f, Gold);
		mm._Stage2Glow = Quad("Stage2Glow", glow.transform, 0, 0.6f, Gold);
		mm._StrStage2Glow = Quad("StrStage2Glow", glow.transform, 0, 0.6f, Gold);
		mm._GlowFadeInOut = InOut<DialogMultiFadeInOut>(glow, false);
		mm._GlowFadeInOut._MainMenuDialogFadeInOut = fade;
		// One render pack per stage: the button glow and its label glow are grouped so they fade
		// together.
		mm._GlowFadeInOut._RenderersPack = new[] { Pack(mm._Stage1Glow, mm._StrStage1Glow), Pack(mm._Stage2Glow, mm._StrStage2Glow) };

		DialogCredits cr = Dialog<DialogCredits>("Credits", 0, 0, 3, W, H, Navy);
		// The scroll starts 1.5 below the dialog's centre, and its six lines step down 0.8 each,
		// from local y 0 to -4 (world -1.5 to -5.5).
		cr._Scroll = Obj("Scroll", cr.transform, 0, -1.5f, -0.1f);
		string[] vLines = { "Credits", "Game design", "Programming", "Graphics", "Music", "Thanks for playing!" };
		for (int i = 0; i < vLines.Length; i++)
			Text("Line" + (i + 1), cr._Scroll.transform, 0, -0.8f * i, vLines[i]);
		cr._ScrollSpeed = 0.5f;
		cr._MaxPosY = 8;
		Button("BtnBack", cr.transform, 0, -4.8f, 2.4f, 1, Teal);
		Sound(cr.gameObject, "SfxBack", 0.2f);
		// Credits, like the news and confirm dialogs, start hidden; only the main menu shows when
		// the scene opens.
		Done<DialogFadeInOut>(cr, true);

		DialogNews dn = Dialog<DialogNews>("DialogNews", 0, 0, 2, 5.6f, 8, Grey);
		// The banner is a white 5 by 6.4 button whose renderer becomes the IDNews board.
		GameObject banner = Button("Banner", dn.transform, 0, -0.3f, 5, 6.4f, Color.white);
		// The news dialog's half size is 2.8 by 4, so the close button at (2.3, 3.5) sits 0.5 in
		// from its top-right corner.
		Button("BtnExit", dn.transform, 2.3f, 3.5f, 0.8f, 0.8f, Red);
		Done<DialogFadeInOut>(dn, true);
		IDNews news = Obj("IDNews", null, 0, 0, 0).AddComponent<IDNews>();
		news._Board = banner.GetComponent<Renderer>();
		// Trailing slashes are trimmed and exactly one is added, so a base given with or without a
		// final slash yields the same three addresses; a null base leaves all three empty.
		string strNews = NewsUrl == null ? null : NewsUrl.TrimEnd('/') + "/";
		news._AndroidNewsVersionAdress = strNews == null ? "" : strNews + "version.txt";
		news._TextureAdressAndroid = strNews == null ? "" : strNews + "news.png";
		news._AndroidLink = strNews == null ? "" : strNews + "link.txt";
		// The iOS and test addresses are always empty, whatever NewsUrl holds.
		news._iOSNewsVersionAdress = news._TextureAdressiOS = news._IOSLink = "";
		news._TESTNewsVersionAdress = news._TESTTextureAdress = news._TESTIOSLink = "";

		// The confirm box is built at x = 0 here to share the main camera's view; the stages build
		// theirs at x = 100.
		dm._Dialogs = new TDialog[] { mm, cr, BuildConfirm(0), dn };
	}

	static void Stage(bool bFirst)
	{
		string strMusic = bFirst ? "Music01" : "Music02";
		// The song length, 8 s on stage 1 and 6 s on stage 2, sets the sample count of every
		// monster's looping clip and the crystals' sample ranges below.
		float fSongLength = bFirst ? 8 : 6;
		// Perspective on the first stage (DialogAudioFilters measures drags 22 units away),
		// orthographic on the second (LowHiPasFilter measures them at depth 0), and far back there:
		// ManagerSortScale gives depth by moving towards the camera's position, which keeps a point
		// on screen only when the camera is far from the stage.
		Camera main = Cam("Main Camera", null, 0, 0, bFirst ? -22 : -5000, !bFirst, bFirst ? 40 : 8, 0);
		main.tag = "MainCamera";
		// Cam sets far to 100 for every camera, which from z = -5000 would reach only z = -4900;
		// 5100 brings the stage near z = 0 back inside the clipping range.
		if (!bFirst)
			main.far = 5100;
		// Both filters sit on the main camera's object and are passed on to whichever filter
		// controller this stage builds.
		AudioLowPassFilter lowPass = main.gameObject.AddComponent<AudioLowPassFilter>();
		AudioHighPassFilter highPass = main.gameObject.AddComponent<AudioHighPassFilter>();
		// The GUI camera renders at depth 1, after the main camera at 0 and before the fade camera
		// at 2, so dialogs draw over the stage and the fade over both.
		Camera gui = Cam("GUICamera", null, 100, 0, -10, true, H / 2, 1);
		DialogManager dm = Obj("DialogManager", null, 0, 0, 0).AddComponent<DialogManager>();
		dm._Camera = gui;
		BuildFadeScreen();
		Obj("ManagerSortScale", null, 0, 0, 0).AddComponent<ManagerSortScale>();
		Obj("Synchro", null, 0, 0, 0).AddComponent<Synchro>();
		Obj("SongsManager", null, 0, 0, 0).AddComponent<SongsManager>();

		// Slots on the stage; monsters wait in a row below them.
		SlotManager sm = Obj("SlotManager", null, 0, 0, 0).AddComponent<SlotManager>();
		// Five slots 1.5 apart from x = -3 to 3, alternating between heights 1 and 2.6.
		float[] vSlotX = { -3, -1.5f, 0, 1.5f, 3 }, vSlotY = { 1, 2.6f, 1, 2.6f, 1 };
		sm._Slots = new Slot[vSlotX.Length];
		for (int i = 0; i < vSlotX.Length; i++)
		{
			GameObject slot = Quad("Slot" + (i + 1), sm.transform, vSlotX[i], vSlotY[i], Grey);
			Box(slot, 1.4f, 1.4f, 0.2f);
			sm._Slots[i] = slot.AddComponent<Slot>();
		}
		MonsterManager mm = Obj("MonsterManager", null, 0, 0, 0).AddComponent<MonsterManager>();
		// The path plus each prefab name, such as Monsters/Monster1, is the key under which each
		// monster object is handed to Engine.AddResource below.
		mm._ReasourcePath = "Monsters/";
		mm._MonstersPrefabsNames = new[] { "Monster1", "Monster2", "Monster3", "Monster4", "Monster5", "Monster6" };
		mm._SfxMonterGrabbed = Sound(Obj("SfxMonsterGrabbed", mm.transform, 0, 0, 0), "SfxMonsterGrabbed", 0.3f);
		for (int i = 0; i < mm._MonstersPrefabsNames.Length; i++)
		{
			string strName = mm._MonstersPrefabsNames[i];
			// x = -3.6 + 1.44 i gives -3.6, -2.16, -0.72, 0.72, 2.16 and 3.6, a row centred on 0.
			// The colour slides from (0.3, 0.9, 0.5) for the first monster to (0.9, 0.3, 0.5) for
			// the sixth.
			GameObject m = Quad(strName, null, -3.6f + 1.44f * i, -5, new Color(0.3f + 0.12f * i, 0.9f - 0.12f * i, 0.5f));
			m.layer = MONSTER_LAYER;
			Box(m, 1.2f, 1.2f, 1);
			AudioFadeInOut fade = m.AddComponent<AudioFadeInOut>();
			// Each monster loops its own clip, named like Music01_Monster1, all of the song's
			// length (8 s is 352800 samples), so the parts stay aligned.
			fade._AudioSource = Sound(m, strMusic + "_" + strName, fSongLength, true);
			fade._FadeInOutCurve = Lin();
			fade._TimeFadeIn = fade._TimeFadeOut = 0.5f;
			Item it = m.AddComponent<Item>();
			// Only the first monster, at x = -3.6, is marked master.
			it.master = i == 0;
			it._Shadow = Quad("Plane", m.transform, 0, -0.6f, new Color(0, 0, 0, 0.4f)).transform;
			Engine.AddResource(mm._ReasourcePath + strName, m);
		}

		// Crystals: two sample ranges each, halves of the master track.
		CrystalsManager cm = Obj("CrystalsManager", null, 0, 5.2f, 0).AddComponent<CrystalsManager>();
		cm._AnimVolume = AnimationCurve.Linear(0, 0.3f, 1, 1);
		// The crystals sit at x = -3, -1, 1 and 3 with 1.2-wide colliders, spanning -3.6 to 3.6,
		// inside this 8-wide collider reaching ±4.
		cm._AllCrystalsCollider = Box(cm.gameObject, 8, 1.6f, 1);
		cm._Crystals = new CrystalsManager.CrystalData[4];
		// Stage 1: (int)(8 × 44100) = 352800, halved to 176400, so the ranges are 0–176399 and
		// 176400–352799, ending on the clip's last sample; stage 2 gives 132300 per half.
		int nHalf = (int)(fSongLength * 44100) / 2;
		for (int c = 0; c < 4; c++)
		{
			GameObject root = Quad("Crystal" + (c + 1), cm.transform, -3 + 2 * c, 0, Cyan);
			CrystalsManager.CrystalData cd = new CrystalsManager.CrystalData { _Root = root, _Collider = Box(root, 1.2f, 1.2f, 1) };
			cd._AnimPressed = Anim(root, "CrystalPressed", 0.3f, false);
			// Bottom-left at (-0.75, -0.75) and 1.5 square, so the glow is centred on its crystal.
			GameObject glow = MeshQuad("Glow", root.transform, -0.75f, -0.75f, 1.5f, 1.5f);
			cd._CrystalGlow = glow.AddComponent<CrystalGlow>();
			cd._CrystalGlow._MeshQuad = glow.GetComponent<IDT_MeshQuad>();
			cd._CrystalGlow._AnimFadeOut = AnimationCurve.Linear(0, 1, 1, 0);
			cd._CrystalGlow._TimeFadeOut = 0.5f;
			cd._CrystalSfxData = new CrystalsManager.CrystalSfxData[2];
			for (int r = 0; r < 2; r++)
			{
				// Each range's sound is a separate root object with a one-second clip of the same
				// name, handed to Engine.Prefab rather than left under the crystal.
				GameObject sfx = new GameObject("CrystalSound" + (c + 1) + "_" + (r + 1));
				Sound(sfx, sfx.name, 1);
				Engine.Prefab(sfx);
				cd._CrystalSfxData[r] = new CrystalsManager.CrystalSfxData { _SampleStart = r * nHalf, _SampleEnd = (r + 1) * nHalf - 1, _CrystalSound = sfx };
			}
			cm._Crystals[c] = cd;
		}
		// Events at 0.5 s steps end one crystal each, and the last, at 2.5 s (the clip's end),
		// closes the whole showing.
		Anim(cm.gameObject, "ShowCrystals", 2.5f, false, 0.5f, "EvEndShowingCrystal1", 1f, "EvEndShowingCrystal2",
			1.5f, "EvEndShowingCrystal3", 2f, "EvEndShowingCrystal4", 2.5f, "EvEndShowingCrystals");

		// Lights above the stage, moved by tilting once their enter animation has run.
		GameObject lights = Obj("AccelLights", null, 0, 6.4f, 2);
		for (int i = 0; i < 3; i++)
			Quad("Light" + (i + 1), lights.transform, -2 + 2 * i, 0, Gold);
		AccelLights al = lights.AddComponent<AccelLights>();
		// The bounds lie 1.5 either side in x and 1 either side in y and z of the lights' starting
		// point (0, 6.4, 2).
		al._MinPos = new Vector3(-1.5f, 5.4f, 1);
		al._MaxPos = new Vector3(1.5f, 7.4f, 3);
		// EvEndEntering fires at 1 s, the clip's full length.
		al._AnimEnter = Anim(lights, "LightsEnter", 1, false, 1f, "EvEndEntering");
		// Starts disabled, so Unity calls none of its updates during the entry.
		al.enabled = false;

		GameObject donate = Quad("DonateMonster", null, 3.6f, 3.4f, Color.white);
		DonateMonster dmo = donate.AddComponent<DonateMonster>();
		dmo._Collider = Box(donate, 1.2f, 1.6f, 1);
		dmo._MonsterRenderer = donate.GetComponent<Renderer>();
		dmo._HatRenderer = Quad("Hat", donate.transform, 0, 0.8f, Color.white).GetComponent<Renderer>();
		// Read through reflection each time a stage is built.
		dmo._PurchaseProductID = DonationProductId();
		dmo._NumDaysResetDonation = 7;
		dmo._MonstersSet = new DonateMonster.MonsterSet[2];
		// Two sets of four textures each, named from Set1Poor to Set2RichHat.
		for (int i = 0; i < 2; i++)
			dmo._MonstersSet[i] = new DonateMonster.MonsterSet { _Poor = Tex("Set" + (i + 1) + "Poor"), _PoorHat = Tex("Set" + (i + 1) + "PoorHat"),
				_Rich = Tex("Set" + (i + 1) + "Rich"), _RichHat = Tex("Set" + (i + 1) + "RichHat") };

		if (bFirst)
			BuildAudioFilters(lowPass, highPass);
		else
		{
			GameObject lh = Obj("LowHiPasFilter", null, 0, -2.6f, 0);
			LowHiPasFilter f = lh.AddComponent<LowHiPasFilter>();
			// The second stage's dancer has no collider and its slider is a separate quad 1.4
			// below it, whereas on stage 1 the dancer itself is the slider.
			f._MichelJackson = Dancer(lh.transform, false);
			f._ButtonSlider = Quad("Slider", lh.transform, 0, -1.4f, Color.white).transform;
			f._AnimLowPasFilter = Lin();
			f._AnimHighPasFilter = Lin();
			f._LowPasFilter = lowPass;
			f._HighPasFilter = highPass;
			f._MinDeltaX = -3;
			f._MaxDeltaX = 3;
		}

		// The selector is built first because the stage menu keeps a reference to it.
		DialogSongSelector selector = BuildSongSelector();
		// The stage dialogs all sit at x = 100 in the GUI camera's view.
		dm._Dialogs = new TDialog[] { BuildStageMenu(selector), BuildStageBanner(), selector, BuildNowPlaying(),
			Notice<DialogCrystalsAvailable>("DialogCristal", "Touch the crystals to play along!"),
			Notice<DialogMoonWalkAvailable>("DialogMoonwalk", "Drag the dancer to filter the music!"), BuildConfirm(100) };
	}
	#endregion

	#region Parts
	// FadeScreen with its own camera; a copy made by a later scene removes itself.
	static void BuildFadeScreen()
	{
		// At x = -100 the fade quad lies outside both the main menu's view and the GUI camera's
		// view at x = 100; its own camera, a child at local z -10, sees it from (-100, 0, -10).
		GameObject go = Obj("FadeScreen", null, -100, 0, 0);
		FadeScreen fs = go.AddComponent<FadeScreen>();
		fs._Camera = Cam("FadeCamera", go.transform, 0, 0, -10, true, H / 2, 2);
		fs._Camera.enabled = false;
		GameObject quad = Quad("Fade", go.transform, 0, 0, Color.black);
		fs._BgrndCenterSide = quad.GetComponent<Renderer>();
		// The black quad starts hidden on awake.
		fs._FadeInOut = InOut<DialogFadeInOut>(quad, true);
	}

	static DialogConfirm BuildConfirm(float x)
	{
		// At z = 1 the confirm box is nearer the camera than every other dialog in either scene.
		DialogConfirm d = Dialog<DialogConfirm>("DialogConfirm", x, 0, 1, 5.4f, 4, Grey);
		d._IsModal = true;
		// The frame lies between the background (local 0) and the buttons (-0.05) and texts
		// (-0.1).
		GameObject frame = Obj("Frame", d.transform, 0, 0, -0.02f);
		frame.AddComponent<MeshFilter>();
		Paint(frame, Color.white);
		BorderedGUI b = frame.AddComponent<BorderedGUI>();
		// Wymiary matches the dialog's 5.4 by 4 background and collider.
		b.Wymiary = new Vector2(5.4f, 4);
		b.BorderWidth = new Vector2(0.3f, 0.3f);
		b.UvWidth = Vector2.one;
		b.BorderWidthUV = new Vector2(0.1f, 0.1f);
		b.Zaczepienie = BorderedGUI.eZaczepienie.Center;
		// Three messages share one spot; all are switched off only after Done, so they are still
		// active while Done runs.
		d._TextDeleteSong = Text("TextDeleteSong", d.transform, 0, 0.8f, "Delete this song?").gameObject;
		d._TextQuitStage = Text("TextQuitStage", d.transform, 0, 0.8f, "Leave the stage?").gameObject;
		d._TextQuitGame = Text("TextQuitGame", d.transform, 0, 0.8f, "Quit the game?").gameObject;
		Button("YES", d.transform, -1.3f, -1, 2, 0.9f, Green);
		Button("NO", d.transform, 1.3f, -1, 2, 0.9f, Red);
		Sound(d.gameObject, "SfxConfirm", 0.2f);
		Done<DialogBounceScaleInOut>(d, true);
		d._TextDeleteSong.SetActive(false);
		d._TextQuitStage.SetActive(false);
		d._TextQuitGame.SetActive(false);
		return d;
	}

	static DialogStageMenu BuildStageMenu(DialogSongSelector selector)
	{
		// At y = -4.98 and 1.4 tall, the bar's bottom edge is at -5.68, the lower edge of the GUI
		// camera's view (H / 2). The banner at 5.18 and 1 tall reaches the top edge the same way.
		DialogStageMenu d = Dialog<DialogStageMenu>("DialogStageMenu", 100, -4.98f, 5, W, 1.4f, Navy);
		d._DialogSlotSelector = selector;
		string[] vNames = { "1.BtnRecord", "2.BtnFolder", "3.BtnPlayScripted", "4.BtnRandom", "5.BtnMainMenu", "Fredzel" };
		GameObject[] b = new GameObject[vNames.Length];
		for (int i = 0; i < b.Length; i++)
			b[i] = Button(vNames[i], d.transform, -2.625f + 1.05f * i, 0, 0.95f, 1.2f, Teal);
		d._BtnRecordGlow = Quad("Glow", b[0].transform, 0, 0, Red);
		// The record glow blinks on a looping one-second clip.
		Anim(d._BtnRecordGlow, "RecordBlink", 1, true);
		d._BtnRecordDisabled = Quad("Disabled", b[0].transform, 0, 0, Grey);
		d._BtnFolderGlow = Quad("Glow", b[1].transform, 0, 0, Gold);
		d._BtnPlayGlow = Quad("Glow", b[2].transform, 0, 0, Gold);
		d._BtnRandomGlow = Quad("Glow", b[3].transform, 0, 0, Gold);
		// Each of the first four buttons gets its own show/hide component, none hidden on awake.
		d._BtnRecordFade = InOut<DialogScaleInOut>(b[0], false);
		d._BtnFolderFade = InOut<DialogBounceScaleInOut>(b[1], false);
		d._BtnPlayFade = InOut<DialogFadeInOut>(b[2], false);
		d._BtnRandomFade = InOut<DialogFadeInOut>(b[3], false);
		// GuiEnter is the default clip; GuiShow and GuiHide are added to the same Animation under
		// their own names.
		d._AnimShow = Anim(d.gameObject, "GuiEnter", 0.5f, false);
		Clip(d._AnimShow, "GuiShow", 0.5f, false);
		Clip(d._AnimShow, "GuiHide", 0.5f, false);
		Sound(d.gameObject, "SfxMenu", 0.2f);
		Done<DialogInOut>(d, false);
		// Switched off only after Done, like the confirm texts.
		foreach (GameObject go in new[] { d._BtnRecordGlow, d._BtnRecordDisabled, d._BtnFolderGlow, d._BtnPlayGlow, d._BtnRandomGlow })
			go.SetActive(false);
		return d;
	}

	static DialogStageBanner BuildStageBanner()
	{
		DialogStageBanner d = Dialog<DialogStageBanner>("DialogStageBanner", 100, 5.18f, 5, W, 1, Color.white);
		// The cast holds because Dialog painted the root with a MeshRenderer.
		d._BannerMeshRenderer = (MeshRenderer)d.GetComponent<Renderer>();
		d._Banner = d.gameObject.AddComponent<WWWTexture1>();
		d._Banner.BannerUrl = "http://www.gamestudio.example/banner/";
		d._AdMobAdapter = new GameObject("AdMobAdapter");
		d._AdMobAdapter.AddComponent<AdMobAdapter>()._AndroidId = "ADMOB_ANDROID_ID_PLACEHOLDER";
		// The adapter object is handed to Engine.Prefab, like the crystal sounds.
		Engine.Prefab(d._AdMobAdapter);
		Done<DialogInOut>(d, false);
		return d;
	}

	// Four song slots, each with its play and delete buttons; the close button comes first.
	static DialogSongSelector BuildSongSelector()
	{
		DialogSongSelector d = Dialog<DialogSongSelector>("DialogSongSelector", 100, 0.9f, 3, 6, 7.4f, Grey);
		// Close sits 0.4 in from the dialog's top-right corner (half size 3 by 3.7).
		Button("BtnClose", d.transform, 2.6f, 3.3f, 0.6f, 0.6f, Red);
		d._Slots = new DialogSongSelector.SlotData[4];
		for (int i = 0; i < d._Slots.Length; i++)
		{
			// Rows at local y 2.3, 0.9, -0.5 and -1.9, 1.4 apart, each with a 5.6 by 1.3 collider.
			GameObject row = Quad("SongSlot" + (i + 1), d.transform, 0, 2.3f - 1.4f * i, Color.white);
			DialogSongSelector.SlotData s = new DialogSongSelector.SlotData { _BoxCollider = Box(row, 5.6f, 1.3f, 0.2f) };
			s._TextNumber = Text("Number", row.transform, -2.4f, 0, "");
			s._TextNameTime = Text("NameTime", row.transform, -0.8f, 0, "");
			s._BtnPlay = Button("BtnPlay", row.transform, 1.3f, 0, 0.9f, 0.9f, Green).GetComponent<Collider>();
			s._HiglightBtnPlay = Quad("HighlightPlay", row.transform, 1.3f, 0, Gold);
			s._BtnDelete = Button("BtnDelete", row.transform, 2.3f, 0, 0.9f, 0.9f, Red).GetComponent<Collider>();
			s._HiglightBtnDelete = Quad("HighlightDelete", row.transform, 2.3f, 0, Gold);
			d._Slots[i] = s;
		}
		// A black wait quad inside the selector, with its own bounce fade, hidden on awake.
		d._InOutDialogWait = InOut<DialogBounceFadeInOut>(Quad("DialogWait", d.transform, 0, 0, Color.black), true);
		Done<DialogScaleInOut>(d, true);
		// Highlights go off after Done, as in the other dialogs.
		foreach (DialogSongSelector.SlotData s in d._Slots)
		{
			s._HiglightBtnPlay.SetActive(false);
			s._HiglightBtnDelete.SetActive(false);
		}
		return d;
	}

	static DialogNowPlaying BuildNowPlaying()
	{
		DialogNowPlaying d = Dialog<DialogNowPlaying>("DialogNowPlaying", 100, -0.47f, 4, 6, 1.2f, Grey);
		d._SongName = Text("SongName", d.transform, -0.6f, 0, "");
		Button("ButtonStop", d.transform, 2.4f, 0, 0.9f, 0.9f, Red);
		Done<DialogFadeInOut>(d, true);
		return d;
	}

	// A notice that any of its buttons closes (the two never show together).
	static T Notice<T>(string strName, string strText) where T : TDialog
	{
		// Both notices are built at the same place and depth, 1.6 above the centre at z = 2.
		T d = Dialog<T>(strName, 100, 1.6f, 2, 5, 2.6f, Navy);
		Text("Text", d.transform, 0, 0.5f, strText);
		Button("BtnOk", d.transform, 0, -0.6f, 2, 0.8f, Green);
		Done<DialogBounceScaleInOut>(d, true);
		return d;
	}

	// The dancer slides over the floor tiles; it shows once the moonwalk is unlocked.
	static void BuildAudioFilters(AudioLowPassFilter lowPass, AudioHighPassFilter highPass)
	{
		GameObject go = Obj("DialogAudioFilters", null, 0, -2.6f, 0);
		DialogAudioFilters f = go.AddComponent<DialogAudioFilters>();
		f._MichelJackson = Dancer(go.transform, true);
		f._ButtonSlider = f._MichelJackson.transform;
		f._MichaelCollider = f._MichelJackson.GetComponent<Collider>();
		f._MoonwalkTileLights = new MoonwalkTileLight[7];
		for (int i = 0; i < 7; i++)
		{
			// Seven tiles one unit apart from x = -3 to 3, one unit below the dancer, with an
			// alpha of 0 and their renderers off.
			GameObject tile = Quad("Tile" + (i + 1), go.transform, i - 3, -1, new Color(1, 1, 0.5f, 0));
			// Trigger colliders report contact without blocking anything.
			Box(tile, 0.9f, 0.4f, 1).isTrigger = true;
			tile.GetComponent<Renderer>().enabled = false;
			f._MoonwalkTileLights[i] = tile.AddComponent<MoonwalkTileLight>();
			f._MoonwalkTileLights[i]._FadeInSpeed = 4;
			f._MoonwalkTileLights[i]._FadeOutSpeed = 2;
		}
		f._AnimLowPasFilter = Lin();
		f._AnimHighPasFilter = Lin();
		f._LowPasFilter = lowPass;
		f._HighPasFilter = highPass;
		f._MinDeltaX = -3;
		f._MaxDeltaX = 3;
		f._TimeToShow = 90;
		f._DelayShow = 1;
		// The appear effect is a root quad at the dialog's height, handed to Engine.Prefab.
		f._AppearFX = Quad("AppearFX", null, 0, -2.6f, Gold);
		Engine.Prefab(f._AppearFX);
		// ShowFX fires at the start of the one-second clip, EvEndShowingDialog at its end.
		Anim(go, "AudioFiltersShow", 1, false, 0f, "ShowFX", 1f, "EvEndShowingDialog");
	}

	static MichaelJacksonScript Dancer(Transform parent, bool bCollider)
	{
		GameObject go = Obj("Dancer", parent, 0, 0, 0);
		if (bCollider)
			Box(go, 1, 2, 1);
		MichaelJacksonScript mj = go.AddComponent<MichaelJacksonScript>();
		// A body 1 by 1.6 and two 0.4 by 0.2 feet, 0.2 either side of centre and one unit below.
		mj._Body = MeshQuad("Body", go.transform, 0, 0, 1, 1.6f).transform;
		mj._LeftFoot = MeshQuad("LeftFoot", go.transform, -0.2f, -1, 0.4f, 0.2f).transform;
		mj._RightFoot = MeshQuad("RightFoot", go.transform, 0.2f, -1, 0.4f, 0.2f).transform;
		mj._BodyBounceY = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.1f), new Keyframe(1, 0));
		// Over one cycle the feet swap sides: left goes -0.3 → 0.3 → -0.3 while right mirrors it,
		// and their tilts alternate between 0 and 20.
		mj._LeftPositionX = new AnimationCurve(new Keyframe(0, -0.3f), new Keyframe(0.5f, 0.3f), new Keyframe(1, -0.3f));
		mj._RightPositionX = new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(0.5f, -0.3f), new Keyframe(1, 0.3f));
		mj._LeftRotationZ = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 20), new Keyframe(1, 0));
		mj._RightRotationZ = new AnimationCurve(new Keyframe(0, 20), new Keyframe(0.5f, 0), new Keyframe(1, 20));
		// Texture regions: the two feet share the bottom quarter as left and right halves, and the
		// three face views split the upper three quarters into thirds (0.33 + 0.33 + 0.34 = 1).
		mj._FootRectLeft = new Rect(0, 0, 0.5f, 0.25f);
		mj._FootRectRight = new Rect(0.5f, 0, 0.5f, 0.25f);
		mj._FaceRectFront = new Rect(0, 0.25f, 0.33f, 0.75f);
		mj._FaceRectLeft = new Rect(0.33f, 0.25f, 0.33f, 0.75f);
		mj._FaceRectRight = new Rect(0.66f, 0.25f, 0.34f, 0.75f);
		mj._FrontFeetOffset = 0.2f;
		return mj;
	}
	#endregion

	#region Helpers
	/// <summary>
	/// The parent is set before localPosition, so x, y, z are relative to it; with no parent they
	/// are world coordinates.
	/// </summary>
	static GameObject Obj(string strName, Transform parent, float x, float y, float z)
	{
		GameObject go = new GameObject(strName);
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static MeshRenderer Paint(GameObject go, Color c)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		// Each object gets its own material, named after it, so a colour change on one object
		// leaves the others alone.
		r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = go.name, color = c };
		return r;
	}

	static GameObject Quad(string strName, Transform parent, float x, float y, Color c)
	{
		// Children sit at local z -0.05, nearer the camera than their parent, so they draw in
		// front; a root quad stays at z 0.
		GameObject go = Obj(strName, parent, x, y, parent == null ? 0 : -0.05f);
		Paint(go, c);
		return go;
	}

	// A quad whose mesh IDT_MeshQuad makes: its bottom-left corner at (x, y), w by h.
	static GameObject MeshQuad(string strName, Transform parent, float x, float y, float w, float h)
	{
		GameObject go = Quad(strName, parent, x, y, Color.white);
		// The scale carries the size; the mesh comes from IDT_MeshQuad on the same object.
		go.transform.localScale = new Vector3(w, h, 1);
		go.AddComponent<MeshFilter>();
		go.AddComponent<IDT_MeshQuad>();
		return go;
	}

	static BoxCollider Box(GameObject go, float w, float h, float d)
	{
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.size = new Vector3(w, h, d);
		return b;
	}

	static GameObject Button(string strName, Transform parent, float x, float y, float w, float h, Color c)
	{
		GameObject go = Quad(strName, parent, x, y, c);
		Box(go, w, h, 0.2f);
		return go;
	}

	static TextMesh Text(string strName, Transform parent, float x, float y, string strText)
	{
		TextMesh t = Obj(strName, parent, x, y, -0.1f).AddComponent<TextMesh>();
		t.text = strText;
		return t;
	}

	static GUITexture GuiTexture(string strName, Transform parent, Texture tex)
	{
		GUITexture g = Obj(strName, parent, 0, 0, 0).AddComponent<GUITexture>();
		g.texture = tex;
		return g;
	}

	/// <summary>
	/// A blank 64 by 64 texture carrying only its name.
	/// </summary>
	static Texture2D Tex(string strName) { return new Texture2D(64, 64) { name = strName }; }

	static AnimationCurve Lin() { return AnimationCurve.Linear(0, 0, 1, 1); }

	static AudioSource Sound(GameObject go, string strClip, float fSeconds, bool bLoop = false)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		// A mono clip at 44100 Hz of (int)(seconds × 44100) samples; 0.2 s gives 8820.
		a.clip = AudioClip.Create(strClip, (int)(fSeconds * 44100), 1, 44100, false, false);
		a.loop = bLoop;
		return a;
	}

	static Camera Cam(string strName, Transform parent, float x, float y, float z, bool bOrtho, float fSizeOrFov, float fDepth)
	{
		Camera c = Obj(strName, parent, x, y, z).AddComponent<Camera>();
		c.orthographic = bOrtho;
		if (bOrtho)
			c.orthographicSize = fSizeOrFov;
		else
			c.fieldOfView = fSizeOrFov;
		c.depth = fDepth;
		// Every camera's far plane is 100; Stage raises it afterwards for its distant main camera.
		c.far = 100;
		return c;
	}

	// An Animation whose default clip carries the events given as (time, method name) pairs.
	static Animation Anim(GameObject go, string strClip, float fLength, bool bLoop, params object[] vEvents)
	{
		Animation a = go.AddComponent<Animation>();
		a.clip = Clip(a, strClip, fLength, bLoop, vEvents);
		return a;
	}

	static AnimationClip Clip(Animation a, string strName, float fLength, bool bLoop, params object[] vEvents)
	{
		AnimationClip c = new AnimationClip { name = strName, length = fLength, wrapMode = bLoop ? WrapMode.Loop : WrapMode.Once };
		for (int i = 0; i + 1 < vEvents.Length; i += 2)
			c.AddEvent(new AnimationEvent { time = (float)vEvents[i], functionName = (string)vEvents[i + 1] });
		a.AddClip(c, strName);
		return c;
	}

	// A dialog's root: its background and its own collider on the dialogs' layer.
	static T Dialog<T>(string strName, float x, float y, float z, float w, float h, Color c) where T : TDialog
	{
		GameObject go = Obj(strName, null, x, y, z);
		go.layer = DIALOG_LAYER;
		Paint(go, c);
		Box(go, w, h, 0.2f);
		return go.AddComponent<T>();
	}

	// Once a dialog's children are in place: its show/hide animation and its buttons.
	static T Done<T>(TDialog d, bool bHideOnAwake) where T : DialogInOut
	{
		// Done must follow the children: the InOut settings and SetButtons run here, once.
		T io = InOut<T>(d.gameObject, bHideOnAwake);
		d._DialogInOut = io;
		d.SetButtons();
		return io;
	}

	static T InOut<T>(GameObject go, bool bHideOnAwake) where T : DialogInOut
	{
		T io = go.AddComponent<T>();
		io._HideOnAwake = bHideOnAwake;
		// Fade variants get a linear curve, and FindRenderers is called now, while the children
		// are in place.
		DialogFadeInOut fade = io as DialogFadeInOut;
		if (fade != null)
		{
			fade._Animation = Lin();
			fade.FindRenderers();
		}
		DialogBounceFadeInOut bounceFade = io as DialogBounceFadeInOut;
		if (bounceFade != null)
			bounceFade.FindRenderers();
		DialogBounceScaleInOut bounceScale = io as DialogBounceScaleInOut;
		// The bounce rises from 0 to 1.15 at 0.7 of the way, then settles to 1.
		if (bounceScale != null)
			bounceScale._BounceAnim = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.15f), new Keyframe(1, 1));
		return io;
	}

	static DialogMultiFadeInOut.RenderPack Pack(params GameObject[] v)
	{
		MeshRenderer[] r = new MeshRenderer[v.Length];
		for (int i = 0; i < v.Length; i++)
			r[i] = (MeshRenderer)v[i].GetComponent<Renderer>();
		return new DialogMultiFadeInOut.RenderPack { _Renderers = r };
	}
	#endregion
}
