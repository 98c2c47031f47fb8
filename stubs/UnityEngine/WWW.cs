// Stand-in for UnityEngine.WWW: real HTTP GET/POST with HttpClient; hosts ending in .example go to env GAME_SERVER.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
		static List<Task> s_pending = new List<Task>();

		string m_url;
		string m_cacheKey;
		volatile bool m_done;
		string m_error;
		byte[] m_bytes = new byte[0];
		AssetBundle m_bundle;
		CancellationTokenSource m_cancel = new CancellationTokenSource();

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null)
		{
		}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheKey)
		{
			m_url = url;
			m_cacheKey = cacheKey;
			if (url.StartsWith("file://") || url.StartsWith("jar:file://"))
			{
				ReadLocal(url);
				return;
			}
			HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, ResolveUrl(url));
			if (postData != null)
				req.Content = new ByteArrayContent(postData);
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						if (req.Content == null)
							req.Content = new ByteArrayContent(new byte[0]);
						req.Content.Headers.Remove("Content-Type");
						req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
					}
					else
						req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			Task t = Send(req);
			lock (s_pending)
				s_pending.Add(t);
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await s_client.SendAsync(req, m_cancel.Token).ConfigureAwait(false))
				{
					m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode)
						m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
					else if (m_cacheKey != null)
					{
						lock (Caching.s_cached)
							Caching.s_cached.Add(m_cacheKey);
					}
				}
			}
			catch (Exception e)
			{
				m_error = e is OperationCanceledException ? "Request aborted" : e.Message;
			}
			m_done = true;
		}

		// A local file, as the player reads it: the package's streaming assets ("jar:file://<apk>!/assets/…") are those of
		// Application.streamingAssetsPath.
		void ReadLocal(string url)
		{
			string path = url.Substring(url.IndexOf("file://") + 7);
			int inPackage = path.IndexOf("!/assets/");
			if (inPackage >= 0)
				path = Application.streamingAssetsPath + "/" + path.Substring(inPackage + 9);
			if (File.Exists(path))
				m_bytes = File.ReadAllBytes(path);
			else
				m_error = "Couldn't open file " + path;
			m_done = true;
		}

		// Maps a URL whose host ends in .example to the game server stand-in (env GAME_SERVER), keeping path and query.
		public static string ResolveUrl(string url)
		{
			Uri uri;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
				return url;
			if (!uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
				return url;
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		// Lets every request in flight finish (up to 30 s), so a frame sees them done as a fast network would.
		internal static void WaitPending()
		{
			Task[] tasks;
			lock (s_pending)
			{
				tasks = s_pending.ToArray();
				s_pending.Clear();
			}
			if (tasks.Length > 0)
				Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
		}

		/// <summary>
		/// Always goes to the network here, because the constructor never looks for a stored copy,
		/// and the cache key is only recorded in Caching.s_cached after a successful response.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, null, url + "#" + version);
		}

		/// <summary>
		/// The crc argument is dropped, so the downloaded bundle is never checked against it as
		/// Unity does.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return LoadFromCacheOrDownload(url, version);
		}

		public static string EscapeURL(string s)
		{
			return HttpUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return HttpUtility.UrlDecode(s);
		}

		public override bool keepWaiting { get { return !m_done; } }

		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Jumps from 0 straight to 1 when the request ends, while Unity's WWW reports fractional
		/// progress during the download.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string url { get { return m_url; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null)
					return null;
				if (m_bundle == null)
					m_bundle = new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(ResolveUrl(m_url)).AbsolutePath), m_bytes);
				return m_bundle;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.name = Path.GetFileNameWithoutExtension(m_url);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		/// <summary>
		/// Returns the same readable texture as texture, while Unity's version gives one whose
		/// pixels cannot be read back.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public void Dispose()
		{
			if (!m_done)
				m_cancel.Cancel();
		}
	}
}
