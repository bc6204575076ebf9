/*
 * Tests that drive the program's own scene through text commands (mouse moves, key presses, frame
 * steps, modes and settings) sent to Program.Run, then check the charge list, blaster, voxel field
 * and audio pools. Helpers turn plan coordinates into pixel mouse commands and build clicks and
 * drag gestures from them. Every test shares static Program state, so the assembly attribute below
 * turns off parallel runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test drives the example's own scene through input and frames, as the program runs.</summary>
public class JobTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from a rebuilt scene that has
	/// already run one frame.
	/// </summary>
	public JobTests()
	{
		// The browser flag is static and one test sets it to true, so it is reset before the scene
		// is rebuilt.
		SimpleFileBrowser.FileBrowser.IsOpen = false;
		Program.BuildScene();
		Run("frames 1");
	}

	/// <summary>
	/// Deleting a charge leaves a null slot here rather than shifting the list, so test indexes
	/// stay tied to placement order.
	/// </summary>
	static List<zenvevo_ChargeNew> Charges => Program.Creator._chargeList;

	/// <summary>
	/// Lines go to Program.Run one at a time, in the order given.
	/// </summary>
	static void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			Program.Run(line);
		}
	}

	// Plan (x, y) in pixels: 30 a unit around the screen's centre.
	static string Mouse(float x, float y) => $"mouse {400 + 30 * x} {300 + 30 * y}";

	/// <summary>
	/// Press and release each get their own frame, so the scene sees them in separate updates;
	/// Click(3.7, 0.6) moves the mouse to pixel (511, 318).
	/// </summary>
	static void Click(float x, float y) => Run(Mouse(x, y), "press Mouse0", "frames 1", "release Mouse0", "frames 1");

	/// <summary>
	/// Connect mode stays on afterwards, so a test that places charges after wiring must send "mode
	/// New" first.
	/// </summary>
	static void Wire(float x1, float y1, float x2, float y2) =>
		Run("mode Connect", Mouse(x1, y1), "press Mouse0", "frames 1", Mouse(x2, y2), "release Mouse0", "frames 1");

	/// <summary>
	/// Reads a non-public instance field by name; a wrong name makes GetField return null and the
	/// call throw.
	/// </summary>
	static T Private<T>(zenvevo_ChargeNew c, string name) =>
		(T)typeof(zenvevo_ChargeNew).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);

	static IEnumerable<AudioSource> Playing(string clip) => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip.name == clip);

	[Fact]
	public void PlaceSnapsToGridWithCreatorValuesAndOneBlaster()
	{
		// The first charge is expected at (4, 0, 1), not at the raw (3.7, 0.6), and it takes the
		// creator's default values.
		Click(3.7f, 0.6f);
		Click(0, 0);
		zenvevo_ChargeNew first = Charges[0];
		Assert.Equal((4f, 0f, 1f), (first.transform.position.x, first.transform.position.y, first.transform.position.z));
		Assert.Equal((0, 150f, 12f, 85f, 25f, 25f), (first.index, first._diameter, first._length, first._explosiveLength, first._delay, first._totalDelay));
		Assert.Equal(1, Charges[1].index);
		// Two charges still give exactly one blaster, linked to the first charge and standing at y
		// = -3.
		zenvevo_blasterNew blaster = Assert.Single(Object.FindObjectsOfType<zenvevo_blasterNew>());
		Assert.Same(first, blaster._connectedCharge);
		Assert.Equal(-3f, blaster.transform.position.y);

		// With no Shift held, only the press places a charge: moving to (2, 4) with the button
		// down adds nothing, so the count goes from 2 to 3.
		Run(Mouse(0, 4), "press Mouse0", "frames 1", Mouse(2, 4), "frames 1", "release Mouse0");
		Assert.Equal(3, Charges.Count);
		// With Shift held, each frame of the drag places a charge at (0, 6), (2, 6) and (4, 6),
		// which brings the count to 6.
		Run(Mouse(0, 6), "press LeftShift", "press Mouse0", "frames 1", Mouse(2, 6), "frames 1", Mouse(4, 6), "frames 1");
		Assert.Equal(6, Charges.Count);
	}

	[Fact]
	public void PlaceIsBlockedOnChargeTakenCellAndOpenBrowserButNotOnWire()
	{
		Click(0, 0);
		Click(4, 0);
		// A second click on a taken cell is refused, and so is (0.8, 0.8), which is expected to
		// fall in the same cell.
		Click(0, 0);
		Click(0.8f, 0.8f);
		Assert.Equal(2, Charges.Count);
		Wire(0, 0, 4, 0);
		Run("mode New");
		// A wire crossing (2, 0) does not block placing a charge there.
		Click(2, 0);
		Assert.Equal(3, Charges.Count);
		SimpleFileBrowser.FileBrowser.IsOpen = true;
		Click(0, 4);
		Assert.Equal(3, Charges.Count);
	}

	[Fact]
	public void SelectTogglesCharge()
	{
		Click(0, 0);
		Run("mode Select");
		Click(0, 0);
		Assert.True(Charges[0]._selected);
		Click(0, 0);
		Assert.False(Charges[0]._selected);
	}

	[Fact]
	public void DeleteNullsSlotHidesChargeAndDropsLinks()
	{
		Click(0, 0);
		Click(2, 0);
		Click(4, 0);
		Wire(0, 0, 2, 0);
		zenvevo_ChargeNew deleted = Charges[1];
		Run("mode Select");
		Click(2, 0);
		Run("press Delete", "frames 1");
		// Delete hides the charge instead of destroying it, keeps the later charges' indexes, and
		// nulls the slot that pointed to it in charge 0's links.
		Assert.Null(Charges[1]);
		Assert.False(deleted.gameObject.activeSelf);
		Assert.Equal(2, Charges[2].index);
		Assert.Null(Charges[0]._connectedCharges[0]);
	}

	[Fact]
	public void WireLinksChargesAndDragsLineToMouse()
	{
		Click(0, 0);
		Click(2, 0);
		Run("mode Connect", Mouse(0, 0), "press Mouse0", "frames 1", Mouse(0, 4), "frames 1");
		// While the drag is held, line slot 5 is the one that follows the mouse; after release the
		// new link is drawn by slot 0.
		LineRenderer drag = Charges[0]._connectionLines[5];
		Assert.True(drag.enabled);
		Assert.Equal((0f, 4f), (drag.GetPosition(1).x, drag.GetPosition(1).y));
		Run(Mouse(2, 0), "release Mouse0", "frames 1");
		Assert.Equal(new[] { Charges[1] }, Charges[0]._connectedCharges);
		Assert.True(Charges[0]._connectionLines[0].enabled);
		Assert.False(drag.enabled);
	}

	[Fact]
	public void WireRefusesNothingSelfRepeatAndSixthLinkButRefillsFreedSlot()
	{
		// Seven charges stand at x = 0, 2, ..., 12.
		for (int i = 0; i < 7; i++)
		{
			Click(2 * i, 0);
		}
		// Ending a wire on empty ground or on the start charge itself adds no link.
		Wire(0, 0, 0, 8);
		Wire(0, 0, 0, 0);
		Assert.Empty(Charges[0]._connectedCharges);
		for (int i = 1; i < 7; i++)
		{
			Wire(0, 0, 2 * i, 0);
		}
		// The reverse of an existing link is refused, and only five of the six targets are kept.
		Wire(2, 0, 0, 0);
		Assert.Empty(Charges[1]._connectedCharges);
		Assert.Equal(Charges.GetRange(1, 5), Charges[0]._connectedCharges);
		Charges[2]._selected = true;
		Run("press Delete", "frames 1");
		// Deleting charge 2 frees slot 1 in charge 0's links, and the next wire fills that slot
		// rather than appending.
		Wire(0, 0, 12, 0);
		Assert.Same(Charges[6], Charges[0]._connectedCharges[1]);
	}

	[Fact]
	public void DelaysGoToSelectedOrAllThenAddUpAlongTheChain()
	{
		Click(0, 0);
		Click(2, 0);
		Click(4, 0);
		Wire(0, 0, 2, 0);
		Wire(2, 0, 4, 0);
		// With nothing selected, the delay goes to all three charges, and totals add along the
		// chain: 40, 40 + 40 = 80, 80 + 40 = 120.
		Run("set _delay 40", "delays");
		Assert.Equal(new[] { 40f, 80f, 120f }, Charges.Select(c => c._totalDelay));
		Charges[2]._selected = true;
		// Only the selected charge takes 100, so its total becomes 80 + 100 = 180.
		Run("set _delay 100", "delays");
		Assert.Equal(new[] { 40f, 40f, 100f }, Charges.Select(c => c._delay));
		Assert.Equal(new[] { 40f, 80f, 180f }, Charges.Select(c => c._totalDelay));
	}

	[Fact]
	public void BlastIn2DPlaysParticlesAfterDelaysAndSkipsUnconnected()
	{
		Click(0, 0);
		Click(2, 0);
		Click(4, 0);
		Wire(0, 0, 2, 0);
		// Nothing plays on the blast frame. Charge 0 (25 ms) plays on the next frame and charge 1
		// (50 ms total) within 60 more frames. Unwired charge 2 never plays, and the 2D blast
		// leaves all 4000 voxels solid.
		Run("blast", "frames 1");
		Assert.DoesNotContain(Charges, c => Private<ParticleSystem>(c, "_particle2d").isPlaying);
		Run("frames 1");
		Assert.Equal(new[] { true, false, false }, Charges.Select(c => Private<ParticleSystem>(c, "_particle2d").isPlaying));
		Run("frames 60");
		Assert.Equal(new[] { true, true, false }, Charges.Select(c => Private<ParticleSystem>(c, "_particle2d").isPlaying));
		Assert.Equal(4000, Program.Field._voxels.Cast<float>().Count(v => v > 0f));
	}

	/// <summary>
	/// Rebuilds the scene so settings are applied before the single charge is placed at the origin,
	/// then blasts in 3D view and counts the voxels still above zero.
	/// </summary>
	static int Blast3D(params string[] settings)
	{
		Program.BuildScene();
		Run(settings);
		Click(0, 0);
		Run("view", "blast", "frames 3");
		return Program.Field._voxels.Cast<float>().Count(v => v > 0f);
	}

	[Fact]
	public void BlastIn3DCarvesOnceHidesMeshAndThrowsDebris()
	{
		int solid = Blast3D();
		Assert.True(solid < 4000);
		Assert.True(Charges[0]._exploded);
		Assert.True(Private<ParticleSystem>(Charges[0], "_particle3d").isPlaying);
		Assert.False(Private<GameObject>(Charges[0], "_mesh").activeSelf);
		Assert.NotEmpty(Object.FindObjectsOfType<zenvevo_debris>());
		float carved = Program.Field._voxels[5, 9, 5];
		// A second blast leaves the carved voxel unchanged, because the charge is already marked
		// exploded.
		Run("blast", "frames 3");
		Assert.Equal(carved, Program.Field._voxels[5, 9, 5]);
	}

	[Fact]
	public void EffectBandsSetHoleRadiusAndForce()
	{
		// The charge stands over voxel (5, 9, 5); the balanced band keeps the force, its radius is 6.
		Blast3D();
		float[,,] voxels = Program.Field._voxels;
		Assert.Equal(1f - 3.06f, voxels[5, 9, 5], 3);
		Assert.True(voxels[5, 9, 11] <= 0f && voxels[5, 9, 12] > 0f);
		// The strong band adds half the force and widens the hole to 9 or more.
		Blast3D("set _diameter 300");
		voxels = Program.Field._voxels;
		Assert.Equal(1f - 6.12f * 1.5f, voxels[5, 9, 5], 3);
		Assert.True(voxels[5, 9, 14] <= 0f);
		// The weak band cuts force 1.08 below a voxel's strength.
		Assert.Equal(4000, Blast3D("set _explosiveLength 30"));
	}

	[Fact]
	public void SoundsPlayFromPoolsAfterDelaysAndStop()
	{
		// The dspTime read before the blast is the baseline for the start-time windows below, each
		// one frame (1/60 s) wide.
		Program.Audio.chargeCountReduction = 2;
		Click(0, 0);
		Click(2, 0);
		Wire(0, 0, 2, 0);
		double blast = AudioSettings.dspTime;
		Run("blast", "frames 1");
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
		Run("frames 3");
		// Charge 0 fires 25 ms after the blast, heard after the sound's travel from it to the camera;
		// the reduction skips charge 1.
		AudioSource ignition = Assert.Single(Playing("ignition"));
		// 3.0 / 343 is three units of travel at 343 units per second.
		Assert.InRange(ignition.startTime - 3.0 / 343 - blast, 0.025, 0.025 + 1 / 60.0);
		Assert.InRange(Playing("explosion").Single().startTime - ignition.startTime, 0.1, 0.3);
		Assert.InRange(Playing("debris").Single().startTime - ignition.startTime, 0.5, 1.0);
		Assert.True(Program.Audio.rumbleSource.isPlaying);
		Run("stop");
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
	}

	[Fact]
	public void BusyPoolSkipsItsSound()
	{
		Program.BuildScene();
		// With one ignition source, only one of the three charges is heard igniting, yet all three
		// explosions play.
		Program.Set(Program.Audio.ignitionsPool, "_poolSize", 1);
		Click(0, 0);
		Click(2, 0);
		Click(4, 0);
		Wire(0, 0, 2, 0);
		Wire(0, 0, 4, 0);
		Run("blast", "frames 4");
		Assert.Single(Playing("ignition"));
		Assert.Equal(3, Playing("explosion").Count());
	}

	[Fact]
	public void ViewToggleFlipsModeAndPoolSpatialBlend()
	{
		Run("view");
		Assert.Equal(zenvevo_SelectedMode.ViewMode.view3D, Program.Mode._viewMode);
		// The 3D view gives the pool sources a spatial blend of 1, and toggling back sets 0.
		Assert.All(Program.Audio.debrisPool._audioPool, s => Assert.Equal(1f, s.spatialBlend));
		Run("view");
		Assert.Equal(zenvevo_SelectedMode.ViewMode.view2D, Program.Mode._viewMode);
		Assert.All(Program.Audio.ignitionsPool._audioPool, s => Assert.Equal(0f, s.spatialBlend));
	}

	[Fact]
	public void ChargeStateFollowsSizeAndWorldEveryFrame()
	{
		// These three sizes are expected to give a force of exactly 1; the 3D position is rounded
		// to three places to absorb float error.
		Run("set _diameter 100", "set _length 10", "set _explosiveLength 50");
		Click(2, 4);
		zenvevo_ChargeNew c = Charges[0];
		Assert.Equal(1f, c._force);
		Assert.Equal((7.0, 9.0, 9.0), (System.Math.Round(c._position3d.x, 3), System.Math.Round(c._position3d.y, 3), System.Math.Round(c._position3d.z, 3)));
		Assert.Equal((0.5f, 0.25f), (Private<GameObject>(c, "_mesh").transform.localScale.x, Private<GameObject>(c, "_mesh").transform.localScale.y));
	}

	[Fact]
	public void VersionTextShowsApplicationVersion()
	{
		// The label must match Application.version and must not be empty.
		Assert.Equal(Application.version, Program.Version.text);
		Assert.NotEmpty(Program.Version.text);
	}
}
