using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The test's world: a fresh engine, player data folder and game server stand-in, with the start program's scene table.
public static class World
{
	public static void Fresh()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
		GameServer.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
		Scenes.Register();
	}

	// Loads the boot scene and runs until its title is up.
	public static void Boot()
	{
		SceneManager.LoadScene(0);
		Engine.Run(120);
	}

	// A new player's account, logged in with the master data, as the boot leaves it (the boot itself has its own test).
	public static void Login()
	{
		Boot();
		Run(EndPoints.s_inst.create_user(""));
		Run(EndPoints.s_inst.login());
		Run(EndPoints.s_inst.masterdata2());
	}

	// What a button wired to that handler would send ("Name.Method"), or a tap on the object ("Name").
	public static void Tap(string line)
	{
		int dot = line.LastIndexOf('.');
		var go = GameObject.Find(dot > 0 ? line.Substring(0, dot) : line);
		if (go == null) {
			throw new InvalidOperationException("no active object named " + line);
		}
		if (dot > 0) {
			go.SendMessage(line.Substring(dot + 1), go, SendMessageOptions.DontRequireReceiver);
		} else {
			UICamera.Tap(go);
		}
	}

	public static bool Until(Func<bool> done, int frames = 3000)
	{
		return Engine.RunUntil(done, frames);
	}

	// Runs a coroutine of the game's (an API call, a loader) to its end on a host object of its own.
	public static void Run(IEnumerator routine, int frames = 3000)
	{
		var host = new GameObject("test-host").AddComponent<Host>();
		UnityEngine.Object.DontDestroyOnLoad(host.gameObject);
		bool done = false;
		host.StartCoroutine(Wrap(routine, () => done = true));
		if (!Engine.RunUntil(() => done, frames)) {
			throw new TimeoutException("the coroutine did not end");
		}
	}

	static IEnumerator Wrap(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	public class Host : MonoBehaviour
	{
	}
}
