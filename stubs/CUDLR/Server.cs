// Stand-in for CUDLR's server component (CUDLR.Server): when the component starts it serves a small
// console over HTTP on 127.0.0.1:Port (System.Net.HttpListener). GET / lists the console's lines
// (CUDLR.Console.Log, and every line the engine logs while it listens). Enabled turns true once it
// listens, and false when it cannot bind or is destroyed (unless another Server still listens).
using System;
using System.Net;
using System.Text;
using UnityEngine;

namespace CUDLR
{
	public class Server : MonoBehaviour
	{
		public static bool Enabled;
		public static int Port = 55055;

		static int _listening;
		HttpListener _listener;

		void Start()
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			try
			{
				listener.Start();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("CUDLR: could not listen on port " + Port + ": " + e.Message);
				listener.Close();
				Enabled = _listening > 0;
				return;
			}
			_listener = listener;
			_listening++;
			UnityEngine.Debug.LogWritten += OnLog;
			listener.BeginGetContext(OnRequest, listener);
			Enabled = true;
		}

		static void OnLog(LogType type, string message) { Console.Log(message); }

		static void OnRequest(IAsyncResult result)
		{
			var listener = (HttpListener)result.AsyncState;
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				listener.BeginGetContext(OnRequest, listener);
			}
			catch (Exception)
			{
				return; // stopped
			}
			using (HttpListenerResponse response = context.Response)
			{
				string path = context.Request.Url.AbsolutePath;
				byte[] body;
				if (context.Request.HttpMethod == "GET" && path == "/")
				{
					var html = new StringBuilder("<html><head><title>CUDLR</title></head><body><pre>\n");
					foreach (string line in Console.Lines()) html.Append(WebUtility.HtmlEncode(line)).Append('\n');
					html.Append("</pre></body></html>\n");
					body = Encoding.UTF8.GetBytes(html.ToString());
					response.ContentType = "text/html; charset=utf-8";
				}
				else
				{
					response.StatusCode = 404;
					body = Encoding.UTF8.GetBytes("not found\n");
				}
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}
		}

		void OnDestroy()
		{
			if (_listener == null) return;
			UnityEngine.Debug.LogWritten -= OnLog;
			_listener.Close();
			_listener = null;
			Enabled = --_listening > 0;
		}
	}
}
