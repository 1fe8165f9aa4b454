/*
 * Runs the game from standard input instead of Unity's player. Main subscribes BuildScene to scene
 * loads and loads a level, then reads one command per line, runs it and prints a status line.
 * BuildScene rebuilds the gameplay scene's objects on each load and publishes them through the
 * static fields, which Run and Status read. Commands call gameplay methods or set its bool fields
 * by reflection, hold a key, move the player, or advance frames of 0.1 s.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MadLevelManager;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: loads a level, builds the gameplay scene's objects as the scene file holds
/// them, then runs frames and delivers the clicks and keys typed on standard input.
/// </summary>
public static class Example
{
	/// <summary>
	/// Reset by BuildScene on every scene load, so all three are null outside the gameplay scene;
	/// Run's guards and Status rely on that.
	/// </summary>
	public static gameplay game;
	public static Civilian1 civilian;
	public static IAPController removeAds;

	public static void Main(string[] args)
	{
		// Subscribed before the first load, because outside a frame the stub SceneManager loads at
		// once and raises sceneLoaded inside LoadLevelByName.
		SceneManager.sceneLoaded += BuildScene;
		MadLevel.LoadLevelByName(args.Length > 0 ? args[0] : "Level 1");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				// Only a FormatException from Number is caught here; other exceptions are not
				// handled in this loop.
				Run(line.Trim());
			}
			catch (FormatException)
			{
				Console.WriteLine("Bad number: " + line);
			}
			// A status line follows every input line, including unknown commands and bad numbers.
			Console.WriteLine(Status());
		}
	}

	static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

	static Transform Point(string name, float x, float z)
	{
		Transform point = new GameObject(name).transform;
		point.position = new Vector3(x, 0, z);
		return point;
	}

	/// <summary>Builds the objects of the scene that loaded; only the gameplay scene holds any.</summary>
	public static void BuildScene(string sceneName)
	{
		// Cleared first so that any scene other than Gameplay leaves these null, since the load
		// already dropped the old objects.
		game = null;
		civilian = null;
		removeAds = null;
		if (sceneName != "Gameplay") return;

		GameObject controller = new GameObject("Controller");
		// Added before gameplay, so it already exists when gameplay's Awake and OnEnable run
		// inside AddComponent.
		controller.AddComponent<AudioSource>();
		game = controller.AddComponent<gameplay>();
		game.sound_touch = new AudioClip { name = "click" };
		game.Win_Sound = new AudioClip { name = "win" };
		game.RateWind = Make<Canvas>("RateWind");
		game.Startcanvas = Make<Canvas>("Startcanvas");
		game.successwind = Make<Canvas>("successwind");
		game.failwind = Make<Canvas>("failwind");
		game.pausewind = Make<Canvas>("pausewind");
		game.lvl = Make<Text>("lvl");
		game.leveltxt = Make<Text>("leveltxt");
		game.Time1 = Make<Text>("Time1");
		game.totltxt = Make<Text>("totltxt");
		game.failed_txt = Make<Text>("failed_txt");
		game.joystick = Make<JoystickEvent>("Joystick").gameObject;
		game.cam1 = new GameObject("cam1");
		game.cam2 = new GameObject("cam2");
		// Three models tagged Player; inappurchase.count picks Player_1, so it must be 0 to 2 or
		// the index on the next line is out of range.
		game.Current_player = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			game.Current_player[i] = new GameObject("Model " + i);
			game.Current_player[i].tag = "Player";
		}
		game.Player_1 = new[] { game.Current_player[inappurchase.count].transform };
		// Spawn i sits at x = -10·i, z = -10, so Spawn 0 is (0, 0, -10).
		game.Player_pos = new GameObject[20];
		for (int i = 0; i < 20; i++)
			game.Player_pos[i] = Point("Spawn " + i, -10 * i, -10).gameObject;

		// The civilian starts at (50, 0, 0), which is Waypoint 0; Waypoint 1 is 20 units along z.
		civilian = Make<Animator>("Civilian").gameObject.AddComponent<Civilian1>();
		civilian.transform.position = new Vector3(50, 0, 0);
		civilian.gameObject.AddComponent<NavMeshAgent>();
		civilian.gameObject.AddComponent<AudioSource>();
		civilian.Die_Sound = new AudioClip { name = "die" };
		// Gorilla holds every model in Current_player's order, so the same index selects the
		// chosen one.
		civilian.Gorilla = game.Current_player.Select(model => model.transform).ToArray();
		civilian.waypoints = new[] { Point("Waypoint 0", 50, 0), Point("Waypoint 1", 50, 20) };

		// Kept only through its Awake, which stores it in firebase.f_base.
		Make<firebase>("Firebase");
		removeAds = Make<Button>("RemoveAds").gameObject.AddComponent<IAPController>();
		removeAds.productId = "no_ads";
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse with a point on any locale; bad text throws
	/// FormatException, which Main catches.
	/// </summary>
	static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	static void Run(string line)
	{
		// "player 1 2 3" splits into "player" and "1 2 3"; a line with no space gets an empty
		// argument.
		string[] words = line.Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		// DeclaredOnly keeps click to gameplay's own public methods, so inherited ones such as
		// StartCoroutine cannot be invoked.
		MethodInfo method = typeof(gameplay).GetMethod(arg, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		FieldInfo flag = typeof(gameplay).GetField(arg);
		switch (words[0])
		{
			case "level":
				MadLevel.LoadLevelByName(arg);
				return;
			// One 0.1 s frame follows, so Update and due coroutines run before the status is
			// printed.
			case "click" when game != null && method != null && method.GetParameters().Length == 0:
				method.Invoke(game, null);
				Engine.Frame(0.1f);
				return;
			case "buy" when game != null:
				removeAds.GetComponent<Button>().onClick.Invoke();
				Engine.Frame(0.1f);
				return;
			case "escape":
				Input.keysHeld.Add(KeyCode.Escape);
				Engine.Frame(0.1f);
				Input.keysHeld.Remove(KeyCode.Escape);
				return;
			// Only sets a bool field to true; there is no command that clears one.
			case "set" when game != null && flag?.FieldType == typeof(bool):
				flag.SetValue(game, true);
				Engine.Frame(0.1f);
				return;
			// Moves the chosen model without running a frame; "player 50 0 20" puts it on Waypoint
			// 1.
			case "player" when game != null && arg.Split(' ').Length == 3:
				float[] p = arg.Split(' ').Select(Number).ToArray();
				game.Player_1[0].position = new Vector3(p[0], p[1], p[2]);
				return;
			case "wait":
				// "wait 1.5" gives 15 frames; "wait 0.04" rounds to 0 and runs none.
				for (int frames = (int)Math.Round(Number(arg) * 10); frames > 0; frames--)
					Engine.Frame(0.1f);
				return;
		}
		// Also reached when a case's guard fails, such as click outside the gameplay scene.
		Console.WriteLine("Unknown command: " + line);
	}

	static string Status()
	{
		string status = "scene " + SceneManager.GetActiveScene().name + " | level " + MadLevel.currentLevelName + " (" + MadLevel.arguments + ")";
		if (game == null) return status;
		// Status lists only the enabled canvases, by their object names.
		Canvas[] windows = { game.RateWind, game.Startcanvas, game.successwind, game.failwind, game.pausewind };
		return status + " | time " + game.Time1.text + " | score " + game.leveltxt.text + " | total " + game.totltxt.text
			+ " | failed " + game.failed_txt.text
			+ " | windows " + string.Join(",", windows.Where(w => w.enabled).Select(w => w.gameObject.name))
			+ " | joystick " + game.joystick.activeSelf + " cam1 " + game.cam1.activeSelf + " cam2 " + game.cam2.activeSelf
			+ " | civilian " + civilian.GetComponent<Animator>().currentState + (civilian.gameObject.activeSelf ? "" : " (inactive)");
	}
}
