// A plain stand-in for the vendor's Sable learning server: an HTTP server on loopback answering the routes the program's
// connections call (Sable v2, Sable v1 and the research API), keeping what it receives (GET /_received shows it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SableServer
{
	static class Program
	{
		// Kept in memory for the life of the process.
		static Dictionary<string, JsonElement> users = new Dictionary<string, JsonElement>();	// username -> record of users.json
		static Dictionary<string, string> tokens = new Dictionary<string, string>();			// sign-in token -> username
		static HashSet<string> researchLogins = new HashSet<string>();							// research logins that passed validateLogin
		static List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
		static List<Dictionary<string, object>> attempts = new List<Dictionary<string, object>>();
		static List<Dictionary<string, object>> metrics = new List<Dictionary<string, object>>();
		static List<Dictionary<string, object>> saves = new List<Dictionary<string, object>>();	// newest save last
		static List<Dictionary<string, object>> sessions = new List<Dictionary<string, object>>();

		// The client's JSON parser keeps escapes as written, so only what JSON requires is escaped (base64 '+' and '/' stay).
		static JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static int Main(string[] args)
		{
			int port = 8085;
			string usersFile = Path.Combine(AppContext.BaseDirectory, "users.json");
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
					port = int.Parse(args[++i]);
				else if (args[i] == "--users")
					usersFile = args[++i];
			}
			foreach (JsonElement u in JsonDocument.Parse(File.ReadAllText(usersFile)).RootElement.EnumerateArray())
				users[Str(u, "username")] = u.Clone();

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			Console.WriteLine("SableServer: listening on http://127.0.0.1:" + port + "/ with " + users.Count + " users from " + usersFile);

			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					Console.WriteLine("SableServer: " + ctx.Request.RawUrl + " failed: " + e.Message);
					try { Send(ctx, 500, "text/plain", e.Message); } catch (Exception) { }
				}
			}
		}

		static void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.RawUrl;
			int q = path.IndexOf('?');
			if (q >= 0)
				path = path.Substring(0, q);
			while (path.Contains("//"))		// the client joins "base/" and "/api/..."
				path = path.Replace("//", "/");
			string method = ctx.Request.HttpMethod;

			if (method == "GET" && path == "/_received")
			{
				Dictionary<string, object> all = new Dictionary<string, object>();
				all["requests"] = requests;
				all["attempts"] = attempts;
				all["metrics"] = metrics;
				all["saves"] = SaveList();
				all["sessions"] = sessions;
				Send(ctx, 200, "application/json", JsonSerializer.Serialize(all, jsonOptions));
				return;
			}

			string body;
			using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
				body = r.ReadToEnd();

			Dictionary<string, object> rec = new Dictionary<string, object>();
			rec["n"] = requests.Count + 1;
			rec["time"] = Now();
			rec["method"] = method;
			rec["path"] = path;
			rec["body"] = path.EndsWith("/tokens") || path.EndsWith("/validateLogin.php") ? MaskPassword(body) : body;
			requests.Add(rec);

			int status;
			object reply;
			string note = string.Empty;
			string type = "application/json";

			if (path.EndsWith("/users/sign_in"))
			{
				status = 200;
				type = "text/html";
				reply = "<html><body>Sable stand-in: there is no password reset here; the users are in the server's users file.</body></html>";
			}
			else if (method != "POST")
			{
				status = 405;
				reply = Message("Method not allowed");
			}
			else if (path.EndsWith(".php"))
			{
				type = "text/plain";
				status = Research(path, Form(body), out reply, out note);
			}
			else
			{
				JsonElement b;
				try
				{
					b = JsonDocument.Parse(body).RootElement;
				}
				catch (JsonException)
				{
					b = default(JsonElement);
				}
				if (b.ValueKind != JsonValueKind.Object)
				{
					status = 400;
					reply = Message("Bad request");
				}
				else if (path.EndsWith("/tokens"))
					status = SignIn(b, out reply, out note);
				else if (path.EndsWith("/assignments"))
					status = Assignment(b, out reply, out note);
				else if (path.EndsWith("/get_saved_attempts"))
					status = SavedAttempts(b, out reply, out note);
				else if (path.EndsWith("/save_progress"))
					status = SaveProgress(b, out reply, out note);
				else if (path.EndsWith("/get_progress"))
					status = GetProgress(b, out reply, out note);
				else if (path.EndsWith("/metrics") && Has(b, "request_type"))
					status = DataStoreV1(b, out reply, out note);
				else if (path.EndsWith("/metrics"))
					status = Metrics(b, out reply, out note);
				else
				{
					status = 404;
					reply = Message("Not found");
				}
			}

			string text = reply as string ?? JsonSerializer.Serialize(reply, jsonOptions);
			rec["status"] = status;
			rec["reply"] = text;
			Console.WriteLine("SableServer: #" + rec["n"] + " " + method + " " + path + " -> " + status + (note != string.Empty ? " (" + note + ")" : string.Empty));
			Send(ctx, status, type, text);
		}

		// POST /api/v1/tokens: {"username","password","app_key"}; v2 sends the password, v1 its SHA-256 hex.
		static int SignIn(JsonElement b, out object reply, out string note)
		{
			string name = Str(b, "username");
			string password = Str(b, "password");
			JsonElement user;
			if (!users.TryGetValue(name, out user))
			{
				reply = Message("User not found");
				note = "unknown user " + name;
				return 401;
			}
			string known = Str(user, "password");
			if (password != known && password != Sha256Hex(known))
			{
				reply = Message("Username and password combo not found");
				note = "wrong password for " + name;
				return 401;
			}
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			tokens[token] = name;

			Dictionary<string, object> r = Message("success");
			r["authentication_token"] = token;	// v2
			r["token"] = token;					// v1
			r["user_first_name"] = Str(user, "first_name");
			r["user_last_name"] = Str(user, "last_name");
			r["role"] = Str(user, "role");
			JsonElement sections;
			r["available_course_sections"] = user.TryGetProperty("available_course_sections", out sections) ? (object)sections : new object[0];
			r["server_time"] = Now();
			reply = r;
			note = name + " signed in";
			return 200;
		}

		// POST /api/v1/assignments: v2 {"authentication_token","app_key","course_section_id","rubric_version_id","platform","device_info","app_version"}, v1 {"auth_token","app_key"}.
		static int Assignment(JsonElement b, out object reply, out string note)
		{
			string user = UserOf(b);
			if (user == null)
				return Refuse(out reply, out note);
			Dictionary<string, object> a = new Dictionary<string, object>();
			a["id"] = attempts.Count + 1;
			a["username"] = user;
			foreach (string key in new string[] { "app_key", "course_section_id", "rubric_version_id", "platform", "device_info", "app_version" })
				a[key] = Str(b, key);
			a["created_at"] = Now();
			attempts.Add(a);

			Dictionary<string, object> r = Message("success");
			r["assignment_attempt_id"] = a["id"];
			if (Has(b, "authentication_token"))
			{
				r["version_status"] = "current";
				r["update_url"] = string.Empty;
			}
			reply = r;
			note = "attempt " + a["id"] + " for " + user;
			return 200;
		}

		// POST /api/v1/metrics: v2 {"authentication_token","assignment_attempt_id","tuples":[...]} -> "success", v1 {"auth_token",...} -> "received".
		static int Metrics(JsonElement b, out object reply, out string note)
		{
			string user = UserOf(b);
			if (user == null)
				return Refuse(out reply, out note);
			int count = 0;
			JsonElement tuples;
			if (b.TryGetProperty("tuples", out tuples) && tuples.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement t in tuples.EnumerateArray())
				{
					Dictionary<string, object> m = new Dictionary<string, object>();
					m["api"] = Has(b, "authentication_token") ? "sable_v2" : "sable_v1";
					m["username"] = user;
					m["assignment_attempt_id"] = Str(b, "assignment_attempt_id");
					foreach (string key in new string[] { "client_time", "access", "uid", "answer" })
						m[key] = Str(t, key);
					metrics.Add(m);
					count++;
				}
			}
			note = count + " metrics from " + user;
			if (!Has(b, "authentication_token"))
			{
				reply = Message("received");
				return 200;
			}
			Dictionary<string, object> r = Message("success");
			r["count"] = count;
			r["messages"] = new object[0];
			reply = r;
			return 200;
		}

		// POST {DataSaveURL}/get_saved_attempts: {"authentication_token","app_key"}; the newest save first.
		static int SavedAttempts(JsonElement b, out object reply, out string note)
		{
			string user = UserOf(b);
			if (user == null)
				return Refuse(out reply, out note);
			string app = Str(b, "app_key");
			List<object> list = new List<object>();
			for (int i = saves.Count - 1; i >= 0; i--)
			{
				Dictionary<string, object> s = saves[i];
				if ((string)s["username"] != user || ((string)s["app_key"] != string.Empty && (string)s["app_key"] != app))
					continue;
				Dictionary<string, object> e = new Dictionary<string, object>();
				e["id"] = Number((string)s["assignment_attempt_id"]);
				if ((string)s["course_section_id"] != string.Empty)
					e["course_id"] = Number((string)s["course_section_id"]);
				e["created_at"] = s["created_at"];
				e["updated_at"] = s["updated_at"];
				list.Add(e);
			}
			Dictionary<string, object> r = Message(list.Count > 0 ? "Saved attempts found" : "No saved attempts found");
			r["assignment_attempts"] = list;
			reply = r;
			note = list.Count + " saved attempts for " + user;
			return 200;
		}

		// POST {DataSaveURL}/save_progress: {"authentication_token","assignment_attempt_id","data"}.
		static int SaveProgress(JsonElement b, out object reply, out string note)
		{
			string user = UserOf(b);
			if (user == null)
				return Refuse(out reply, out note);
			string id = Str(b, "assignment_attempt_id");
			Store(user, id, Str(b, "data"), Str(b, "authentication_token"));
			reply = Message("Progress saved");
			note = "save of attempt " + id + " for " + user;
			return 200;
		}

		// POST {DataSaveURL}/get_progress: {"authentication_token","assignment_attempt_id"}.
		static int GetProgress(JsonElement b, out object reply, out string note)
		{
			string user = UserOf(b);
			if (user == null)
				return Refuse(out reply, out note);
			string id = Str(b, "assignment_attempt_id");
			Dictionary<string, object> s = FindSave(user, id);
			note = "load of attempt " + id + " for " + user;
			if (s == null)
			{
				reply = Message("No saved progress for this attempt");
				return 404;
			}
			Dictionary<string, object> r = Message("Progress found");
			r["data"] = s["data"];
			r["assignment_attempt_id"] = Number(id);
			reply = r;
			return 200;
		}

		// POST {DataSaveURL} with "request_type" list/store/retrieve: the v1 data store.
		static int DataStoreV1(JsonElement b, out object reply, out string note)
		{
			string user = UserOf(b);
			if (user == null)
				return Refuse(out reply, out note);
			string kind = Str(b, "request_type");
			string id = Str(b, "attempt_id");
			note = "v1 " + kind + " for " + user;
			Dictionary<string, object> r = Message("success");
			if (kind == "list")
			{
				List<object> packages = new List<object>();
				foreach (Dictionary<string, object> s in saves)
				{
					if ((string)s["username"] != user)
						continue;
					Dictionary<string, object> p = new Dictionary<string, object>();
					p["date"] = s["updated_at"];
					p["auth_token"] = s["auth_token"];
					packages.Add(p);
				}
				r["packages"] = packages;
			}
			else if (kind == "store")
			{
				Store(user, id, Str(b, "data"), Str(b, "auth_token"));
			}
			else if (kind == "retrieve")
			{
				Dictionary<string, object> s = FindSave(user, id);
				if (s == null)
				{
					reply = Message("No saved progress for this attempt");
					return 404;
				}
				r["data"] = s["data"];
			}
			else
			{
				reply = Message("Unknown request_type");
				return 400;
			}
			reply = r;
			return 200;
		}

		// The research API: form bodies to validateLogin.php ("1" = yes), getSession.php (the session id), addMetric.php.
		static int Research(string path, Dictionary<string, string> f, out object reply, out string note)
		{
			string login = f.ContainsKey("loginName") ? f["loginName"] : (f.ContainsKey("login") ? f["login"] : string.Empty);
			if (path.EndsWith("/validateLogin.php"))
			{
				JsonElement user;
				bool ok = users.TryGetValue(login, out user) && f.ContainsKey("password") && f["password"] == Sha256Hex(Str(user, "password"));
				if (ok)
					researchLogins.Add(login);
				else
					researchLogins.Remove(login);
				reply = ok ? "1" : "0";
				note = ok ? login + " signed in" : "refused " + login;
				return 200;
			}
			if (path.EndsWith("/getSession.php"))
			{
				if (!researchLogins.Contains(login))
				{
					reply = "0";
					note = "no sign-in for " + login;
					return 403;
				}
				Dictionary<string, object> s = new Dictionary<string, object>();
				s["id"] = sessions.Count + 1;
				s["login"] = login;
				s["applicationID"] = f.ContainsKey("applicationID") ? f["applicationID"] : string.Empty;
				s["created_at"] = Now();
				sessions.Add(s);
				reply = s["id"].ToString();
				note = "session " + s["id"] + " for " + login;
				return 200;
			}
			if (path.EndsWith("/addMetric.php"))
			{
				Dictionary<string, object> m = new Dictionary<string, object>();
				m["api"] = "research";
				foreach (KeyValuePair<string, string> kv in f)
					m[kv.Key] = kv.Value;
				metrics.Add(m);
				reply = "1";
				note = "metric for session " + (f.ContainsKey("sessionID") ? f["sessionID"] : string.Empty);
				return 200;
			}
			reply = "Not found";
			note = string.Empty;
			return 404;
		}

		static void Store(string user, string id, string data, string token)
		{
			Dictionary<string, object> s = FindSave(user, id);
			if (s == null)
			{
				s = new Dictionary<string, object>();
				s["username"] = user;
				s["assignment_attempt_id"] = id;
				Dictionary<string, object> a = attempts.Find(x => x["id"].ToString() == id && (string)x["username"] == user);
				s["app_key"] = a != null ? a["app_key"] : string.Empty;
				s["course_section_id"] = a != null ? a["course_section_id"] : string.Empty;
				s["created_at"] = Now();
			}
			else
				saves.Remove(s);
			s["updated_at"] = Now();
			s["auth_token"] = token;
			s["data"] = data;
			saves.Add(s);
		}

		static Dictionary<string, object> FindSave(string user, string id)
		{
			return saves.Find(x => (string)x["username"] == user && (string)x["assignment_attempt_id"] == id);
		}

		// The saves without their data, for /_received.
		static List<object> SaveList()
		{
			List<object> list = new List<object>();
			foreach (Dictionary<string, object> s in saves)
			{
				Dictionary<string, object> e = new Dictionary<string, object>(s);
				e.Remove("data");
				e.Remove("auth_token");
				e["data_length"] = ((string)s["data"]).Length;
				list.Add(e);
			}
			return list;
		}

		static string UserOf(JsonElement b)
		{
			string token = Has(b, "authentication_token") ? Str(b, "authentication_token") : Str(b, "auth_token");
			string user;
			return tokens.TryGetValue(token, out user) ? user : null;
		}

		static int Refuse(out object reply, out string note)
		{
			reply = Message("Invalid authentication token");
			note = "no valid token";
			return 401;
		}

		static Dictionary<string, object> Message(string message)
		{
			Dictionary<string, object> r = new Dictionary<string, object>();
			r["message"] = message;
			return r;
		}

		static bool Has(JsonElement o, string key)
		{
			JsonElement v;
			return o.ValueKind == JsonValueKind.Object && o.TryGetProperty(key, out v);
		}

		// A string value as text, any other value as its JSON text, a missing one as "".
		static string Str(JsonElement o, string key)
		{
			JsonElement v;
			if (o.ValueKind != JsonValueKind.Object || !o.TryGetProperty(key, out v))
				return string.Empty;
			return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
		}

		// Ids are JSON numbers for the client (it reads them as numbers).
		static object Number(string id)
		{
			int n;
			return int.TryParse(id, out n) ? (object)n : id;
		}

		static Dictionary<string, string> Form(string body)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					f[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			return f;
		}

		static string MaskPassword(string body)
		{
			return Regex.Replace(body, "(\"password\"\\s*:\\s*\")[^\"]*(\")|(password=)[^&]*", m => m.Groups[3].Success ? "password=***" : m.Groups[1].Value + "***" + m.Groups[2].Value);
		}

		static string Sha256Hex(string text)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		static string Now()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
		}

		static void Send(HttpListenerContext ctx, int status, string type, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type + "; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}
}
