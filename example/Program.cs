/*
 * Starts the game as a device would: `dotnet run --project example [horizontal] [random]`, then one
 * command a line on standard input (README lists them). Stops when input ends or the game quits.
 */
using System;
using System.Linq;
using UnityEngine;

Scene scene = new Scene(!args.Contains("horizontal"), args.Contains("random"));
string line;
while (!Application.quitAsked && (line = Console.ReadLine()) != null)
{
	string shown = scene.Do(line);
	if (shown != null)
		Console.WriteLine(shown);
}
