// Stand-in for the game server: an HttpListener on 127.0.0.1 that answers the API, the asset files, the script/web pages and
// the banner images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public static partial class GameServer
{
	static HttpListener s_listener;
	static string s_url;
	static readonly object s_lock = new object();

	// The player's state (stubs/Server/data/player.json as it changes) and the master data (data/master.json).
	public static JsonObject State { get; private set; }
	// Where the state is kept between starts: server-state.json in the player data folder (GAME_DATA_DIR, else ./player-data).
	static string s_statePath;
	public static JsonObject Master { get; private set; }
	static string s_masterVersion;

	// Files served under /assets/: data/assets/<path>, listed by assetversions2 with their MD5 (path -> md5), and their
	// download names (md5hex(path + md5), as the client makes them) -> path.
	static Dictionary<string, string> s_files;
	static Dictionary<string, string> s_fileByName;

	static string DataDir { get { return Path.Combine(AppContext.BaseDirectory, "Server", "data"); } }

	public static string Start(int port = 0)
	{
		if (s_listener != null) {
			return s_url;
		}
		if (port == 0 && !int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port)) {
			port = FreePort();
		}
		Load();
		s_url = "http://127.0.0.1:" + port;
		s_listener = new HttpListener();
		s_listener.Prefixes.Add(s_url + "/");
		s_listener.Start();
		HttpListener listener = s_listener;
		Thread t = new Thread(() => Loop(listener));
		t.IsBackground = true;
		t.Start();
		return s_url;
	}

	public static void Stop()
	{
		if (s_listener == null) {
			return;
		}
		s_listener.Close();
		s_listener = null;
		s_url = null;
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static void Load()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		s_statePath = Path.Combine(Path.GetFullPath(string.IsNullOrEmpty(dir) ? "player-data" : dir), "server-state.json");
		JsonObject seed = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "player.json"))).AsObject();
		State = File.Exists(s_statePath) ? JsonNode.Parse(File.ReadAllText(s_statePath)).AsObject() : seed;
		// a state kept by an older stand-in gets the parts of the seed it lacks
		foreach (var kv in seed.ToList()) {
			if (State[kv.Key] == null) State[kv.Key] = kv.Value.DeepClone();
		}
		Paid = false;
		string masterPath = Path.Combine(DataDir, "master.json");
		string masterText = File.Exists(masterPath) ? File.ReadAllText(masterPath) : "{}";
		Master = JsonNode.Parse(masterText).AsObject();
		s_masterVersion = Md5Hex(Encoding.UTF8.GetBytes(masterText)).Substring(0, 12);

		s_files = new Dictionary<string, string>();
		s_fileByName = new Dictionary<string, string>();
		string assetDir = Path.Combine(DataDir, "assets");
		if (Directory.Exists(assetDir)) {
			foreach (string f in Directory.GetFiles(assetDir, "*", SearchOption.AllDirectories)) {
				string rel = Path.GetRelativePath(assetDir, f).Replace('\\', '/');
				string md5 = Md5Hex(File.ReadAllBytes(f));
				s_files[rel] = md5;
				s_fileByName[Md5Hex(Encoding.UTF8.GetBytes(rel + md5))] = f;
			}
		}
	}

	static void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(s_statePath));
		File.WriteAllText(s_statePath, State.ToJsonString());
	}

	static string Md5Hex(byte[] data)
	{
		return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
	}

	static void Loop(HttpListener listener)
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext();
			} catch (Exception) {
				return;
			}
			try {
				Serve(ctx);
			} catch (Exception e) {
				Console.WriteLine("GameServer: " + ctx.Request.Url + ": " + e);
				try {
					Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
				} catch (Exception) {
					// the client has gone (a test ended mid-request)
				}
			}
		}
	}

	static void Serve(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		if (path.StartsWith("/api/")) {
			string body;
			using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) {
				body = r.ReadToEnd();
			}
			string json;
			lock (s_lock) {
				json = Call(path.Substring(5), ParseForm(body, ctx.Request.Url.Query)).ToJsonString();
				Save();
			}
			Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(json));
		} else if (path.StartsWith("/assets/")) {
			string f;
			byte[] data = s_fileByName.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out f) ? File.ReadAllBytes(f) : Encoding.UTF8.GetBytes("asset");
			Reply(ctx, 200, "application/octet-stream", data);
		} else if (path.StartsWith("/script/") && File.Exists(PagePath(path))) {
			Reply(ctx, 200, path.EndsWith(".js") ? "text/javascript" : "text/html", File.ReadAllBytes(PagePath(path)));
		} else if (path.StartsWith("/web/") && File.Exists(WebPath(path))) {
			Reply(ctx, 200, path.EndsWith(".png") ? "image/png" : "text/html", File.ReadAllBytes(WebPath(path)));
		} else if (path.StartsWith("/web/") && path.EndsWith(".html")) {
			string page = Path.GetFileNameWithoutExtension(path);
			Reply(ctx, 200, "text/html", Encoding.UTF8.GetBytes("<html><body><h1>" + page + "</h1></body></html>\n"));
		} else {
			Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
		}
	}

	// The web pages and banner images: /web/<path> is data/web/<path>.
	static string WebPath(string path)
	{
		return Path.Combine(DataDir, "web", path.Substring("/web/".Length));
	}

	// The story player's pages: /script/<version>/<file> is data/pages/<file>.
	static string PagePath(string path)
	{
		int i = path.IndexOf('/', "/script/".Length);
		return i < 0 ? string.Empty : Path.Combine(DataDir, "pages", path.Substring(i + 1));
	}

	static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
	{
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = data.Length;
		ctx.Response.OutputStream.Write(data, 0, data.Length);
		ctx.Response.Close();
	}

	// Form fields (application/x-www-form-urlencoded) and query fields.
	static Dictionary<string, string> ParseForm(string body, string query)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string part in (query.TrimStart('?') + "&" + body).Split('&')) {
			if (part.Length == 0) {
				continue;
			}
			int eq = part.IndexOf('=');
			string k = eq < 0 ? part : part.Substring(0, eq);
			string v = eq < 0 ? string.Empty : part.Substring(eq + 1);
			form[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
		}
		return form;
	}
}
