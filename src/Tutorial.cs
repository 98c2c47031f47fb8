using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The beginners' tutorial, over the steps of TutorialData.
/// The main tutorial runs while the server's player data says "tutorialend" is 0: its current step is
/// the one the server keeps as "tutorial_step" (first step when none, 0), or the one reached since the last
/// save point. Finishing a step with m_savepoint 1 saves the step that follows on the server
/// (SetTutorialAdd); finishing the last step saves the end.
/// Solo tutorials (one per screen, by keyword) run once each after the main tutorial; each one done is
/// kept in PlayerPrefs.
/// </summary>
public static class Tutorial
{
	public class Progress
	{
		public int		m_no;
		public string	m_scene;
		public string	m_json1;				// script run by the step
		public string	m_json2;				// second script (battle steps)
		public string	m_json1Path;			// data file of the step
		public string	m_json2Path;			// second data file (battle result)
		public int		m_savepoint;			// 1: finishing this step is saved
		public string	m_option = string.Empty;	// battle result parts to leave out
		public string	m_soloKeyward;			// solo tutorials: the screen's keyword
	}

	private const string KEY_SOLO = "tutorial_solo_";
	private const int NO_END = -1;

	// A step reached after a step that is not a save point (0: the saved step is current).
	private static int s_unsavedNo = 0;

	private static bool IsTutorialEnd(bool endIfUnknown)
	{
		double end;
		if (ParamWatcher.player == null || !ParamWatcher.player.TryGetNumber("tutorialend", out end)) {
			return endIfUnknown;
		}
		return end != 0;
	}

	private static Progress Find(Progress[] steps, int no)
	{
		foreach (Progress p in steps) {
			if (p.m_no == no) {
				return p;
			}
		}
		return null;
	}

	/// <summary>The current step of the main tutorial, or null when it is not running.</summary>
	public static Progress GetProgress()
	{
		// Without player data (no login yet) there is no tutorial.
		if (IsTutorialEnd(true)) {
			return null;
		}
		double saved;
		if (!ParamWatcher.player.TryGetNumber("tutorial_step", out saved) || saved == 0) {
			saved = TutorialData.ProgressArray[0].m_no;
		}
		int no = s_unsavedNo != 0 ? s_unsavedNo : (int)saved;
		return Find(TutorialData.ProgressArray, no);
	}

	/// <summary>
	/// Finishes the current step and moves to the next one (saving it when the finished step is a
	/// save point), then calls act on a later frame.
	/// </summary>
	public static void SaveAndCheckNext(Action act)
	{
		EndPoints.s_inst.StartCoroutine(SaveAndCheckNextCor(act));
	}

	private static IEnumerator SaveAndCheckNextCor(Action act)
	{
		Progress cur = GetProgress();
		if (cur != null) {
			int idx = Array.IndexOf(TutorialData.ProgressArray, cur);
			Progress next = idx + 1 < TutorialData.ProgressArray.Length ? TutorialData.ProgressArray[idx + 1] : null;
			int nextNo = next != null ? next.m_no : NO_END;
			if (cur.m_savepoint != 0 || next == null) {
				s_unsavedNo = 0;
				int st = 0;
				yield return EndPoints.s_inst.StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.SetTutorialAdd(nextNo), (_st, _txt) => { st = _st; }, true));
				if (st != 0) {
					yield return EndPoints.s_inst.StartCoroutine(ErrDlg.OpenSAErr(st));
				}
			} else {
				s_unsavedNo = nextNo;
			}
		}
		yield return null;
		if (act != null) {
			act();
		}
	}

	/// <summary>The solo tutorial of the screen with this keyword, or null when done or not yet due.</summary>
	public static Progress GetSoloProgress(string keyword)
	{
		// Solo tutorials wait until the main tutorial is over.
		if (!IsTutorialEnd(false)) {
			return null;
		}
		foreach (Progress p in TutorialData.SoloArray) {
			if (p.m_soloKeyward == keyword) {
				return PlayerPrefs.GetInt(KEY_SOLO + p.m_no, 0) == 0 ? p : null;
			}
		}
		return null;
	}

	/// <summary>Keeps the state of a solo tutorial (1: done), then calls act.</summary>
	public static void SaveSoloProgress(int no, int state, Action act = null)
	{
		PlayerPrefs.SetInt(KEY_SOLO + no, state);
		PlayerPrefs.Save();
		if (act != null) {
			act();
		}
	}
}
