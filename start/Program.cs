// The start: starts the game server stand-in, hands the scene table to the engine stand-in, loads scene 0 and runs frames.
// Each line on standard input names an object to tap; an empty line lets frames run on; end of input ends the program.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const int FramesPerStep = 120;

	static void Main()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER"))) {
			Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
		}
		Scenes.Register();
		SceneManager.LoadScene(0);
		Engine.Run(FramesPerStep);
		Show();
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length > 0) {
				Tap(line);
			}
			Engine.Run(FramesPerStep);
			Show();
		}
		GameServer.Stop();
	}

	// "Name" taps the object of that name; "Name.Method" sends what a button wired to that handler of the object would
	// send, since the scenes' own button wiring is not here; "link:<href>" taps a link of the open web page.
	static void Tap(string line)
	{
		if (line.StartsWith("link:")) {
			if (!InfoWebView.followLink(line.Substring(5))) Console.WriteLine("> no link " + line.Substring(5) + " on the open page");
			return;
		}
		int dot = line.LastIndexOf('.');
		var go = GameObject.Find(dot > 0 ? line.Substring(0, dot) : line);
		if (go == null) {
			Console.WriteLine("> no active object named " + line);
		} else if (dot > 0) {
			go.SendMessage(line.Substring(dot + 1), go, SendMessageOptions.DontRequireReceiver);
		} else {
			UICamera.Tap(go);
		}
	}

	// What a person would read on the screen: the scene and the texts of the active labels.
	static void Show()
	{
		Console.WriteLine("> scene: " + SceneManager.GetActiveScene().name);
		foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>()) {
			if (!string.IsNullOrEmpty(label.text)) {
				Console.WriteLine(">   " + label.name + ": " + label.text.Replace("\n", " "));
			}
		}
	}
}
