/*
 * Checks game rules by starting a fresh scene through the Play helpers, pressing Play, running
 * frames until a condition holds, then reading the road, zones, player and saved PlayerPrefs. Each
 * test begins with Play.Start, which clears saved values and seeds Random with 3, so a run repeats
 * the same way. Some tests call road methods such as _GameOver and _update_score directly instead
 * of playing out a loss. Results are read from the road's fields, the text returned by the "show"
 * command, or captured console output.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the game rests on: coins and obstacles, scores and ads, zones, retry.</summary>
public class RuleTests
{
	[Fact]
	public void A_coin_chain_can_hold_the_maximum()
	{
		Scene s = Play.Start().Run();
		// Coins are grouped by their parent transform, and the test passes once any group holds
		// five; Until fails after 1500 frames.
		s.Until(() => s.Laid(d => d._coins).GroupBy(c => c.transform.parent).Any(chain => chain.Count() == 5), 1500);
	}

	[Fact]
	public void An_obstacle_hides_a_coin_it_touches()
	{
		Scene s = Play.Start().Run();
		// The coin check that follows needs some obstacle at exactly the hidden coin's x and
		// within 1.5 units of its y.
		s.Do("toggle invincible on");
		s.Until(() => s.Laid(d => d._coins).Any(c => !c.activeSelf));
		GameObject coin = s.Laid(d => d._coins).First(c => !c.activeSelf);
		Assert.Contains(s.Laid(d => d._enemies), e => Mathf.Abs(e.transform.position.y - coin.transform.position.y) < 1.5f && e.transform.position.x == coin.transform.position.x);
	}

	[Fact]
	public void An_invincible_player_loses_no_attempt_to_an_obstacle()
	{
		Scene s = Play.Start();
		s.Do("toggle invincible on");
		// The test expects the 3 set here to be unchanged after an obstacle's renderer goes off,
		// with sound playing and the third damage sprite showing.
		s.Do("slider 3");
		s.Run();
		s.Until(() => s.Laid(d => d._enemies).Any(e => !e.GetComponent<SpriteRenderer>().enabled));
		Assert.True(s.player.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(3, s.road._attempts_playgame);
		Assert.Contains("attempts 3 ", s.Do("show"));
		Assert.Same(s.player._sprites_damage[2], s.player.GetComponent<SpriteRenderer>().sprite);
	}

	[Fact]
	public void Best_distance_and_score_are_kept_only_when_beaten()
	{
		Scene s = Play.Start().Run();
		// Trace: the first game ends at distance 5 with one score, the second at distance 3 with
		// two, so best distance stays 5 and best score rises to 2.
		s.road._meters_distance = 5;
		s.road._update_score();
		s.road._GameOver();
		s.Do("click Retry");
		s.Run();
		s.road._meters_distance = 3;
		s.road._update_score();
		s.road._update_score();
		s.road._GameOver();
		Assert.Contains("best score 2 best distance 5 | game over distance 3 score 2 ", s.Do("show"));
		Assert.Equal(5, PlayerPrefs.GetInt("_best_distance"));
		Assert.Equal(2, PlayerPrefs.GetInt("_best_score"));
	}

	[Fact]
	public void An_ad_shows_on_the_third_and_fifth_game_over()
	{
		Scene s = Play.Start().Run();
		List<bool> shown = new List<bool>();
		for (int i = 0; i < 5; i++)
		{
			// Retry then Play restarts without the 126 frames Run waits, so the five game overs
			// follow one another directly.
			shown.Add(Play.Output(() => s.road._GameOver()).Contains("StartApp: ad shown"));
			s.Do("click Retry");
			s.Do("click Play");
		}
		Assert.Equal(new[] { false, false, true, false, true }, shown);
	}

	[Fact]
	public void Random_zones_go_on_past_the_tenth()
	{
		Scene s = Play.Start(true, true);
		// Start_Game took the first of the ten.
		for (int i = 1; i < 10; i++)
			s.zones._next_zone();
		List<_load_zones> list = s.zones._zones_random;
		// Ten _next_zone calls leave 20 entries, so ten were appended. Zip pairs each entry with
		// the one before it, so no two neighbours may share a name.
		Assert.Equal(20, list.Count);
		Assert.InRange(list[10]._meters_to_load, list[9]._meters_to_load + 25, list[9]._meters_to_load + 249);
		Assert.Equal(list[10]._meters_to_load, s.road._meters_to_change);
		Assert.All(list.Skip(10), z => Assert.Equal(z._name_zone_to_load, s.road._game_zones[z._zone_id]._name));
		Assert.All(list.Skip(1).Zip(list), p => Assert.NotEqual(p.First._name_zone_to_load, p.Second._name_zone_to_load));
	}

	[Fact]
	public void A_single_listed_zone_plays_on_with_no_change()
	{
		// A one-entry list at 0 meters: after 400 frames the zone at index 1 is still active and
		// the distance reads 4.
		Scene s = Play.Start(true, false, d => d.zones._zones_random = new List<_load_zones> { new _load_zones("Desert", 0) });
		s.Run();
		s.Frames(400);
		Assert.True(s.road._game_zones[1]._full_zone.activeSelf);
		Assert.Contains("distance 4 ", s.Do("show"));
	}

	[Fact]
	public void Retry_puts_the_player_on_its_start_lane()
	{
		// Lane 0 puts the player at x -4, and one right arrow moves it 4 units to x 0.
		Scene s = Play.Start(true, false, d => d.player._start_player_on_lane = 0);
		Assert.Equal(-4, s.X());
		s.Run();
		s.road._GameOver();
		s.Do("click Retry");
		Assert.Equal(-4, s.X());
		s.Run();
		Assert.Equal(0, s.XAfter("key RightArrow"));
	}

	[Fact]
	public void Retry_goes_back_to_the_first_zone_of_the_list()
	{
		// Desert is listed at 0 meters, so after Retry it must be active and supply the player's
		// positions.
		Scene s = Play.Start(true, false, d => d.zones._zones_random = new List<_load_zones> { new _load_zones("City", 40), new _load_zones("Desert", 0) });
		_road_zone desert = s.road._game_zones[1];
		s.Run();
		s.road._GameOver();
		s.Do("click Retry");
		Assert.True(desert._full_zone.activeSelf);
		Assert.Equal(desert._road_p, s.player._positions_player);
	}

	[Fact]
	public void Retry_drops_a_zone_change_under_way()
	{
		Scene s = Play.Start(true, false, d =>
		{
			d.zones._zones_random = new List<_load_zones> { new _load_zones("City", 0), new _load_zones("Desert", 2), new _load_zones("City", 1000) };
			d.road._start_create_enemy_on = 100;
		});
		s.Do("slider 3");
		s.Run();
		_road_zone city = s.road._game_zones[0];
		Transform start = s.road._game_zones[1]._start_zone._go.transform;
		// Lost with the desert's start piece just above the player and some city rows gone.
		s.Until(() => s.road._meters_distance >= 2 && start.position.y < 29);
		s.road._GameOver();
		s.Do("click Retry");
		s.Run();
		// After reaching 2 meters again, no city row holding _stg_dats may stay in the scrolling
		// rows.
		s.Until(() => s.road._meters_distance == 2);
		s.Until(() => !city._full_zone.activeSelf);
		Assert.DoesNotContain(s.road._scroll_zones, t => t.parent == city._full_zone.transform && t.GetComponent<_stg_dats>());
		Assert.Equal(s.road._game_zones[1]._road_p, s.player._positions_player);
	}
}
