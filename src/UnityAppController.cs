using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Crash hook: an unhandled exception is written to a report file before the process ends, and at
/// the next start the report is handed to act (CrashWatch posts it) and removed.
/// </summary>
public class UnityAppController : MonoBehaviour {
	public static Action<string> act = null;
	private static string s_reportPath = null;

	void Awake() {
		if (s_reportPath == null) {
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}
		s_reportPath = Path.Combine(Application.persistentDataPath, "crash_report.txt");
	}

	void Start() {
		// act is set by CrashWatch right after AddComponent, so the report is read here, not in Awake.
		if (!File.Exists(s_reportPath)) {
			return;
		}
		string text = File.ReadAllText(s_reportPath);
		File.Delete(s_reportPath);
		if (act != null) {
			act(text);
		}
	}

	private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
		File.WriteAllText(s_reportPath, e.ExceptionObject.ToString());
	}
}
