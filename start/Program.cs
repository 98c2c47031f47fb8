// The start: starts the game server stand-in, hands the scene table to the engine stand-in, loads scene 0 and runs frames.
// Each line on standard input names an object to tap or a field to type into (TypedLine); an empty line lets frames run
// on; end of input ends the program.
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
			string wrong = line.Length > 0 ? TypedLine.Do(line) : null;
			if (wrong != null) {
				Console.WriteLine("> " + wrong);
			}
			Engine.Run(FramesPerStep);
			Show();
		}
		GameServer.Stop();
	}

	// What a person would read on the screen: the scene, the texts of the active labels and the "new" and friend marks that
	// are on.
	static void Show()
	{
		Console.WriteLine("> scene: " + SceneManager.GetActiveScene().name);
		foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>()) {
			if (!string.IsNullOrEmpty(label.text)) {
				Console.WriteLine(">   " + label.name + ": " + label.text.Replace("\n", " "));
			}
		}
		foreach (var sprite in UnityEngine.Object.FindObjectsOfType<UISprite>()) {
			// a card's mark draws the sprite that the card's state names: none for a card that is neither new nor taken in
			bool blank = sprite.transform.parent?.GetComponent<Card>()?.m_new == sprite && string.IsNullOrEmpty(sprite.spriteName);
			if (sprite.enabled && !blank && (sprite.name.StartsWith("new") || sprite.name.StartsWith("m_new"))) {
				Console.WriteLine(">   " + sprite.transform.parent.name + ": NEW");
			} else if (sprite.enabled && sprite.name == "m_friend") {
				Console.WriteLine(">   " + sprite.transform.parent.name + ": FRIEND");
			}
		}
	}
}
