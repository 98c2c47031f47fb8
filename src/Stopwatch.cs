/*
 * Times code with one shared System.Diagnostics.Stopwatch and builds rich-text timing and memory
 * strings. Calls to the Conditional("UNITY_EDITOR") methods are removed from builds that lack that
 * symbol.
 */
using System.Diagnostics;
using UnityEngine;

public class Stopwatch
{
	/// <summary>
	/// Elapsed milliseconds at the last Print; Reset sets it to zero.
	/// </summary>
	static long laptime;
	private Stopwatch() {
		_sw = new System.Diagnostics.Stopwatch();
	}
	static private System.Diagnostics.Stopwatch _sw = null;

	/// <summary>
	/// Field initializers run in textual order, so _sw is set to null before this constructor
	/// assigns it; placing this line first would leave _sw null.
	/// </summary>
	static private Stopwatch stopWatch = new Stopwatch();
	public Stopwatch Instance {
		get {
			if (_sw == null) {
				_sw = new System.Diagnostics.Stopwatch();
			}
			return stopWatch;
		}
	}

	static public bool IsRunning {
		get {
			return _sw.IsRunning;
		}
	}

	[Conditional("UNITY_EDITOR")]
	static public void Reset(string mes = "") {
		if (_sw.IsRunning) {
		}
		_sw.Reset();
		laptime = 0;
	}

	[Conditional("UNITY_EDITOR")]
	static public void Start(string mes) {
		_sw.Start();
	}

	[Conditional("UNITY_EDITOR")]
	static public void StartNew(string mes = "") {
	}

	[Conditional("UNITY_EDITOR")]
	static public void Stop(string mes = "") {
		_sw.Stop();
		long N = _sw.ElapsedMilliseconds;
		string color = getTimeColor(N);

		string s = string.Format("<color=green> * SW: <STOP> </color> <color={2}>Total {0:F3} sec , {1:F1} f</color>", 
		                         N/1000f, getFrame(N), color);
	}

	/// <summary>
	/// The tint fades as frames grow: 300 ms gives 10 frames, code 246, and "#fff6f6ff". Counts
	/// above 256 clamp to 0.
	/// </summary>
	static private string getTimeColor(long lap) {
		double f = getFrame(lap);
		int code = 0x100 - (int)f;
		if (code < 0) {
			code = 0;
		}

		string scolor = string.Format("#ff{0:x2}{0:x2}ff", code);

		return scolor;
	}

	static private double getFrame(long msec) {
		return msec/30.000002f;
	}


	[Conditional("UNITY_EDITOR")]
	static public void Print(string mes = "") {
		string plog;
		
		long N = _sw.ElapsedMilliseconds;
		// Lap is the time since the previous Print, or since Reset for the first one.
		long lap = N - laptime;
		string color = getTimeColor(lap);

		long mono = UnityEngine.Profiler.GetMonoUsedSize();
		// Whole megabytes, truncated by integer division, go through the same tint scale.
		string mcolor = getTimeColor(mono/(1024*1024));

		plog = string.Format("<color=green> * SW: {0} </color> <color={4}>{1:F3} sec (Lap {2:F3}, {3:F1} f) </color><color={6}> *Mono {5:F2} MB</color>", 
		                         mes, N/1000f, lap/1000f, getFrame(lap), color, mono/(1024.0f*1024), mcolor);
		laptime = N;
	}
}
