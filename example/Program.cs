// Does the host's part, since no engine runs here: builds the scene's objects, feeds standard input as
// mouse, keys and buttons, runs frames and prints what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Set by BuildScene and read by Run and Show; each call of BuildScene points them at the new
	/// scene's objects.
	/// </summary>
	public static zenvevo_SelectedMode Mode;
	public static zenvevo_toggleViewModeNew Toggle;
	public static zenvevo_destructibleFieldNew Field;
	public static zenvevo_ChargeCreator Creator;
	public static BlastingAudioManager Audio;
	public static Text Version;

	public static void Main()
	{
		// Makes float.Parse read the input, and the interpolations print numbers, with a point as
		// the decimal sign on any machine, so the output does not change with locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		BuildScene();
		// Each line of standard input is one command; ReadLine gives null at the end of input,
		// after which one last Show prints the final state.
		for (string line; (line = Console.ReadLine()) != null;)
		{
			Run(line);
		}
		Show();
	}

	/// <summary>A fresh scene, as the engine would load it; the first frame wakes it.</summary>
	public static void BuildScene()
	{
		// Clear leaves the host unloaded, so AddComponent wakes nothing below: the Set calls land
		// before each Awake reads them, as inspector values would, and everything wakes together
		// on the first frame.
		Host.Clear();
		Camera camera = Add<Camera>("Camera");
		camera.orthographicSize = 10f; // 30 pixels a unit on the 800 x 600 screen
		// Rays start at this z of -2 and run along +z, so a unit box centred at z 0 is met 1.5
		// units out, inside the 5-unit reach of the click raycast in zenvevo_SelectedMode.
		camera.transform.position = new Vector3(0f, 0f, -2f);
		Mode = Add<zenvevo_SelectedMode>("Mode");
		Add<zenvevo_ChargeSettings>("Settings");
		Toggle = Add<zenvevo_toggleViewModeNew>("View Button");
		// Turned half round, so plan (x, y) stands at (5 + x, 9, 5 + y): over the field, on its top layer.
		zenvevo_GameWorld world = Add<zenvevo_GameWorld>("World");
		Set(world, "_offset", new Vector3(5f, 9f, 5f));
		Set(world, "_rotation", new Vector3(0f, 180f, 0f));
		Field = Add<zenvevo_destructibleFieldNew>("Field");
		// Awake fills every voxel with 1, so before any blast Show counts 20 * 10 * 20 = 4000
		// solid voxels.
		Set(Field, "_gridSize", new Vector3Int(20, 10, 20));

		// Inactive, so neither Find nor any frame sees it; Instantiate clones copy its public and
		// SerializeField fields, with references to its own children repointed at the clone's.
		GameObject charge = Prefab("Charge");
		zenvevo_ChargeNew chargeNew = charge.AddComponent<zenvevo_ChargeNew>();
		// The box, size 1 by default here, is what the click raycast hits.
		charge.AddComponent<BoxCollider>();
		Set(chargeNew, "_lineRendererMaterial", new Material());
		Set(chargeNew, "_mesh", Child(charge, "Mesh"));
		Set(chargeNew, "_particle2d", Child(charge, "Particle 2D").AddComponent<ParticleSystem>());
		Set(chargeNew, "_particle3d", Child(charge, "Particle 3D").AddComponent<ParticleSystem>());
		GameObject blaster = Prefab("Blaster");
		blaster.AddComponent<zenvevo_blasterNew>();

		// zenvevo_ChargePool's Awake reads this creator's _chargePrefab through FindObjectOfType,
		// so the prefabs must be set before the first frame.
		Creator = Add<zenvevo_ChargeCreator>("Charge Creator");
		Creator._chargePrefab = charge;
		Creator._blasterPrefab = blaster;
		Creator._gridSize = new Vector2(2f, 2f);
		Creator._diameter = 150f;
		Creator._length = 12f;
		Creator._explosiveLength = 85f;
		Creator._delay = 25f;
		// Ten clones, so once all ten are active GetPooledCharge returns null.
		Set(Add<zenvevo_ChargePool>("Charge Pool"), "_poolSize", 10);

		GameObject debris = Prefab("Debris");
		debris.AddComponent<zenvevo_debris>();
		debris.AddComponent<Rigidbody>();
		zenvevo_debrisPool debrisPool = Add<zenvevo_debrisPool>("Debris Pool");
		Set(debrisPool, "_debrisPrefab", debris);
		Set(debrisPool, "_poolSize", 40);

		Audio = Add<BlastingAudioManager>("Audio");
		Audio.useDistanceDelay = true;
		Audio.chargeCountReduction = 1;
		Audio.ignitionVolume = 0.5f;
		Audio.explosionVolume = 1f;
		Audio.debrisVolume = 0.7f;
		Set(Audio, "explosionsDelayMin", 0.1f);
		Set(Audio, "explosionsDelayMax", 0.3f);
		Set(Audio, "debrisDelayMin", 0.5f);
		Set(Audio, "debrisDelayMax", 1f);
		// Here a source counts as playing for its clip's length after its start, so an explosion
		// started at 1.000 is listed by Show until 3.000.
		Audio.ignitionClips = new[] { new AudioClip { name = "ignition", length = 1f } };
		Audio.explosionClips = new[] { new AudioClip { name = "explosion", length = 2f } };
		Audio.debrisClips = new[] { new AudioClip { name = "debris", length = 3f } };
		Audio.rumbleClips = new[] { new AudioClip { name = "rumble", length = 4f } };
		Audio.rumbleSource = Audio.gameObject.AddComponent<AudioSource>();
		Audio.ignitionsPool = Add<zenvevo_audioPool>("Ignitions");
		Audio.explosionsPool = Add<zenvevo_audioPool>("Explosions");
		Audio.debrisPool = Add<zenvevo_audioPool>("Debris Sounds");
		// Four sources each, so a fifth sound of one kind gets null from GetPooledAudio while the
		// other four still play.
		foreach (zenvevo_audioPool pool in new[] { Audio.ignitionsPool, Audio.explosionsPool, Audio.debrisPool })
		{
			Set(pool, "_poolSize", 4);
		}

		Version = Add<Text>("Version");
		Version.gameObject.AddComponent<VersionNumber>();
	}

	/// <summary>One command of the input; see the README.</summary>
	public static void Run(string line)
	{
		// A blank line gives no words, so FirstOrDefault is null and the command is ignored.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w.FirstOrDefault())
			{
				case null: break;
				// Screen pixels: with the camera at (0, 0) and 1/30 unit a pixel, pixel (430, 330)
				// is world (1, 1), as (430 - 400) / 30 = 1.
				case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f); break;
				// A pressed key reads as down only in the next frame, since each frame ends by
				// clearing the down and up sets.
				case "press": Input.Press(Enum.Parse<KeyCode>(w[1])); break;
				case "release": Input.Release(Enum.Parse<KeyCode>(w[1])); break;
				// Each frame adds 1/60 s of host time; a count of 0 or less runs no frames.
				case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Host.Frame(1f / 60f); break;
				case "mode": Mode._chargeMode = Enum.Parse<zenvevo_SelectedMode.ChargeMode>(w[1]); break;
				// Sets the creator field of that name to a float; an unknown name, or a field of
				// another type, throws ArgumentException, which is caught below.
				case "set": Set(Creator, w[1], float.Parse(w[2])); break;
				case "delays": Creator.UpdateChargeDelays(); break;
				case "view": Toggle.ToggleViewMode(); break;
				// The prefab is inactive, so only a placed blaster is found; with none, nothing
				// happens.
				case "blast": UnityEngine.Object.FindObjectOfType<zenvevo_blasterNew>()?.Blast(); break;
				case "stop": Audio.StopBlastingSounds(); break;
				case "show": Show(); break;
				default: throw new FormatException();
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
			// Skipped lines go to standard error, keeping standard output for Show; other
			// exception types are not caught and end the program.
			Console.Error.WriteLine("skipped: " + line);
		}
	}

	public static void Show()
	{
		Console.WriteLine($"version {Version.text}, view {Mode._viewMode}, time {AudioSettings.dspTime:0.000}");
		// Before the first frame the list may still be null, and then no charges are printed.
		foreach (zenvevo_ChargeNew c in Creator._chargeList ?? new System.Collections.Generic.List<zenvevo_ChargeNew>())
		{
			Console.WriteLine(c == null ? "  null" : $"  charge {c.index} at ({c.transform.position.x}, {c.transform.position.y}) selected {c._selected}" +
				$" connected {c._connected} delay {c._delay} total {c._totalDelay} force {c._force:0.###}" +
				$" links [{string.Join(",", c._connectedCharges.Select(l => l ? l.index.ToString() : "-"))}]" +
				$" exploded {c._exploded} particle2d {((ParticleSystem)FieldOf(c, "_particle2d").GetValue(c)).isPlaying}");
		}
		zenvevo_blasterNew blaster = UnityEngine.Object.FindObjectOfType<zenvevo_blasterNew>();
		if (blaster)
		{
			Console.WriteLine($"  blaster at ({blaster.transform.position.x}, {blaster.transform.position.y}) charge {blaster._connectedCharge.index}");
		}
		// Only active debris is counted, since inactive objects are not found; the voxel count is
		// blank while _voxels is null.
		Console.WriteLine($"field solid voxels {Field._voxels?.Cast<float>().Count(v => v > 0f)}, debris {UnityEngine.Object.FindObjectsOfType<zenvevo_debris>().Length}");
		// Only sources that have not been stopped and are still within their clip's length after
		// starting are printed.
		foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
		{
			Console.WriteLine($"  sound {s.clip.name} at {s.startTime:0.000} volume {s.volume} pitch {s.pitch:0.00} blend {s.spatialBlend}");
		}
	}

	/// <summary>What the inspector does: sets a field, private ones too.</summary>
	public static void Set(object target, string name, object value) => FieldOf(target, name).SetValue(target, value);

	/// <summary>
	/// GetField with these flags finds private fields only when the exact runtime type declares
	/// them, not a base class; a name that is not found throws ArgumentException.
	/// </summary>
	static FieldInfo FieldOf(object target, string name) =>
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? throw new ArgumentException(name);

	static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

	/// <summary>Prefabs are inactive objects, so that no Find and no frame sees them.</summary>
	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Parented so that it is hidden along with an inactive prefab and copied with it by
		// Instantiate.
		go.transform.parent = parent.transform;
		return go;
	}
}
