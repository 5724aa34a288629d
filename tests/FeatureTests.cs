using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the game does.</summary>
public class FeatureTests
{
	/// <summary>
	/// Vertical expects orthographic size 21 at height 35, horizontal expects 12 at height 25. The
	/// canvas of the other layout stays off.
	/// </summary>
	[Theory]
	[InlineData(true, 21f, 35f)]
	[InlineData(false, 12f, 25f)]
	public void Start_lays_out_the_scene_for_its_orientation(bool vertical, float size, float height)
	{
		Scene s = null;
		// Bests of 7 and 12 are stored here, and the `show` line below expects them in the menu's
		// best texts.
		string log = Play.Output(() => s = Play.Start(vertical, false, _ =>
		{
			PlayerPrefs.SetInt("_best_score", 7);
			PlayerPrefs.SetInt("_best_distance", 12);
		}));
		Assert.Equal(size, Camera.main.orthographicSize);
		Assert.Equal(height, Camera.main.transform.position.y);
		Assert.True(s.orientation._canvas[vertical ? 1 : 0].activeSelf);
		Assert.False(s.orientation._canvas[vertical ? 0 : 1].activeSelf);
		Assert.Same((vertical ? s.orientation._txt_list_v : s.orientation._txt_list_h)[0], s.road._HUD_distance);
		// Before Play the HUD texts are empty, three attempts show, and the player stands on the
		// middle of City's three lanes at x 0.
		Assert.StartsWith("distance  score  | best score 7 best distance 12 | game over distance  score  | menu on gameplay off game-over off pause off | attempts 3 | speed 0.2 | x 0 lanes -4,0,4", s.Do("show"));
		foreach (_road_zone z in s.road._game_zones)
		{
			// The start piece and 15 rows, each row of one tile a lane and its scenery.
			Assert.Equal(16, z._objects.Count);
			Assert.Equal("Start_Zone", z._objects[0].name);
			// Each row holds one more child than _road_p has entries.
			Assert.Equal(z._road_p.Length + 1, z._objects[1].transform.childCount);
			Assert.False(z._end_zone._go.activeSelf);
		}
		// Only City, the zone scheduled at 0 meters, is live at start.
		Assert.True(s.road._game_zones[0]._full_zone.activeSelf);
		Assert.False(s.road._game_zones[1]._full_zone.activeSelf);
		// Pools: 100 coins and two enemy pools of 30 each.
		Assert.Equal(100, s.road._t_coins.Count);
		Assert.Equal(new[] { 30, 30 }, s.road._enemy_list.Select(e => e._enemy.Count));
		Assert.Contains("StartApp: init", log);
		Assert.Contains("StartApp: ad loaded", log);
		Assert.Contains("StartApp: splash shown", log);
	}

	[Fact]
	public void Play_hides_the_menu_then_starts_the_road()
	{
		Scene s = Play.Start();
		s.Do("click Play");
		Assert.Equal("_start_anim", s.actions._anim.state);
		// The menu is still on after 73 frames (1.46 s) and off after 77 (1.54 s), with the
		// gameplay HUD still off.
		s.Frames(73);
		Assert.Contains("menu on", s.Do("show"));
		s.Frames(4);
		Assert.Contains("menu off gameplay off", s.Do("show"));
		// A second Play sets the animator's _reset flag. The HUD texts stay empty for 45 frames
		// and read 0 by frame 50.
		s.Do("click Play");
		Assert.True(s.actions._anim.GetBool("_reset"));
		s.Frames(45);
		Assert.StartsWith("distance  score ", s.Do("show"));
		s.Frames(5);
		Assert.StartsWith("distance 0 score 0 ", s.Do("show"));
		Assert.Contains("gameplay on", s.Do("show"));
		Assert.True(s.audio.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void The_road_scrolls_counts_meters_speeds_up_and_recycles_its_rows()
	{
		Scene s = Play.Start();
		// Slider 3 gives speed 0.6, so a row drops 0.6 a frame. 35 frames move it 21 units, and
		// one meter is counted by then.
		s.Do("slider 3");
		s.Run();
		Transform row = s.road._scroll_zones[1];
		float y = row.position.y;
		s.Frames(35);
		Assert.Equal(y - 35 * 0.6f, row.position.y, 1);
		Assert.StartsWith("distance 1 ", s.Do("show"));
		// By 12 meters both the speed and the obstacle spacing have grown past their starting
		// values.
		s.Until(() => s.road._meters_distance == 12);
		Assert.True(s.road.speed > 0.6f);
		Assert.True(s.road._obstacle_distance > 20);
		// Every row has been recycled on top at least once, and the rows still stack 10 apart.
		List<float> ys = s.road._scroll_zones.Select(t => t.position.y).OrderBy(v => v).ToList();
		Assert.Equal(15, ys.Count);
		Assert.All(ys.Skip(1).Zip(ys), p => Assert.Equal(10, p.First - p.Second, 0));
	}

	[Fact]
	public void Arrow_keys_move_one_lane_a_press_within_the_road()
	{
		Scene s = Play.Start().Run();
		// -4 is the left edge, so a second left press leaves x there. At the right edge, the last
		// right press likewise stays at 4.
		Assert.Equal(-4, s.XAfter("key LeftArrow"));
		Assert.Equal(-4, s.XAfter("key LeftArrow"));
		s.Do("key RightArrow");
		s.Frames(1);
		Assert.Equal(0, s.XAfter("key RightArrow"));
		s.XAfter("key RightArrow");
		Assert.Equal(4, s.XAfter("key RightArrow"));
	}

	[Fact]
	public void Taps_steer_once_touch_is_on_except_in_the_pause_strip()
	{
		Scene s = Play.Start().Run();
		// With touch on, an arrow key no longer steers.
		s.Do("toggle touch on");
		Assert.Equal(0, s.XAfter("key LeftArrow"));
		// On the 600-wide vertical screen a tap at x 100 steers left and one at x 400 steers
		// right. A tap at (590, 10) lies in the pause strip and leaves x alone.
		Assert.Equal(-4, s.XAfter("tap 100 500"));
		Assert.Equal(-4, s.XAfter("tap 590 10"));
		Assert.Equal(0, s.XAfter("tap 400 500"));
	}

	[Fact]
	public void Coins_are_laid_in_chains_collected_and_pooled_again()
	{
		Scene s = Play.Start().Run();
		// The first coin taken makes the score 1. That coin's renderer and collider are off and
		// its sound is playing.
		s.Until(() => s.road._HUD_score.text != "0");
		Assert.Equal("1", s.road._HUD_score.text);
		GameObject coin = Assert.Single(s.Laid(d => d._coins), c => !c.GetComponent<Renderer>().enabled);
		Assert.False(coin.GetComponent<BoxCollider2D>().enabled);
		Assert.True(coin.GetComponent<AudioSource>().isPlaying);
		_stg_dats row = coin.transform.parent.GetComponent<_stg_dats>();
		// A chain holds 1 to 5 coins, the range Scene sets, all on one row.
		Assert.InRange(row._coins.Count, 1, 5);
		List<GameObject> chain = row._coins.ToList();
		// Once the row is recycled its list empties, and each coin of the chain is inactive and
		// back in the coin pool.
		s.Until(() => row._coins.Count == 0);
		Assert.All(chain, c => Assert.False(c.activeSelf));
		Assert.All(chain, c => Assert.Contains(c.transform, s.road._t_coins));
	}

	[Fact]
	public void Obstacles_come_after_their_meters_and_each_hit_takes_an_attempt()
	{
		Scene s = Play.Start();
		s.Do("slider 3");
		s.Run();
		// No obstacle is laid before 10 meters. After a hit, the laid obstacles stand at least 20
		// apart.
		s.Until(() => s.road._meters_distance == 10);
		Assert.Empty(s.Laid(d => d._enemies));
		s.Until(() => s.road._attempts_playgame < 3);
		List<float> ys = s.Laid(d => d._enemies).Select(e => e.transform.position.y).OrderBy(v => v).ToList();
		Assert.All(ys.Skip(1).Zip(ys), p => Assert.True(p.First - p.Second >= 20));
		// The struck obstacle hides its sprite and plays particles, the player's sound plays, and
		// the player still shows sprite 2.
		GameObject hit = Assert.Single(s.Laid(d => d._enemies), e => !e.GetComponent<SpriteRenderer>().enabled);
		Assert.True(hit.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(s.player.GetComponent<AudioSource>().isPlaying);
		Assert.Same(s.player._sprites_damage[2], s.player.GetComponent<SpriteRenderer>().sprite);
		Assert.Contains("attempts 2 ", s.Do("show"));
		// At zero attempts the game-over panel opens, sprite 0 shows, and arrow keys no longer
		// move the player.
		s.Until(() => s.road._attempts_playgame == 0);
		Assert.Contains("game-over on", s.Do("show"));
		Assert.Contains("attempts 0 ", s.Do("show"));
		Assert.Same(s.player._sprites_damage[0], s.player.GetComponent<SpriteRenderer>().sprite);
		// No lane change after the last attempt.
		float x = s.X();
		s.Do("key LeftArrow");
		Assert.Equal(x, s.XAfter("key RightArrow"));
	}

	/// <summary>A desert road, invincible and fast, played until a wall ends the game.</summary>
	internal static Scene HitWall()
	{
		// Desert runs from 0 meters and City comes only at 1000, so walls can appear for the whole
		// run.
		Scene s = Play.Start(true, false, d => d.zones._zones_random = new List<_load_zones> { new _load_zones("Desert", 0), new _load_zones("City", 1000) });
		s.Do("toggle invincible on");
		s.Do("slider 3");
		s.Run();
		s.Until(() => s.road._HUD_GameOver.activeSelf);
		return s;
	}

	[Fact]
	public void A_wall_ends_the_game_even_when_invincible()
	{
		Scene s = HitWall();
		Assert.Contains("game-over on", s.Do("show"));
		// Invincibility keeps all 3 attempts, yet a wall within 2 units of the player's height
		// still ends the game.
		Assert.Contains("attempts 3 ", s.Do("show"));
		Assert.Same(s.player._sprites_damage[0], s.player.GetComponent<SpriteRenderer>().sprite);
		Assert.Contains(s.Laid(d => d._enemies), e => e.tag == "Enemy_Wall" && Mathf.Abs(e.transform.position.y - s.player.transform.position.y) < 2);
	}

	[Fact]
	public void Game_over_stops_the_road_and_music_and_keeps_the_best()
	{
		Scene s = HitWall();
		string distance = s.road._HUD_distance.text, score = s.road._HUD_score.text;
		// Ten frames after game over the rows have not moved and the music is stopped. The best
		// texts and PlayerPrefs both hold this run's distance and score.
		float y = s.road._scroll_zones[0].position.y;
		s.Frames(10);
		Assert.Equal(y, s.road._scroll_zones[0].position.y);
		Assert.False(s.audio.GetComponent<AudioSource>().isPlaying);
		Assert.Contains($"best score {score} best distance {distance} | game over distance {distance} score {score} ", s.Do("show"));
		Assert.Equal(int.Parse(distance), PlayerPrefs.GetInt("_best_distance"));
		Assert.Equal(int.Parse(score), PlayerPrefs.GetInt("_best_score"));
	}

	[Fact]
	public void Retry_brings_back_the_menu_and_a_fresh_road()
	{
		Scene s = Play.Start();
		s.Do("slider 3");
		s.Run();
		s.Do("key LeftArrow");
		s.Until(() => s.road._attempts_playgame == 0);
		// After Retry the game-over section keeps its texts. The menu returns with 3 attempts, the
		// slider's 0.6 speed and City's lanes, and the rows are City's again in pool order.
		s.Do("click Retry");
		Assert.Contains("game over distance", s.Do("show"));
		Assert.Contains("menu on gameplay off game-over off pause off | attempts 3 | speed 0.6 | x 0 lanes -4,0,4", s.Do("show"));
		Assert.Same(s.player._sprites_damage[2], s.player.GetComponent<SpriteRenderer>().sprite);
		Assert.True(s.road._game_zones[0]._full_zone.activeSelf);
		Assert.Equal(s.road._game_zones[0]._objects.Skip(1).Select(o => o.transform), s.road._scroll_zones);
		s.Run();
		s.Frames(40);
		// Forty frames of the new run count 1 or 2 meters, and steering works again.
		Assert.InRange(int.Parse(s.road._HUD_distance.text), 1, 2);
		Assert.Equal(-4, s.XAfter("key LeftArrow"));
	}

	[Fact]
	public void Pause_stops_time_and_steering_until_resume()
	{
		Scene s = Play.Start().Run();
		Transform row = s.road._scroll_zones[5];
		float y = row.position.y;
		// While paused, timeScale is 0, so Engine.Frame skips FixedUpdate and contacts and adds no
		// time. Both the row and x stay put. After Resume a left press reaches -4 and the row
		// moves down.
		s.Do("click Pause");
		s.Do("key LeftArrow");
		s.Frames(20);
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("pause on", s.Do("show"));
		Assert.Equal(0, s.X());
		Assert.Equal(y, row.position.y);
		Assert.Equal(0, s.XAfter("click Resume"));
		s.Do("key LeftArrow");
		s.Frames(20);
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("pause off", s.Do("show"));
		Assert.Equal(-4, s.X());
		Assert.True(row.position.y < y);
	}

	[Fact]
	public void Zones_change_in_the_order_of_their_meters()
	{
		Scene s = Play.Start(true, false, d =>
		{
			// These entries are out of order, and the assertion below expects them sorted to 0,
			// 10, 25. Obstacles are held back to 100 meters so that none ends the run.
			d.zones._zones_random = new List<_load_zones> { new _load_zones("Desert", 10), new _load_zones("City", 0), new _load_zones("City", 25) };
			d.road._start_create_enemy_on = 100;
		});
		Assert.Equal(new[] { 0, 10, 25 }, s.zones._zones_random.Select(z => z._meters_to_load));
		s.Do("slider 3");
		s.Run();
		_road_zone city = s.road._game_zones[0], desert = s.road._game_zones[1];
		s.Until(() => s.road._meters_distance == 10);
		// At 10 meters Desert is live beside City, and City's end piece shows. When City goes, the
		// player takes Desert's lane positions at x -2; when Desert goes, the player returns to
		// -4,0,4 at x 0.
		Assert.True(desert._full_zone.activeSelf && city._full_zone.activeSelf);
		Assert.True(city._end_zone._go.activeSelf);
		s.Until(() => !city._full_zone.activeSelf);
		Assert.Equal(desert._road_p, s.player._positions_player);
		Assert.Equal(-2, s.X());
		s.Until(() => !desert._full_zone.activeSelf);
		Assert.Contains("lanes -4,0,4", s.Do("show"));
		Assert.Equal(0, s.X());
	}

	[Fact]
	public void Random_zones_never_repeat_a_name_and_keep_changing()
	{
		Scene s = Play.Start(true, true);
		List<_load_zones> list = s.zones._zones_random;
		// Random mode builds 10 entries, the first at 0 meters, and no two neighbours share a
		// name.
		Assert.Equal(10, list.Count);
		Assert.Equal(0, list[0]._meters_to_load);
		Assert.All(list.Skip(1).Zip(list), p => Assert.NotEqual(p.First._name_zone_to_load, p.Second._name_zone_to_load));
		s.Do("slider 3");
		s.Run();
		// Skip ahead to just before the next change and see the road take it.
		s.road._meters_distance = s.road._meters_to_change - 1;
		int next = list[1]._zone_id;
		s.Until(() => !s.road._game_zones[list[0]._zone_id]._full_zone.activeSelf);
		// The road then takes the lanes of the zone listed second.
		Assert.Equal(s.road._game_zones[next]._road_p, s.player._positions_player);
	}

	/// <summary>
	/// Slider values 1, 2 and 3 give speeds 0.2, 0.35 and 0.6 labelled Easy, Hard and Impossible; 0
	/// gives 0.2 labelled Normal. The reset speed matches in each case.
	/// </summary>
	[Theory]
	[InlineData(1, 0.2f, "Easy")]
	[InlineData(2, 0.35f, "Hard")]
	[InlineData(3, 0.6f, "Impossible")]
	[InlineData(0, 0.2f, "Normal")]
	public void Settings_set_speed_label_and_toggles(int slider, float speed, string label)
	{
		Scene s = Play.Start();
		s.Do("slider " + slider);
		s.Do("toggle invincible on");
		s.Do("toggle auto off");
		s.Do("toggle touch on");
		Assert.Equal(speed, s.road.speed);
		Assert.Equal(speed, s.road._resetspeed);
		Assert.Contains("invincible on auto off touch on | label " + label + " ", s.Do("show"));
	}

	[Fact]
	public void Exit_and_the_back_key_quit()
	{
		Scene s = Play.Start();
		s.Do("click Exit");
		Assert.True(Application.quitAsked);
		s = Play.Start();
		string log = Play.Output(() =>
		{
			// Escape reaches the StartApp stub, whose onBackPressed shows no exit ad and returns
			// false, and the game then asks to quit.
			s.Do("key Escape");
			s.Frames(1);
		});
		Assert.Contains("StartApp: no exit ad", log);
		Assert.True(Application.quitAsked);
	}

	[Fact]
	public void The_background_scrolls_and_is_put_back_when_disabled()
	{
		Scene s = Play.Start();
		Material material = s.background.GetComponent<Renderer>().sharedMaterial;
		s.Frames(50);
		// After 50 frames the texture offset is 0.102. Turning the object off puts the offset back
		// to 0 and stops scrolling.
		Assert.Equal(0.102f, material.GetTextureOffset("_MainTex").y, 3);
		s.background.gameObject.SetActive(false);
		Assert.Equal(0, material.GetTextureOffset("_MainTex").y);
		Assert.False(s.background.isScrolling);
	}

	[Fact]
	public void Sounds_and_music_keep_quiet_when_switched_off()
	{
		Scene s = Play.Start();
		// With FX and music set to 0, neither the music, the coins' sounds nor the player's hit
		// sound plays, though coins are still collected.
		PlayerPrefs.SetInt("_FX", 0);
		PlayerPrefs.SetInt("_Music", 0);
		s.Do("slider 3");
		s.Run();
		Assert.False(s.audio.GetComponent<AudioSource>().isPlaying);
		s.Until(() => s.road._attempts_playgame < 3);
		Assert.NotEqual("0", s.road._HUD_score.text);
		Assert.All(s.Laid(d => d._coins), c => Assert.False(c.GetComponent<AudioSource>().isPlaying));
		Assert.False(s.player.GetComponent<AudioSource>().isPlaying);
	}
}
