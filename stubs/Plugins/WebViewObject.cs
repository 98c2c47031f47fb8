// Stand-in for the unity-webview plug-in's WebViewObject: a hidden page whose scripts run in a Jint engine; Unity.call(msg) reaches the Init callback.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using JsEngine = Jint.Engine;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private static HttpClient s_http = new HttpClient();
	private static Regex s_scriptTag = new Regex(@"<script\b([^>]*)>(.*?)</script\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
	private static Regex s_srcAttr = new Regex(@"\bsrc\s*=\s*[""']([^""']+)[""']", RegexOptions.IgnoreCase);

	private Action<string> m_callback;
	private JsEngine m_engine;
	// Messages from the page wait here and are handed to the callback in Update, on the frame loop.
	private Queue<string> m_messages = new Queue<string>();

	public void Init(Action<string> callback)
	{
		m_callback = callback;
		m_engine = NewEngine();
	}

	// Loads the page (a new script context, as a browser would) and runs its <script> elements in order.
	public void LoadURL(string url)
	{
		m_engine = NewEngine();
		string html = Fetch(url);
		if (html == null) return;
		foreach (Match m in s_scriptTag.Matches(html)) {
			Match src = s_srcAttr.Match(m.Groups[1].Value);
			string code = src.Success ? Fetch(new Uri(new Uri(url), src.Groups[1].Value).ToString()) : m.Groups[2].Value;
			if (code != null) Run(code);
		}
	}

	public void EvaluateJS(string js)
	{
		if (m_engine == null) m_engine = NewEngine();
		Run(js);
	}

	void Update()
	{
		while (m_messages.Count > 0) {
			string msg = m_messages.Dequeue();
			if (m_callback != null) m_callback(msg);
		}
	}

	private JsEngine NewEngine()
	{
		JsEngine engine = new JsEngine();
		engine.SetValue("__unityCall", new Action<string>(msg => m_messages.Enqueue(msg)));
		engine.Execute("var Unity = { call: function (msg) { __unityCall(String(msg)); } };");
		return engine;
	}

	private void Run(string code)
	{
		try {
			m_engine.Execute(code);
		} catch (Exception e) {
			Debug.LogError("WebViewObject: script error: " + e.Message);
		}
	}

	private static string Fetch(string url)
	{
		try {
			return s_http.GetStringAsync(WWW.ResolveUrl(url)).GetAwaiter().GetResult();
		} catch (Exception e) {
			Debug.LogError("WebViewObject: " + url + ": " + e.Message);
			return null;
		}
	}
}
