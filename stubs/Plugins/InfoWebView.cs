// Stand-in for the native InfoWebView plug-in (the page view): loads its page over HTTP and reports back by message; nothing is shown.
using System;
using System.Net.Http;
using UnityEngine;

public static class InfoWebView
{
	public static string AdditiveParentName;

	private static HttpClient s_http = new HttpClient();
	private static bool m_alive;
	private static string m_receiver;
	private static string m_sessionKey;
	private static bool m_hidden = true;
	private static Rect m_frame;

	// The view reports to the GameObject of this name (OnInfoWebViewFinishLoad / OnInfoWebViewError).
	public static void init(string gameObjectName, string sessionKey)
	{
		m_receiver = gameObjectName;
		m_sessionKey = sessionKey;
		m_hidden = true;
		m_alive = true;
	}

	public static int isAliveWebView()
	{
		return m_alive ? 1 : 0;
	}

	public static void setFrame(float x, float y, float width, float height)
	{
		m_frame = new Rect(x, y, width, height);
	}

	public static void hidden(bool hide)
	{
		m_hidden = hide;
	}

	// Fetches the page at once and reports the result to the receiver.
	public static void loadURL(string url)
	{
		if (!m_alive) return;
		string method = "OnInfoWebViewFinishLoad";
		string data = url;
		try {
			s_http.GetStringAsync(WWW.ResolveUrl(url)).GetAwaiter().GetResult();
		} catch (Exception e) {
			Debug.Log("InfoWebView: " + url + ": " + e.Message);
			method = "OnInfoWebViewError";
			data = e.Message;
		}
		GameObject go = GameObject.Find(m_receiver);
		if (go != null) go.SendMessage(method, data, SendMessageOptions.DontRequireReceiver);
	}

	public static void release()
	{
		m_alive = false;
		m_receiver = null;
		m_sessionKey = null;
		m_hidden = true;
	}
}
