// Stand-in for UnityEngine.WWW: HTTP GET/POST through HttpClient, file:// (and plain paths) through the file system.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient();
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _isDone;
		byte[] _bytes;
		string _error;
		Texture2D _texture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return _isDone; } }
		/// <summary>
		/// Progress only ever reads 0 or 1 here, unlike Unity, which reports fractional progress
		/// while the download runs.
		/// </summary>
		public float progress { get { return _isDone ? 1f : 0f; } }
		/// <summary>
		/// The value is stored but never read: the fetch runs on the thread pool whatever it is set
		/// to.
		/// </summary>
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public string error { get { return _isDone ? _error : null; } }
		public byte[] bytes { get { return _isDone ? _bytes : null; } }
		/// <summary>
		/// Stays 0 until the fetch has finished, unlike Unity, which counts bytes as they arrive.
		/// </summary>
		public int bytesDownloaded { get { return _isDone && _bytes != null ? _bytes.Length : 0; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				if (b == null) return "";
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}

		// An image that cannot be read gives Unity's small 8x8 placeholder, as Unity does.
		public Texture2D texture
		{
			get
			{
				if (!_isDone) return null;
				if (_texture == null)
				{
					_texture = new Texture2D(2, 2);
					if (_bytes == null || !_texture.LoadImage(_bytes)) _texture.Resize(8, 8);
				}
				return _texture;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		// The sound is not decoded: the clip carries no samples.
		public AudioClip GetAudioClipCompressed() { return AudioClip.Create(Path.GetFileNameWithoutExtension(url), 0, 1, 44100, false); }

		public void Dispose() { _cancel.Cancel(); }

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url))
				{
					string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
					_bytes = await File.ReadAllBytesAsync(path, _cancel.Token);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
					{
						_bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
						if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e is OperationCanceledException ? "Aborted" : e.Message;
			}
			finally
			{
				_isDone = true;
			}
		}
	}
}
