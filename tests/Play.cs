using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the example builds it, in its own working folder, through the typed commands;
/// with a server, the score server stand-in listens on a free port of 127.0.0.1.
/// </summary>
public sealed class Play : IDisposable
{
	public readonly string Folder;
	public readonly ScoreServer Server;

	public Play(bool withServer = false, string folder = null)
	{
		Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
		Directory.SetCurrentDirectory(Folder);
		GameObject.roots.Clear();
		Panel.stackPanel.Clear();
		Settings.local = null;
		HighScore.gameMode = null;
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		if (withServer)
		{
			Server = new ScoreServer();
			Server.Start(port);
		}
		Scene.Build("http://127.0.0.1:" + port + "/").SetActive(true);
	}

	/// <summary>What the commands printed.</summary>
	public string Run(params string[] commands)
	{
		var old = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			foreach (var command in commands)
				Player.Execute(command);
		}
		finally
		{
			Console.SetOut(old);
		}
		return output.ToString();
	}

	public string Screen()
	{
		return Run("screen");
	}

	/// <summary>Boots to Main, opens the mode's choices, picks them and starts it.</summary>
	public string StartMode(string mode, params string[] picks)
	{
		Run("wait 1.5", "click Play", "wait 0.5", "click " + mode, "wait 0.5");
		foreach (var pick in picks)
			Run("click " + pick);
		return Run("click Start", "wait 0.5");
	}

	public void Login(string name)
	{
		Run("wait 1.5", "click Settings", "wait 0.5", "type PlayerName " + name, "key Escape", "wait 0.5");
	}

	/// <summary>The position the last screen line of that object shows.</summary>
	public static Vector2 Position(string screen, string name)
	{
		var m = Regex.Match(screen, "^ *" + Regex.Escape(name) + @" \((-?\d+), (-?\d+)\)", RegexOptions.Multiline | RegexOptions.RightToLeft);
		return m.Success ? new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value)) : new Vector2(-1, -1);
	}

	/// <summary>The text the last screen line of that object shows.</summary>
	public static string Text(string screen, string name)
	{
		var m = Regex.Match(screen, "^ *" + Regex.Escape(name) + @" \(-?\d+, -?\d+\)(?: (.*))?$", RegexOptions.Multiline | RegexOptions.RightToLeft);
		return m.Success ? m.Groups[1].Value.TrimEnd('\r') : null;
	}

	public void Dispose()
	{
		if (Server != null)
			Server.Stop();
	}
}
