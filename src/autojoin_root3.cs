using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Auto-join page of the option screen (Webbase, MENUAUTOJION): one on/off check per auto-join kind.
/// s_states holds them (1 on, 0 off); Webbase sends it with gamesetting when the page is left, and the
/// server hands it back as the player's "autojoin" (the JSON text of the array).
/// </summary>
public class autojoin_root3 : MonoBehaviour
{
	//状態チェック
	public UISprite[] m_checks;

	static public int[] s_states = null;

	void OnDestroy()
	{
		m_checks = null;
	}

	void OnEnable()
	{
		// The first time, the states come from the player data; later they are the ones last sent.
		if (s_states == null) {
			s_states = Load();
		}
		int n = m_checks != null ? m_checks.Length : 0;
		if (s_states.Length < n) {
			int[] states = new int[n];
			s_states.CopyTo(states, 0);
			s_states = states;
		}
		DispChecks();
	}

	static int[] Load()
	{
		JSONValue v;
		if (!ParamWatcher.player.TryGetValue("autojoin", out v) || v == null) {
			return new int[0];
		}
		JSONArray a = null;
		if (v.Type == JSONValueType.Array) {
			a = v.Array;
		} else if (v.Type == JSONValueType.String && v.Str.StartsWith("[")) {
			JSONObject jo = JSONObject.Parse("{\"a\":" + v.Str + "}");
			a = jo != null ? jo.GetArray("a") : null;
		}
		if (a == null) {
			return new int[0];
		}
		int[] states = new int[a.Length];
		for (int i = 0; i < a.Length; i++) {
			states[i] = a[i].Type == JSONValueType.Number ? (int)a[i].Number : 0;
		}
		return states;
	}

	void DispChecks()
	{
		if (m_checks == null) {
			return;
		}
		for (int i = 0; i < m_checks.Length; i++) {
			m_checks[i].enabled = s_states[i] != 0;
		}
	}

	//チェック切り替え
	public void OnClickState(int index)
	{
		if (index < 0 || index >= s_states.Length) {
			return;
		}
		s_states[index] = s_states[index] != 0 ? 0 : 1;
		DispChecks();
	}
}
