// Stand-in for the game's server, the wire side: POST <url>/<category>/<group>/<name>, RSA-OAEP-SHA1 bodies, the reply envelope;
// GET <url>/<path> of a picture of gamedata.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	// A failed call: the respond code (0 error with a subcode the client handles, 3 relogin, 7 wipe the save, 10 no retry).
	public class ApiError : Exception
	{
		public readonly int respond;
		public readonly int subcode;

		public ApiError(int respond, int subcode, string message) : base(message)
		{
			this.respond = respond;
			this.subcode = subcode;
		}
	}

	public class Server : IDisposable
	{
		public const string SERVER_PRIVATE_KEY = @"-----BEGIN PRIVATE KEY-----
MIIEvAIBADANBgkqhkiG9w0BAQEFAASCBKYwggSiAgEAAoIBAQDBVVRoDF51wsij
LzU1G9MND5EWydTBF8Rh0EO+QC1i2fxStqhyAhuG8qiRJC2TgRQlKAxFlseqNlqv
95UJaFbQzy9lcY19X36I9+F12uuLlVH/6KcxXfWyJaqjw28d+thAgHMJ/n2+tpZd
bw/ms9m+l22EbZX0qBUiCXS8tcW6SY8KWsuS4g4SfjrmeOJzRtCexYYY6dLHuKkF
WN+h751a2wYMhKVFMgUxM3Iebj6pLLut7a6vDT5DI2DXnLrt+U2ML/yxo1qfOXJJ
ib7Mi2hX8D5RxIA4Ac96Y0Q/U81Sy/pkYvPUfeXDPBvQ1HNH5b38CBWeqikQCiIv
gvIqXHuxAgMBAAECggEAApbfu0gFINsjwEnC0uwFOtzNQuqfmpl0pCG7soneAb+t
KTdwkJxWHYvU9aKwKJRXPnsnlOwEzxMMymQMvzRCS2gm+JsZe8ciZPe68Y7lzjgJ
Ad4uFRNu1by66RgWPibMrCp8P/NEYGBGKcixxBN/FFYnXZlxI3Z31/2b7mYZ2Jmb
Ju09JRB91ckxKagkU222B1Dcjln9S5KgwN9B2cR2xyKO5IN8wMnsC67zj5H9NjwN
2o8wuN83MaMtbliqJxJxDnBFcK1qtm5k/YmcmCGzuxxi4bXeZQw3b3S2o4am2FW/
4LxtLvdyOQSHrVPYSnc9zkxpbk3yp9om/Kh9KU5XgQKBgQDg0oIW0WTjE6TQgv4L
ngr5gvOW2vFKxq+nLfY31/05vcYZxSkdugCXzZaHG7QgTbLMpSfhFObfJxMqyAyU
wNFAlY2uZzgaV14jCD+0e8N4PqpbRDhOYJ0TzF/6I6byADmn9aYH9DXkSCxbPKVq
UAytLSbaIbbLmIi1OFtWnpU/kQKBgQDcJOu3OCcWD682qfixewda2xrQC7hTDPFJ
u/d68JJ+kBP3jzZpWY+Ixh7HbCVK16TH/gqf3fpP/Id6X72Acor1An8NDEPo5sb9
UeI+42WeDW1DMqkcWzBi0g/NkxiWfvLMM+F5gXSljAy0vEelNFtbKyAEYAoNie+S
f5VSi9mqIQKBgHoJ6zHlsoUNKb9CDBNUVBLDQeUWrjpwBfOTIH+J0FyipkFg5APN
7vp4UAjBQhLy+mbaE/67cOObe20SsLmivTP4urL8Ntkdqe0MUkBvmljQc3sdWg85
pKqVm1fWOI5PDv0cfGb+6q4je2h/UC+YinkK9HceK/LyturgT7yCUvPxAoGAXcFf
nhVNGCkv3uD+qF+UH06nGamUI9KkRFnIKVShn0MvLcSRUMayyXZPD3FwZHJ4nDAG
SFWaUExlSmnR5A1kPrqEb4MkvODkKGiiKVRhJ7HiMbc2rHvtnHiIAG5AD4AbWXpS
8ZN/oS2HD8YL4UDuE2LHbPWV8nQnUsYBSzmCRuECgYBuXBDqZlnUhLv3szAnQCqQ
3LGOzNguFSA/bfFq7ItFGeg/q1dlcRK2ns9Dic5JZbptFvpGKCXMN/kbxU7IU45x
915WbcfnUoIo1CYpOVvS5tP/GlHp9dIkMfPgQ5tmtYj2bid3epj8P2NGHi+o5PSv
DA6w9Ook1YT2WVoRV3OLFQ==
-----END PRIVATE KEY-----";

		private const string CLIENT_PUBLIC_KEY = @"-----BEGIN PUBLIC KEY-----
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA6gpHt/J2qoX08hO8v5Gi
7agEkKDIS4xFzE96cC5ekcw3q92ebhFyEZjF/fXQDPzHJ29v07v4+1WLAWh+w3g6
A3pi3w/HQYBT2GJkZ0xEPPEejjrpZpiEjOewpAm0Yxvk9B1ORJcn2t7M9S5GJyaj
j0yRc0oePYzJT4URDC7wPyFsz4U1pR9AND+iHrJ+KUxRw30aMUODOehz7wor361J
/FDfGHSDaUp6i7Tdm/btHkCX0HrOnBDmfLIdmbDUG/UPJ0hjOBQKi1fhrcCplDhV
Zyq4qYNGcrNm+aWZJN2gvCcrRReA1Tn2FzX+AaP2Rh74B6Bu2s/O7dnV9Xiu6YDA
4wIDAQAB
-----END PUBLIC KEY-----";

		// Calls that come before a session exists (or do not need one).
		private static readonly HashSet<string> _open = new HashSet<string> { "system/config", "system/bundleCheck", "system/watchdog", "system/csReport", "user/register", "user/login" };

		private readonly HttpListener _listener = new HttpListener();
		private readonly RSA _serverKey = RSA.Create();
		private readonly RSA _clientKey = RSA.Create();
		private readonly Game _game;
		// Replies by phash: a retried call (same body, same phash) gets the first answer and changes nothing again.
		private readonly Dictionary<string, string> _answered = new Dictionary<string, string>();

		private Server(int port, Game game)
		{
			_game = game;
			_game.url = "http://127.0.0.1:" + port + "/";
			_serverKey.ImportFromPem(SERVER_PRIVATE_KEY);
			_clientKey.ImportFromPem(CLIENT_PUBLIC_KEY);
			_listener.Prefixes.Add(_game.url);
			_listener.Start();
			Task.Run(Listen);
		}

		public static Server Start(int port)
		{
			return new Server(port, new Game(GameData.Load()));
		}

		public List<JObject> Reports
		{
			get { return _game.reports; }
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private async Task Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			if (context.Request.HttpMethod == "GET")
			{
				byte[] picture = _game.Picture(context.Request.Url.AbsolutePath.TrimStart('/'));
				context.Response.StatusCode = picture == null ? 404 : 200;
				context.Response.OutputStream.Write(picture ?? new byte[0]);
				context.Response.Close();
				return;
			}
			try
			{
				MemoryStream body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				byte[] raw = body.ToArray();
				// a body of whole RSA blocks that decrypts is encrypted (its first byte may be anything); else plain JSON
				string text = raw.Length > 0 && raw.Length % 256 == 0 ? Decrypt(raw) : null;
				bool encrypted = text != null;
				string reply = Reply(context.Request.Url.AbsolutePath, encrypted ? text : Encoding.UTF8.GetString(raw));
				byte[] bytes = encrypted ? Encrypt(reply) : Encoding.UTF8.GetBytes(reply);
				context.Response.ContentType = encrypted ? "application/octet-stream" : "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + e);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}

		// path: /api/<group>/<name> (enveloped, phash echoed) or /none/<group>/<name> (bare reply).
		private string Reply(string path, string json)
		{
			string[] parts = path.Trim('/').Split('/');
			string call = parts.Length >= 3 ? parts[1] + "/" + parts[2] : path;
			JObject req;
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json.Length > 0 ? json : "{}")) { DateParseHandling = DateParseHandling.None })
				req = JObject.Load(reader);
			string phash = (string)req["phash"] ?? "";
			lock (_game)
			{
				string cached;
				if (phash.Length > 0 && _answered.TryGetValue(phash, out cached))
					return cached;
				JObject reply;
				try
				{
					User user = _open.Contains(call) ? _game.FindUser((string)req["uid"]) : _game.CheckSession((string)req["uid"], (string)req["session"]);
					reply = _game.Handle(call, req, user);
					if (parts[0] == "none")
						return reply.ToString(Formatting.None);
					reply["respond"] = 1;
				}
				catch (ApiError e)
				{
					reply = new JObject
					{
						["respond"] = e.respond,
						["errorDetail"] = new JObject { ["subcode"] = e.subcode, ["errorMessage"] = e.Message, ["displayMessage"] = e.Message, ["wait"] = 0 },
					};
				}
				reply["phash"] = phash;
				string text = reply.ToString(Formatting.None);
				if ((int)reply["respond"] == 1 && phash.Length > 0)
				{
					if (_answered.Count > 10000)
						_answered.Clear();
					_answered[phash] = text;
				}
				return text;
			}
		}

		// null when the body is not the client's encryption
		private string Decrypt(byte[] data)
		{
			MemoryStream result = new MemoryStream();
			try
			{
				for (int i = 0; i < data.Length; i += 256)
					result.Write(_serverKey.Decrypt(new ArraySegment<byte>(data, i, 256).ToArray(), RSAEncryptionPadding.OaepSHA1));
			}
			catch (CryptographicException)
			{
				return null;
			}
			return Encoding.UTF8.GetString(result.ToArray());
		}

		private byte[] Encrypt(string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			MemoryStream result = new MemoryStream();
			for (int i = 0; i < data.Length; i += 214)
				result.Write(_clientKey.Encrypt(new ArraySegment<byte>(data, i, Math.Min(214, data.Length - i)).ToArray(), RSAEncryptionPadding.OaepSHA1));
			return result.ToArray();
		}
	}
}
