using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Game.Tests
{
	// The Sable stand-in server (stubs/SableServer, built beside the tests) run as a child process on a free loopback port.
	public class SableServerFixture : IDisposable
	{
		Process server;
		HttpClient http = new HttpClient();

		public int Port { get; private set; }

		public string BaseURL
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		public SableServerFixture()
		{
			// FreePort releases the port before the server binds it, so another process could take
			// it in between; the wait below then ends in the timeout.
			Port = FreePort();
			string dll = Path.Combine(AppContext.BaseDirectory, "SableServer.dll");
			string dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
			ProcessStartInfo info = new ProcessStartInfo(string.IsNullOrEmpty(dotnet) ? "dotnet" : dotnet);
			info.ArgumentList.Add(dll);
			info.ArgumentList.Add("--port");
			info.ArgumentList.Add(Port.ToString());
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			server = Process.Start(info);
			// The handlers drop every line, but the asynchronous reads keep both pipes drained so
			// the child never blocks on a full output buffer.
			server.OutputDataReceived += (s, e) => { };
			server.ErrorDataReceived += (s, e) => { };
			server.BeginOutputReadLine();
			server.BeginErrorReadLine();

			// A refused connection throws and is retried every 100 ms; it gives up after 15 s, or
			// at once once the child has exited.
			DateTime until = DateTime.Now.AddSeconds(15);
			while (true)
			{
				try
				{
					if (http.GetAsync(BaseURL + "/_received").Result.StatusCode == HttpStatusCode.OK)
						break;
				}
				catch (Exception)
				{
					if (server.HasExited || DateTime.Now > until)
						throw new InvalidOperationException("the Sable stand-in did not answer on port " + Port);
				}
				Thread.Sleep(100);
			}
		}

		// What the server received, as its JSON text (GET /_received).
		public string Received()
		{
			return http.GetStringAsync(BaseURL + "/_received").Result;
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Dispose()
		{
			try
			{
				// Kill can still throw if the child exits after this check; that is swallowed so
				// the process and client are always disposed.
				if (!server.HasExited)
				{
					server.Kill();
					server.WaitForExit(5000);
				}
			}
			catch (Exception) { }
			server.Dispose();
			http.Dispose();
		}
	}

	// Tests that drive the Unity stand-in's Host share its static state: they run one at a time.
	[CollectionDefinition("Host", DisableParallelization = true)]
	public class HostCollection : ICollectionFixture<SableServerFixture>
	{
	}
}
