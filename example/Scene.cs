/*
 * The host's part, as a Unity scene and the engine around it would play it: builds the objects the
 * scene holds, runs frames through the engine stand-in, and turns typed commands into the device's
 * keys and taps and the UI's button, toggle and slider events. Program reads the commands from
 * standard input; the tests drive the same class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
	public _road_generator road;
	public _Control_Zones zones;
	public _Game_Actions actions;
	public _pausegame pause;
	public _Player player;
	public _audio_control audio;
	public _change_orientation orientation;
	public ScrollingBackground background;
	public SpeedLabel label;
	public Slider slider;
	/// <summary>
	/// Maps the name in `click &lt;name&gt;` to the handler a UI button would call. A name not in
	/// the map throws KeyNotFoundException in Parse, and Do reports that as a bad command.
	/// </summary>
	Dictionary<string, Action> clicks;
	/// <summary>
	/// A toggle command sets the Toggle and then hands that same Toggle to its handler.
	/// </summary>
	Dictionary<string, (Toggle, Action<Toggle>)> toggles;
	/// <summary>
	/// Holder of every prefab. Its children are never activeInHierarchy, so Engine.Frame neither
	/// wakes their behaviours nor tests their colliders. Only the clones the game makes take part
	/// in frames.
	/// </summary>
	Transform prefabs;

	/// <summary>
	/// Engine.Reset comes first so that objects from an earlier Scene are marked destroyed and
	/// dropped from GameObject.all. Without it their behaviours would keep running in this scene's
	/// frames. No Awake or Start runs here; the first Engine.Frame does that.
	/// </summary>
	public Scene(bool vertical = true, bool random = false)
	{
		Engine.Reset();
		Screen.width = vertical ? 600 : 1000;
		Screen.height = vertical ? 1000 : 600;
		new GameObject("Main Camera").AddComponent<Camera>();

		// Prefabs lie under an inactive holder, so they are not live themselves.
		prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		// Sizes become renderer bounds for Engine.Overlap. A 1 by 1 coin and the 2 by 3 player
		// touch once their centres are under 1.5 apart across and under 2 apart vertically.
		GameObject tileA = Piece("Road_A", 4, 10), tileB = Piece("Road_B", 4, 10);
		GameObject start = Piece("Start", 4, 10), end = Piece("End", 4, 10);
		GameObject left = Piece("Scenery_Left", 6, 10), right = Piece("Scenery_Right", 6, 10);
		GameObject coin = Piece("Coin", 1, 1, "Coin");
		coin.AddComponent<AudioSource>();
		GameObject obstacle = Piece("Obstacle", 2, 2, "Enemy");
		// The hit test expects this ParticleSystem to be playing after an obstacle is struck.
		obstacle.AddComponent<_obstacle_collider>()._particles = obstacle.AddComponent<ParticleSystem>();
		// The wall is 12 wide. With the 2-wide player, centres under 7 apart across overlap, so a
		// wall centred on the middle lane reaches the lanes at -4, 0 and 4.
		GameObject wall = Piece("Wall", 12, 1, "Enemy_Wall");

		// Builds a zone whose lane arrays hold `lanes` copies of one tile, with one lane set of
		// tile A and one of tile B. `order` decides how both those sets and the scenery are
		// picked, and the start and end pieces reuse the zone's scenery.
		_road_zone Zone(string name, int lanes, _random_type order, params GameObject[] enemies)
		{
			_background_limit Limit(GameObject tile) => new _background_limit { _Background_Left = left, _Background_Right = right, _lane = Enumerable.Repeat(tile, lanes).ToArray() };
			_lane Lane(GameObject tile) => new _lane { _lane_files = Enumerable.Repeat(tile, lanes).ToArray() };
			return new _road_zone
			{
				_name = name, _lane = new[] { Lane(tileA), Lane(tileB) }, _random = order,
				_background = new[] { new _background { _left = left, _right = right } }, _random_background = order,
				_start_zone = Limit(start), _end_zone = Limit(end), _Enemies_Type = enemies
			};
		}

		GameObject roadObject = new GameObject("Road");
		road = roadObject.AddComponent<_road_generator>();
		// The tests index _game_zones this way: City (3 lanes, obstacles only) must stay at index
		// 0 and Desert (4 lanes, obstacles and walls) at index 1.
		road._game_zones = new[] { Zone("City", 3, _random_type.Alternate, obstacle), Zone("Desert", 4, _random_type.Random, obstacle, wall) };
		road.speed = 0.2f;
		// The obstacle test checks this: obstacles start at 10 meters and are laid at least 20
		// apart.
		road._obstacle_distance = 20;
		road._start_create_enemy_on = 10;
		road.attempts = 3;
		road.Minimum_Coins_in_chain = 1;
		road.Maximum_Coins_in_chain = 5;
		road.Minimum_Distance = 10;
		road._Coin_Prefab = coin;
		road._Best_Score = new Text[2];
		road._Best_Distance = new Text[2];
		zones = roadObject.AddComponent<_Control_Zones>();
		// These entries are not in meter order. The zone test expects the list to be sorted by
		// meters once the scene starts.
		zones._zones_random = new List<_load_zones> { new _load_zones("Desert", 40), new _load_zones("City", 0), new _load_zones("City", 80) };
		zones._randomize_all_zones = random;
		actions = roadObject.AddComponent<_Game_Actions>();
		pause = roadObject.AddComponent<_pausegame>();

		GameObject playerObject = new GameObject("Player");
		playerObject.transform.position = new Vector3(0, 20, 0);
		player = playerObject.AddComponent<_Player>();
		player._start_player_on_lane = 1;
		// The tests expect index 2 while all attempts remain and index 0 at game over.
		player._sprites_damage = new[] { new Sprite(), new Sprite(), new Sprite() };
		SpriteRenderer sprite = playerObject.AddComponent<SpriteRenderer>();
		sprite.size = new Vector2(2, 3);
		sprite.sprite = player._sprites_damage[2];
		// The player's collider is a trigger, so every overlap with it sends OnTriggerEnter2D
		// carrying the other collider, rather than a collision message.
		playerObject.AddComponent<BoxCollider2D>().isTrigger = true;
		playerObject.AddComponent<AudioSource>();
		audio = new GameObject("Audio").AddComponent<_audio_control>();
		audio.gameObject.AddComponent<AudioSource>();

		orientation = new GameObject("Orientation").AddComponent<_change_orientation>();
		orientation._verticalmode = vertical;
		orientation._canvas = new GameObject[2];
		orientation._anim = new Animator[2];
		Canvas(0);
		Canvas(1);

		GameObject quad = new GameObject("Background");
		// ScrollingBackground writes its texture offset into this material, and Show reports the
		// offset's y.
		quad.AddComponent<Renderer>().sharedMaterial = new Material();
		background = quad.AddComponent<ScrollingBackground>();
		background.scrollSpeed = 0.1f;
		background.isScrolling = true;
		new GameObject("StartApp").AddComponent<StartAppBackPlugin>();
		label = new GameObject("Speed_Label").AddComponent<SpeedLabel>();
		label.text = label.gameObject.AddComponent<Text>();
		label.text.text = "Easy";
		slider = new GameObject("Speed_Slider").AddComponent<Slider>();
		slider.value = 1;

		clicks = new Dictionary<string, Action> { ["Play"] = actions._Start_Game, ["Retry"] = actions._Retry_Game, ["Exit"] = actions._Exit_Game, ["Pause"] = pause._pause, ["Resume"] = pause._resume };
		toggles = new Dictionary<string, (Toggle, Action<Toggle>)>
		{
			// Start states: invincible off, auto on, touch off.
			["invincible"] = (UiToggle(false), player._inmortal_change),
			["auto"] = (UiToggle(true), player._auto_change_demo),
			["touch"] = (UiToggle(false), player._change_controls)
		};
	}

	/// <summary>
	/// Makes one prefab under the inactive holder. Only tagged pieces get a BoxCollider2D, so road
	/// tiles and scenery never reach Engine.Contacts.
	/// </summary>
	GameObject Piece(string name, float width, float height, string tag = "Untagged")
	{
		GameObject g = Child(name, prefabs.gameObject);
		g.tag = tag;
		// The coin has a plain Renderer, every other piece a SpriteRenderer.
		Renderer r = tag == "Coin" ? g.AddComponent<Renderer>() : g.AddComponent<SpriteRenderer>();
		r.size = new Vector2(width, height);
		if (tag != "Untagged")
			g.AddComponent<BoxCollider2D>();
		return g;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	/// <summary>One layout: index 0 horizontal, 1 vertical.</summary>
	void Canvas(int i)
	{
		GameObject canvas = new GameObject(i == 0 ? "Canvas_Horizontal" : "Canvas_Vertical");
		// The animator under Menu matters: Show takes its parent as the menu panel.
		GameObject menu = Child("Menu", canvas), over = Child("GameOver", canvas), play = Child("GamePlay", canvas), paused = Child("Pause", canvas);
		orientation._canvas[i] = canvas;
		orientation._anim[i] = Child("Menu_Animation", menu).AddComponent<Animator>();
		// Distance, score, best score twice, best distance twice, game-over distance and score.
		Text[] texts = new[] { play, play, menu, over, menu, over, over, over }.Select(p => Child("Text", p).AddComponent<Text>()).ToArray();
		GameObject[] huds = { over, play, paused };
		if (i == 0)
		{
			orientation._txt_list_h = texts;
			orientation._hud_objs_h = huds;
		}
		else
		{
			orientation._txt_list_v = texts;
			orientation._hud_objs_v = huds;
		}
	}

	static Toggle UiToggle(bool on)
	{
		Toggle t = new GameObject("Toggle").AddComponent<Toggle>();
		t.isOn = on;
		return t;
	}

	/// <summary>Carries out one command line; returns what `show` shows, else null.</summary>
	public string Do(string line)
	{
		Func<string> command;
		try
		{
			command = Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException || e is ArgumentException)
		{
			return "bad command: " + line;
		}
		return command();
	}

	Func<string> Parse(string[] w)
	{
		switch (w.FirstOrDefault())
		{
			case "frames":
				// A count of zero or below runs no frame. The loop also stops early once
				// Application.Quit has been asked, for example after `click Exit`.
				int n = int.Parse(w[1]);
				return () =>
				{
					for (int i = n; i > 0 && !Application.quitAsked; i--)
						Engine.Frame();
					return null;
				};
			case "key":
				// Enum.Parse is case-sensitive here and throws ArgumentException on an unknown
				// name.
				KeyCode key = Enum.Parse<KeyCode>(w[1]);
				return () => { Input.Press(key); return null; };
			case "tap":
				// Invariant culture makes `tap 100.5 500` parse the same under any locale. The tap
				// is seen in the next frame.
				float x = float.Parse(w[1], CultureInfo.InvariantCulture), y = float.Parse(w[2], CultureInfo.InvariantCulture);
				return () => { Input.Tap(x, y); return null; };
			case "click":
				Action click = clicks[w[1]];
				return () => { click(); return null; };
			case "toggle":
				(Toggle toggle, Action<Toggle> changed) = toggles[w[1]];
				// Only `on` or `off` is accepted. Another word throws FormatException, and a
				// missing word throws IndexOutOfRangeException.
				bool on = w[2] == "on" ? true : w[2] == "off" ? false : throw new FormatException();
				return () => { toggle.isOn = on; changed(toggle); return null; };
			case "slider":
				float value = float.Parse(w[1], CultureInfo.InvariantCulture);
				// The player's handler reads the new value before the label's handler does.
				return () => { slider.value = value; player._update_speed(slider); label.changeLabel(slider); return null; };
			case "show":
				// Before the first frame the HUD text references are unset, so this returns a hint
				// instead of dereferencing null.
				return () => road._HUD_distance == null ? "nothing shown yet: run a frame first" : Show();
		}
		throw new FormatException();
	}

	string Show()
	{
		// Counts only the gameplay HUD's `_Attemp` children that are still activeSelf: 3 at start,
		// 2 after one hit.
		Transform icons = road._HUD_GamePlay.transform;
		int attempts = Enumerable.Range(0, icons.childCount).Count(i => icons.GetChild(i).name == "_Attemp" && icons.GetChild(i).gameObject.activeSelf);
		Vector2 offset = background.GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex");
		// Invariant culture keeps a decimal point in the output. `0.###` prints 0.2f as 0.2 and
		// 0.6f as 0.6, and the City lanes print as -4,0,4.
		return string.Create(CultureInfo.InvariantCulture,
			$"distance {road._HUD_distance.text} score {road._HUD_score.text} | best score {road._Best_Score[0].text} best distance {road._Best_Distance[0].text}"
			+ $" | game over distance {road._HUD_GO_distance.text} score {road._HUD_GO_score.text}"
			+ $" | menu {On(actions._anim.transform.parent.gameObject.activeInHierarchy)} gameplay {On(road._HUD_GamePlay.activeInHierarchy)} game-over {On(road._HUD_GameOver.activeInHierarchy)} pause {On(road._HUD_Pause.activeInHierarchy)}"
			+ $" | attempts {attempts} | speed {road.speed:0.###} | x {player.transform.position.x:0.##} lanes {string.Join(",", player._positions_player)}"
			+ $" | invincible {On(player._inmortal)} auto {On(player._auto_change_lane)} touch {On(player._ctrls._touch_screen_control)}"
			+ $" | label {label.text.text} | background {offset.y:0.###}");
	}

	static string On(bool b) => b ? "on" : "off";
}
