using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one scene per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as a player would.</summary>
static class Play
{
	/// <summary>A fresh device (no saved values, fixed chance) and the scene after its first frame;
	/// setup changes the scene before it starts.</summary>
	public static Scene Start(bool vertical = true, bool random = false, Action<Scene> setup = null)
	{
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(3);
		Scene s = new Scene(vertical, random);
		setup?.Invoke(s);
		s.Do("frames 1");
		return s;
	}

	/// <summary>Presses Play and waits until the road has started.</summary>
	public static Scene Run(this Scene s)
	{
		s.Do("click Play");
		s.Frames(126);
		return s;
	}

	public static void Frames(this Scene s, int n)
	{
		s.Do("frames " + n);
	}

	/// <summary>Runs frames until done holds, failing after max frames.</summary>
	public static void Until(this Scene s, Func<bool> done, int max = 4000)
	{
		for (int i = 0; i < max && !done(); i++)
			s.Frames(1);
		Assert.True(done(), "not reached in " + max + " frames");
	}

	public static float X(this Scene s)
	{
		return s.player.transform.position.x;
	}

	/// <summary>Gives a command, lets a lane move finish, and returns the player's x.</summary>
	public static float XAfter(this Scene s, string command)
	{
		s.Do(command);
		s.Frames(20);
		return s.X();
	}

	/// <summary>The coins or obstacles laid on the road's rows.</summary>
	public static List<GameObject> Laid(this Scene s, Func<_stg_dats, List<GameObject>> what)
	{
		return s.road._scroll_zones.Select(r => r.GetComponent<_stg_dats>()).Where(d => d).SelectMany(what).ToList();
	}

	public static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}
}
