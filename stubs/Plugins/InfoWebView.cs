// Stand-in for the native InfoWebView plug-in (the page view): loads its page over HTTP and reports back by message; nothing is shown.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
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
	// The links (href) of the page loaded.
	private static List<string> m_links = new List<string>();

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
		m_links.Clear();
		try {
			string page = s_http.GetStringAsync(WWW.ResolveUrl(url)).GetAwaiter().GetResult();
			foreach (Match m in Regex.Matches(page, "href=\"([^\"]*)\"")) m_links.Add(WebUtility.HtmlDecode(m.Groups[1].Value));
		} catch (Exception e) {
			Debug.Log("InfoWebView: " + url + ": " + e.Message);
			method = "OnInfoWebViewError";
			data = e.Message;
		}
		GameObject go = GameObject.Find(m_receiver);
		if (go != null) go.SendMessage(method, data, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on a link of the open page: the view hands its href to the receiver's CallFromInfoWebView, as the native
	// view does. False when the open page has no such link.
	public static bool followLink(string href)
	{
		GameObject go = m_alive ? GameObject.Find(m_receiver) : null;
		if (go == null || !m_links.Contains(href)) return false;
		go.SendMessage("CallFromInfoWebView", href, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public static void release()
	{
		m_alive = false;
		m_links.Clear();
		m_receiver = null;
		m_sessionKey = null;
		m_hidden = true;
	}
}
