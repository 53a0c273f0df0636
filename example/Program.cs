// The host's part: builds the scene Unity would load, then runs frames with the typed commands read
// from standard input until quit or the end of input.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		var root = Scene.Build(Environment.GetEnvironmentVariable("SCORE_SERVER") ?? "http://127.0.0.1:5080/");
		root.SetActive(true);
		Player.Run(Console.In);
	}
}
