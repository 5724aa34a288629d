/*
 * A plain stand-in for the StartApp ad SDK, not the SDK: no ad service is reached. Each call prints
 * one line of what the SDK would do; the splash shows once after init, and no exit ad is ever
 * shown on the back key.
 */
using System;

namespace StartApp
{
	public static class StartAppWrapper
	{
		static bool splashPending;

		public static void init()
		{
			splashPending = true;
			Console.WriteLine("StartApp: init");
		}

		public static void loadAd() { Console.WriteLine("StartApp: ad loaded"); }

		public static void showAd() { Console.WriteLine("StartApp: ad shown"); }

		public static void showSplash()
		{
			if (splashPending)
				Console.WriteLine("StartApp: splash shown");
			splashPending = false;
		}

		/// <summary>Shows no exit ad, so the caller quits.</summary>
		public static bool onBackPressed(string gameObjectName)
		{
			Console.WriteLine("StartApp: no exit ad for " + gameObjectName);
			return false;
		}
	}
}
