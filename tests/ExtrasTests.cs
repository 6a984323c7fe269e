using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Crystals, moonwalk and filters, the dancer, tilt lights, donation, ads.</summary>
public class ExtrasTests : GameTest
{
	// Back to the main menu through the quit confirmation; into a stage from there.
	void Leave() { Run("key Escape", "wait 1", "tap YES", "wait 4"); }
	void Enter(int n) { Run("tap BtnStrStage" + n, "wait 6"); }

	static CrystalsManager CM { get { return Find<CrystalsManager>(); } }
	static AudioSource[] Sounds() { return CM.GetComponentsInChildren<AudioSource>(); }
	static string[] Playing() { return Sounds().Where(a => a.isPlaying).Select(a => a.clip.name).OrderBy(s => s).ToArray(); }
	static IDT_MeshQuad Q(Transform t) { return t.GetComponent<IDT_MeshQuad>(); }
	static string Tex(Renderer r) { return r.material.mainTexture.name; }

	// Play time adds up over sessions; crystals unlock at the first load after 60 s, with the notice.
	[Fact]
	public void CrystalsAppearAtLoadAfterAMinuteOfPlay()
	{
		StartStage(1);
		Run("wait 31");
		Leave();
		Enter(1);
		Run("wait 31");
		Assert.Null(Go("Crystal1")); // the time is reached, but only a load unlocks them
		Leave();
		Assert.InRange(PlayerPrefs.GetFloat("PlayedTime", 0), 60, 80);
		Enter(1);
		for (int i = 1; i <= 4; i++)
			Assert.NotNull(Go("Crystal" + i));
		// Each sounded once as it showed.
		Assert.Equal(new[] { "1", "2", "3", "4" }, Sounds().Select(a => a.clip.name.Substring(12, 1)).OrderBy(s => s));
		Assert.NotNull(Go("DialogCristal"));
		Assert.Contains("Flurry: event: Unlocked Crystals", Log);

		// Later loads show them at once, without the notice or the sounds.
		Run("tap DialogCristal/BtnOk", "wait 1");
		Leave();
		Enter(1);
		Assert.NotNull(Go("Crystal4"));
		Assert.Null(Go("DialogCristal"));
		Assert.Empty(Sounds());
	}

	[Fact]
	public void PausedTimeIsNotPlayTime()
	{
		StartStage(1);
		Run("wait 20", "pause", "wait 60", "resume", "wait 10");
		Leave();
		Assert.InRange(PlayerPrefs.GetFloat("PlayedTime", 0), 30, 40);
		Enter(1);
		Assert.Null(Go("Crystal1"));
		// Paused and resumed while the monsters load, then closed: the total is kept.
		Leave();
		Run("tap BtnStrStage1");
		while (Application.loadedLevelName != "Game_music01")
			P.Frame();
		Run("wait 0.03", "pause", "resume");
		P.Stop();
		Assert.InRange(PlayerPrefs.GetFloat("PlayedTime", 0), 30, 50);
	}

	[Fact]
	public void CrystalTouchPlaysMasterSampleAtStageVolume()
	{
		StartStage(1);
		Run("wait 61");
		Leave();
		Enter(1);
		Run("tap DialogCristal/BtnOk", "down 0 Monster1", "move 0 Slot1", "up 0", "wait 1");
		AudioSource master = Synchro.singleton.Master;
		// The sample range follows the master track: one half, then the other.
		for (int i = 0; i < 2; i++)
		{
			string strRange = master.timeSamples < master.clip.samples / 2 ? "1" : "2";
			Run("tap Crystal2");
			Assert.Equal(new[] { "CrystalSound2_" + strRange }, Playing());
			// One monster on five slots.
			Assert.Equal(CM._AnimVolume.Evaluate(1 / 5f), Sounds().Single(a => a.isPlaying).volume, 3);
			Run("wait 4");
		}
		Assert.NotEqual(CM._AnimVolume.Evaluate(0), CM._AnimVolume.Evaluate(1 / 5f));

		// A slide sounds each crystal it enters once, again after leaving them all.
		Run("down 0 Crystal1", "move 0 Crystal2", "move 0 Crystal2", "move 0 Crystal3", "move 0 Slot3", "move 0 Crystal3", "up 0");
		Assert.Equal(new[] { "1", "2", "3", "3" }, Playing().Select(s => s.Substring(12, 1)));

		// At most _MaxNumPlaying at once.
		Run("wait 1.5");
		for (int i = 0; i < CM._MaxNumPlaying + 3; i++)
			Run("tap Crystal4");
		Assert.Equal(CM._MaxNumPlaying, Playing().Length);
	}

	// Enough time with crystals off at the stage's wake: crystals now, the moonwalk at the next load.
	[Fact]
	public void MoonwalkUnlocksAndDraggingTheDancerSweepsFilters()
	{
		StartStage(1);
		Run("wait 91");
		Leave();
		Enter(1);
		Assert.NotNull(Go("Crystal1"));
		Assert.Null(Go("DialogAudioFilters"));
		Run("tap DialogCristal/BtnOk", "wait 1");
		Leave();
		Enter(1);
		Assert.NotNull(Go("DialogMoonwalk"));
		Assert.Equal(1, PlayerPrefs.GetInt("MoonwalkEnabled", 0));
		Run("tap DialogMoonwalk/BtnOk", "wait 1");

		DialogAudioFilters f = Find<DialogAudioFilters>();
		MichaelJacksonScript mj = f._MichelJackson;
		Transform t = mj.transform;
		// A drag elsewhere does nothing.
		Run("down 1 Tile7", "move 1 Tile1", "up 1");
		Assert.Equal(10, f._HighPasFilter.cutoffFrequency, 0);
		Assert.Equal(0, t.localPosition.x, 3);

		// Dragged 2 units right: he follows, faces front, the high-pass sweeps up.
		Run("down 0 Dancer", "move 0 Tile6", "wait 0.2");
		Assert.Equal(2, t.localPosition.x, 1);
		Assert.Equal(mj._FaceRectFront, Q(mj._Body)._UVs);
		Assert.Equal(Mathf.Lerp(10, 22000, 2 / 3f), f._HighPasFilter.cutoffFrequency, 50f);
		Assert.Equal(22000, f._LowPasFilter.cutoffFrequency, 0);
		Renderer tile5 = Go("Tile5").GetComponent<Renderer>(), tile6 = Go("Tile6").GetComponent<Renderer>();
		Assert.True(tile6.enabled && tile6.material.color.a > 0);
		Assert.False(tile5.enabled);

		// Released: he slides back facing away from centre, lighting the tiles he passes.
		Run("up 0", "wait 0.3");
		Assert.InRange(t.localPosition.x, 0.5f, 1.5f);
		Assert.Equal(mj._FaceRectRight, Q(mj._Body)._UVs);
		Assert.True(tile5.enabled && tile5.material.color.a > 0);
		Run("wait 1.5");
		Assert.Equal(0, t.localPosition.x, 3);
		Assert.Equal(mj._FaceRectFront, Q(mj._Body)._UVs);
		Assert.Equal(10, f._HighPasFilter.cutoffFrequency, 0);
		Assert.False(tile6.enabled);

		// Left of centre the low-pass closes.
		Run("down 0 Dancer", "move 0 Tile2");
		Assert.Equal(Mathf.Lerp(10, 22000, 1 - 2 / 3f), f._LowPasFilter.cutoffFrequency, 50f);
		Assert.Equal(10, f._HighPasFilter.cutoffFrequency, 0);
	}

	[Fact]
	public void FilterSliderFollowsAnyDragAndEasesBack()
	{
		StartStage(2);
		LowHiPasFilter f = Find<LowHiPasFilter>();
		Transform slider = f._ButtonSlider;
		MichaelJacksonScript mj = f._MichelJackson;
		// Slot3 to Slot4 is 1.5 units right: half way to _MaxDeltaX.
		Run("down 0 Slot3", "move 0 Slot4");
		Assert.Equal(1.5f, slider.localPosition.x, 2);
		Assert.Equal(Mathf.Lerp(10, 22000, 0.5f), f._HighPasFilter.cutoffFrequency, 50f);
		Assert.Equal(22000, f._LowPasFilter.cutoffFrequency, 0);
		Assert.Equal(mj._FaceRectFront, Q(mj._Body)._UVs);
		// On to Slot1, past the left end: held at _MinDeltaX, the low-pass shut.
		Run("move 0 Slot1");
		Assert.Equal(f._MinDeltaX, slider.localPosition.x, 2);
		Assert.Equal(10, f._LowPasFilter.cutoffFrequency, 0);
		Assert.Equal(10, f._HighPasFilter.cutoffFrequency, 0);

		Run("up 0", "wait 0.1");
		Assert.InRange(slider.localPosition.x, f._MinDeltaX + 0.1f, -0.1f);
		Assert.Equal(mj._FaceRectRight, Q(mj._Body)._UVs);
		Run("wait 1");
		Assert.Equal(0, slider.localPosition.x, 3);
		Assert.Equal(22000, f._LowPasFilter.cutoffFrequency, 0);
		Assert.Equal(mj._FaceRectFront, Q(mj._Body)._UVs);
	}

	[Fact]
	public void DancerFollowsCurvesAndTurnsOnKeys()
	{
		StartStage(2);
		MichaelJacksonScript mj = Find<MichaelJacksonScript>();
		Transform l = mj._LeftFoot, r = mj._RightFoot;
		Assert.Equal(mj._FaceRectFront, Q(mj._Body)._UVs);

		// The scene's curves, in one phase: foot x = -0.3 + 6 * bounce, rotation 200 * bounce.
		Run("key L", "wait 0.2");
		float b = mj._Body.localPosition.y;
		Assert.InRange(b, 0.01f, 0.1f);
		Assert.Equal(-0.3f + 6 * b, l.localPosition.x, 3);
		Assert.Equal(-l.localPosition.x, r.localPosition.x, 3);
		Assert.Equal(200 * b, l.localEulerAngles.z, 1);
		Run("wait 0.25");
		Assert.NotEqual(b, mj._Body.localPosition.y);
		Assert.Equal(-0.3f + 6 * mj._Body.localPosition.y, l.localPosition.x, 3);
		Assert.Equal(mj._FaceRectLeft, Q(mj._Body)._UVs);
		Assert.Equal(new Vector2(mj._FaceRectLeft.xMin, mj._FaceRectLeft.yMin), mj._Body.GetComponent<MeshFilter>().mesh.uv[0]);
		foreach (Transform foot in new[] { l, r })
		{
			Assert.Equal(IDT_Enums.EMeshAnchor.BOTTOM_LEFT, Q(foot)._Anchor);
			Assert.Equal(mj._FootRectLeft, Q(foot)._UVs);
			Assert.Equal(0, foot.GetComponent<MeshFilter>().mesh.vertices[0].x);
		}
		Assert.Equal(mj._BackFootColor, r.GetComponent<MeshFilter>().mesh.colors[0]);

		// Facing right mirrors the feet.
		Run("key R", "wait 0.2");
		Assert.Equal(0.3f - 6 * mj._Body.localPosition.y, l.localPosition.x, 3);
		Assert.Equal(mj._FaceRectRight, Q(mj._Body)._UVs);
		foreach (Transform foot in new[] { l, r })
		{
			Assert.Equal(IDT_Enums.EMeshAnchor.BOTTOM_RIGHT, Q(foot)._Anchor);
			Assert.Equal(mj._FootRectRight, Q(foot)._UVs);
			Assert.Equal(-1, foot.GetComponent<MeshFilter>().mesh.vertices[0].x);
		}

		// Front: feet still at +-_FrontFeetOffset, unturned; the right foot white again.
		Run("key F", "wait 0.2");
		Assert.Equal(mj._FaceRectFront, Q(mj._Body)._UVs);
		Assert.Equal(-mj._FrontFeetOffset, l.localPosition.x, 3);
		Assert.Equal(mj._FrontFeetOffset, r.localPosition.x, 3);
		Assert.Equal(0, l.localEulerAngles.z, 3);
		Assert.Equal(IDT_Enums.EMeshAnchor.BOTTOM_LEFT, Q(l)._Anchor);
		Assert.Equal(IDT_Enums.EMeshAnchor.BOTTOM_RIGHT, Q(r)._Anchor);
		Assert.Equal(Color.white, r.GetComponent<MeshFilter>().mesh.colors[0]);
	}

	[Fact]
	public void TiltMovesLightsInTheirBoxAndOrientationRecalibrates()
	{
		StartStage(1);
		Run("wait 2");
		AccelLights al = Find<AccelLights>();
		Transform t = al.transform;
		Vector3 p0 = t.localPosition;
		// Held as at calibration: the lights stay.
		Run("wait 1");
		Assert.Equal(p0, t.localPosition);
		Run("tilt 0.6 0 -0.8", "wait 5");
		Assert.Equal(al._MaxPos.x, t.localPosition.x, 2);
		Assert.Equal(p0.y, t.localPosition.y, 3);
		Run("tilt -0.2 0.2 -0.96", "wait 1");
		Assert.InRange(t.localPosition.x, al._MinPos.x, al._MaxPos.x - 0.1f);
		Assert.True(t.localPosition.y > p0.y);
		// A new orientation takes the pose held now as the rest pose.
		Run("orient LandscapeLeft", "wait 3");
		Vector3 p1 = t.localPosition;
		Run("wait 2");
		Assert.Equal(p1.x, t.localPosition.x, 3);
		Assert.Equal(p1.y, t.localPosition.y, 3);
		// Back to flat is now a tilt the other way.
		Run("tilt 0 0 -1", "wait 5");
		Assert.InRange(t.localPosition.x, p1.x + 0.1f, al._MaxPos.x);
		Assert.Equal(al._MinPos.y, t.localPosition.y, 0.05f);
	}

	[Fact]
	public void DonationNeedsPaymentThenShowsRichSetAndRemovesAds()
	{
		StartStage(1);
		Run("wait 15");
		Assert.Contains("AdMob: banner created", Log);
		DonateMonster dm = Find<DonateMonster>();
		Assert.Equal("Set1Poor", Tex(dm._MonsterRenderer));
		Assert.Equal("Set1PoorHat", Tex(dm._HatRenderer));

		Run("tap DonateMonster");
		Assert.Contains("GoogleIAB: purchase of " + dm._PurchaseProductID + " requested", Log);
		Assert.Contains("GoogleIAB: purchase failed", Log);
		// Another product's purchase is no donation either.
		GoogleIABManager.RaisePurchaseSucceededForTestsOnly(dm._PurchaseProductID + ".other");
		Run("wait 0.1");
		Assert.Equal("Set1Poor", Tex(dm._MonsterRenderer));
		Assert.Equal(0, PlayerPrefs.GetInt("WasDonation", 0));
		Assert.DoesNotContain("AdMob: banner removed", Log);

		GoogleIABManager.RaisePurchaseSucceededForTestsOnly(dm._PurchaseProductID);
		Run("wait 0.1");
		Assert.Equal(1, PlayerPrefs.GetInt("WasDonation", 0));
		Assert.InRange(Util.GetPassedTimeSinceLastTime("LastDonation").TotalMinutes, 0, 1);
		Assert.Equal("Set1Rich", Tex(dm._MonsterRenderer));
		Assert.Equal("Set1RichHat", Tex(dm._HatRenderer));
		Assert.Contains("AdMob: banner removed", Log);
		Assert.Null(Find<AdMobAdapter>());
	}

	// A donation lasts _NumDaysResetDonation days; then the next set comes, poor, wrapping round.
	[Fact]
	public void DonationRunsOutAfterItsDays()
	{
		foreach (var c in new[] { new { Days = 6, Tex = "Set1Rich", Set = 0 }, new { Days = 8, Tex = "Set2Poor", Set = 1 }, new { Days = 8, Tex = "Set1Poor", Set = 0 } })
		{
			if (P != null)
				P.Stop();
			Engine.Init(Dir);
			PlayerPrefs.SetInt("WasDonation", 1);
			Util.SaveTime("LastDonation", DateTime.Now.AddDays(-c.Days));
			StartStage(1);
			Assert.Equal(7, Find<DonateMonster>()._NumDaysResetDonation);
			Assert.Equal(c.Tex, Tex(Find<DonateMonster>()._MonsterRenderer));
			Assert.Equal(c.Set, PlayerPrefs.GetInt("LastSetIndex", 0));
			Assert.Equal(c.Days < 7 ? 1 : 0, PlayerPrefs.GetInt("WasDonation", 0));
		}
	}

	[Fact]
	public void AdAfter15SecondsHouseBannerLinkAndQuitRemovesAd()
	{
		Start(null, "wait 6", "tap BtnStrStage1");
		while (Application.loadedLevelName != "Game_music01")
			P.Frame();
		DialogStageBanner b = Find<DialogStageBanner>();
		Run("wait 1", "tap DialogStageBanner");
		Assert.Equal(new[] { b._Banner.BannerUrl }, Engine.OpenedUrls);
		Run("wait 13.5");
		Assert.DoesNotContain("AdMob: banner", Log);
		Run("wait 1");
		Assert.Contains("AdMob: banner created", Log);
		Assert.NotNull(Find<AdMobAdapter>());
		Assert.False(b._BannerMeshRenderer.enabled);
		// While the ad shows the house banner opens nothing.
		Run("tap DialogStageBanner");
		Assert.Single(Engine.OpenedUrls);

		Run("key Escape", "wait 1", "tap NO", "wait 1");
		Assert.DoesNotContain("AdMob: banner removed", Log);
		Run("key Escape", "wait 1", "tap YES");
		Assert.Contains("AdMob: banner removed", Log);
		Assert.Null(Find<AdMobAdapter>());
	}

	[Fact]
	public void NoAdBannerAfterADonation()
	{
		StartStage(1);
		GoogleIABManager.RaisePurchaseSucceededForTestsOnly(Find<DonateMonster>()._PurchaseProductID);
		Run("wait 16", "tap DialogStageBanner");
		Assert.DoesNotContain("AdMob: banner", Log);
		Assert.True(Find<DialogStageBanner>()._BannerMeshRenderer.enabled);
		Assert.Single(Engine.OpenedUrls);
	}
}
