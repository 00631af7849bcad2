// Stands in for Unity's WWW/WWWForm (real HTTP on a background task) and the Android Java bridge classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string k, string v) { m_fields.Add(new KeyValuePair<string, string>(k, v)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static int s_pending;
		public static int Pending { get { return s_pending; } }
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref s_pending);
			Task.Run(() =>
			{
				try
				{
					var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					// A Content-Type given in headers is dropped, so every POST goes as
					// form-urlencoded. Unity sends the type it is given.
					if (headers != null) foreach (var h in headers) if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					var res = s_http.Send(req);
					m_bytes = res.Content.ReadAsByteArrayAsync().Result;
					if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
				catch (Exception e) { m_error = e.GetBaseException().Message; }
				m_done = true;
				Interlocked.Decrement(ref s_pending);
			});
		}
		public bool isDone { get { return m_done; } }
		public string error { get { return m_done ? m_error : null; } }
		public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		/// <summary>
		/// Empty, whereas Unity's Dispose aborts a running request.
		/// </summary>
		public void Dispose() { }
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}

	public delegate void AndroidJavaRunnable();

	// The Android side is absent: calls go to AndroidJavaObject.Handler, which a stand-in of the native SDK may set.
	public class AndroidJavaObject : IDisposable
	{
		public static Func<AndroidJavaObject, string, object[], object> Handler;
		public string className { get; private set; }
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		object Do(string m, object[] a)
		{
			// The runnable runs at once on the calling thread. On Android, Unity queues it on the
			// UI thread.
			if (m == "runOnUiThread" && a.Length == 1 && a[0] is AndroidJavaRunnable r) { r(); return null; }
			return Handler == null ? null : Handler(this, m, a);
		}
		public void Call(string m, params object[] a) { Do(m, a); }
		public T Call<T>(string m, params object[] a) { var r = Do(m, a); return r is T t ? t : default(T); }
		public T GetStatic<T>(string f) { var r = Do("get:" + f, new object[0]); return r is T t ? t : typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + f) : default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
