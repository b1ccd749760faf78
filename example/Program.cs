// Example host: plays the engine's part for the game's scripts and no more. It builds the scenes
// in code, runs the frames, feeds the player's touches, taps and keys read from standard input,
// and prints what the screen shows after each command. The enemy's own script is not part of the
// project, so two commands stand in for it.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// Every host step advances the engine by this many seconds, so Wait counts frames of it:
	/// Wait(1) runs 50 frames and Wait(0) still runs one.
	/// </summary>
	public const float FrameTime = 0.02f;

	/// <summary>
	/// Names that Show prints, in this order, when the current scene has them; Build creates a
	/// plain body for each name after the first two, since the fighter and the enemy are built with
	/// animators of their own.
	/// </summary>
	public static string[] Shown = { "fighter", "enemy", "tick1", "tick2", "tick3", "tick4", "flag" };
	/// <summary>
	/// Health-bar bodies that Show prints and that the bar command may rescale; a name outside this
	/// list is refused.
	/// </summary>
	public static string[] Bars = { "fighterHP", "enemyHP", "enemyDummyHP" };

	// Starts the engine on a landscape phone screen with the named scene.
	public static void Start(string level)
	{
		// Pixel coordinates in the host and tests follow from this size: a swipe starts at
		// 960,540, and the tests expect the punch button at 1536,180 384x216.
		Screen.width = 1920;
		Screen.height = 1080;
		// Must be set before LoadLevel, which calls build with the level's name; levels that
		// scripts request through Application.LoadLevel come back through Build as well.
		Engine.build = Build;
		Engine.LoadLevel(level);
	}

	// The scenes as the game holds them; any other level loads empty.
	public static void Build(string level)
	{
		// The controls scene holds one object and then leaves through the check below, so only
		// "main" gets the fight and every other name stays empty.
		if (level == "controls")
			new GameObject("controls").AddComponent<controls>();
		if (level != "main")
			return;

		// Camera.main finds this camera; with it at x 0, ScreenToWorldPoint maps the screen's
		// centre to world x 0.
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

		GameObject fighter = Body("fighter", -4, -2);
		Animated(fighter, "standing", "isPunchPressed=punching isKickPressed=kicking isLPPressed=low_punching isLKPressed=low_kicking "
			+ "isDownPressed=sitting isUpPressed=jumping isWFPressed=walking_forward isWBPressed=walking_backward flag=standing "
			+ "isHit=hit isLowHit=lowHit isSittingHit=sittingHit isDead=dead isWon=won");
		// AudioSource.Play records the clip's name in Engine.played, which is how Show and the
		// tests hear sounds; the Renderer's only data is this 2-by-4 bounds size.
		fighter.AddComponent<AudioSource>();
		fighter.AddComponent<Renderer>().bounds.size = new Vector3(2, 4, 0);

		// Starts 6 units right of the fighter; its table has no flag entry, unlike the fighter's.
		GameObject enemy = Body("enemy", 2, -2);
		Animated(enemy, "enemyStanding", "isPunchPressed=enemyPunching isKickPressed=enemyKicking isLPPressed=enemy_low_punching "
			+ "isLKPressed=enemy_low_kicking isDownPressed=enemySitting isUpPressed=enemyJumping isWFPressed=enemy_walking_forward "
			+ "isWBPressed=enemy_walking_backward isHit=isEnemyHit isLowHit=isEnemyLowHit isSittingHit=enemySittingHit "
			+ "isDead=dead isWon=won");

		// Ticks start at (0, 20), above a screen that spans y -5 to 5, and the flag at (-20, 3),
		// left of one that spans about x -8.9 to 8.9.
		foreach (string name in Shown.Skip(2))
			Body(name, name == "flag" ? -20 : 0, name == "flag" ? 3 : 20);

		// Textures and clips carry only a name: GUI.Button records a texture's name as the
		// button's text, so Tap("punchButton") can find it, and Play records the clip's name.
		fighterControls script = fighter.AddComponent<fighterControls>();
		script.enemy = enemy.transform;
		script.fighterHP = Body("fighterHP", -4.5f, 4).transform;
		script.enemyHP = Body("enemyHP", 4.5f, 4).transform;
		// Both enemy bars start at the same place and scale.
		script.enemyDummyHP = Body("enemyDummyHP", 4.5f, 4).transform;
		script.skin = new GUISkin();
		script.punchButton = new Texture { name = "punchButton" };
		script.kickButton = new Texture { name = "kickButton" };
		script.punch = new AudioClip { name = "punch" };
		script.kick = new AudioClip { name = "kick" };
		script.dead = new AudioClip { name = "dead" };
	}

	/// <summary>
	/// The GameObject constructor adds the body to Engine.scene, which is what makes
	/// GameObject.Find see it; with two bodies of one name, Find returns the first added.
	/// </summary>
	private static GameObject Body(string name, float x, float y)
	{
		GameObject body = new GameObject(name);
		body.transform.position = new Vector3(x, y, 0);
		return body;
	}

	// The controller's table: each bool parameter and the state it moves to.
	private static void Animated(GameObject body, string state, string table)
	{
		// The state and every target get the "Base Layer." prefix; for example "isHit=hit" stores
		// controller["isHit"] = "Base Layer.hit", so SetBool("isHit", true) moves the state there,
		// and a repeated parameter keeps its last target.
		Animator animator = body.AddComponent<Animator>();
		animator.state = "Base Layer." + state;
		foreach (string pair in table.Split(' '))
			animator.controller[pair.Split('=')[0]] = "Base Layer." + pair.Split('=')[1];
	}

	public static void Wait(float seconds)
	{
		// Rounds to whole frames with a floor of one frame, so Wait(0) still runs a frame.
		for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--)
			Engine.Frame(FrameTime);
	}

	// A touch that begins at the screen's centre and moves the given pixels, over three frames.
	public static void Swipe(string direction, float pixels)
	{
		// For example "right" 150 runs from 960,540 to 1110,540; an unknown direction gives a
		// touch that does not move.
		Vector2 from = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 to = new Vector2(from.x + (direction == "right" ? pixels : direction == "left" ? -pixels : 0),
		                         from.y + (direction == "up" ? pixels : direction == "down" ? -pixels : 0));
		Touches(from, to);
	}

	public static void Touches(Vector2 from, Vector2 to)
	{
		// Each frame sees exactly one touch: Began at the start, then Moved and Ended at the end
		// point; emptying the list afterwards keeps the next frame from seeing the Ended touch
		// again.
		foreach (Touch touch in new[] { new Touch { phase = TouchPhase.Began, position = from },
		                                new Touch { phase = TouchPhase.Moved, position = to },
		                                new Touch { phase = TouchPhase.Ended, position = to } })
		{
			Input.touches = new[] { touch };
			Engine.Frame(FrameTime);
		}
		Input.touches = new Touch[0];
	}

	// Taps the middle of a button that the last frame drew, found by its text or texture name.
	public static bool Tap(string name)
	{
		// Engine.drawn holds what the last frame's OnGUI drew; with no match Find returns the
		// default tuple, whose kind is null.
		var button = Engine.drawn.Find(d => d.kind == "button" && d.text == name);
		if (button.kind == null)
			return false;
		// Clicks the button's centre, for example 1728,288 for a rect of 1536,180 384x216;
		// clearing the click afterwards makes the button fire in that one frame only.
		Engine.click = new Vector2(button.rect.x + button.rect.width / 2, button.rect.y + button.rect.height / 2);
		Engine.Frame(FrameTime);
		Engine.click = null;
		return true;
	}

	// The phone's back key, held for one frame.
	public static void Escape()
	{
		// Clear drops every held key, not just Escape.
		Input.held.Add(KeyCode.Escape);
		Engine.Frame(FrameTime);
		Input.held.Clear();
	}

	public static Animator Enemy()
	{
		GameObject enemy = GameObject.Find("enemy");
		// Null in scenes without an enemy, such as the controls scene, which lets Command report
		// it instead of failing.
		return enemy == null ? null : (Animator)enemy.transform.GetComponent(typeof(Animator));
	}

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "main");
		// One frame runs Start, Update and OnGUI, so the first Show already lists what the scene
		// drew.
		Wait(FrameTime);
		Show();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Blank lines are skipped with no echo and no Show.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			string answer = Command(words);
			if (answer != "")
				Console.WriteLine(answer);
			Show();
		}
	}

	private static string Command(string[] words)
	{
		float number;
		bool value;
		// Reads the last word with the invariant culture, so "0.5" parses the same in any locale;
		// for "swipe left 300" number is 300, and for "swipe left" the parse fails and the swipe
		// uses 150 pixels.
		bool numbered = float.TryParse(words.Last(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		string direction = words.Length > 1 ? words[1] : "";

		// Branch order matters: the missing-enemy check runs before both enemy forms so neither
		// calls Enemy() on null, and "enemy state true" sets the state to "Base Layer.true" rather
		// than a parameter.
		if (words[0] == "wait" && numbered && words.Length == 2)
			Wait(number);
		else if (words[0] == "swipe" && "up down left right".Split(' ').Contains(direction))
			Swipe(direction, words.Length > 2 && numbered ? number : 150);
		else if (words[0] == "tap" && words.Length == 2)
			return Tap(words[1]) ? "" : "no button " + words[1] + " on the screen";
		else if (words[0] == "escape")
			Escape();
		else if (words[0] == "enemy" && Enemy() == null)
			return "no enemy in this scene";
		else if (words[0] == "enemy" && words.Length == 3 && words[1] == "state")
			Enemy().state = "Base Layer." + words[2];
		else if (words[0] == "enemy" && words.Length == 3 && bool.TryParse(words[2], out value))
			Enemy().SetBool(words[1], value);
		else if (words[0] == "bar" && words.Length == 3 && numbered && Bars.Contains(words[1]) && GameObject.Find(words[1]) != null)
		{
			Transform bar = GameObject.Find(words[1]).transform;
			// Only the x scale changes; y and z keep their values.
			bar.localScale = new Vector3(number, bar.localScale.y, bar.localScale.z);
		}
		else
			return "commands: wait SECONDS | swipe up|down|left|right [PIXELS] | tap BUTTON | escape | "
				+ "enemy state STATE | enemy PARAMETER true|false | bar fighterHP|enemyHP SCALE";
		// An empty answer tells Main to print nothing before Show.
		return "";
	}

	private static void Show()
	{
		// Engine.time is never reset by LoadLevel, so it keeps counting across level loads.
		Console.WriteLine("time " + Engine.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
		// Later lines of multi-line text are indented under their item.
		foreach (var item in Engine.drawn)
			Console.WriteLine("  " + item.kind + " at " + item.rect + ": " + item.text.Replace("\n", "\n    "));
		// Names the current scene lacks are skipped.
		foreach (GameObject body in Shown.Select(GameObject.Find).Where(b => b != null))
		{
			Animator animator = (Animator)body.transform.GetComponent(typeof(Animator));
			Console.WriteLine("  " + body.name + " at " + body.transform.position + (animator == null ? "" : " in " + animator.state));
		}
		foreach (GameObject bar in Bars.Select(GameObject.Find).Where(b => b != null))
			Console.WriteLine("  bar " + bar.name + " scale " + bar.transform.localScale.x.ToString("0.###", CultureInfo.InvariantCulture));
		foreach (string sound in Engine.played)
			Console.WriteLine("  sound: " + sound);
		foreach (string level in Engine.loaded)
			Console.WriteLine("  loaded: " + level + (level == "main" || level == "controls" ? "" : " (an empty scene: its script is not part of this project)"));
		// Clearing after each Show means every listing holds only the sounds and loads since the
		// previous command.
		Engine.played.Clear();
		Engine.loaded.Clear();
	}
}
