/*
 * Starts a Python aiosmtpd server on the given loopback port and copies each line it prints into a
 * locked buffer, which tests poll for expected text. The constructor returns once the port accepts
 * a TCP connection or polling gives up. Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace JellyPot.Tests
{
	/// <summary>
	/// A real local SMTP server (Debian python3-aiosmtpd) on 127.0.0.1: it prints every message it receives.
	/// </summary>
	public sealed class Smtp : IDisposable
	{
		readonly Process _p;
		readonly StringBuilder _out = new StringBuilder();

		public static int FreePort()
		{
			// Port 0 makes the OS choose an unused loopback port, which is read back and released.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public Smtp(int port)
		{
			ProcessStartInfo si = new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port)
			{ UseShellExecute = false, RedirectStandardOutput = true };
			// With unbuffered Python output, each printed line reaches the handler promptly.
			si.EnvironmentVariables["PYTHONUNBUFFERED"] = "1";
			_p = Process.Start(si);
			// The handler runs on a different thread from the readers of Output, so both sides
			// lock the builder.
			_p.OutputDataReceived += (s, e) => { lock (_out) _out.AppendLine(e.Data); };
			_p.BeginOutputReadLine();
			Until(() =>
			{
				try { using (new TcpClient("127.0.0.1", port)) return true; }
				catch (SocketException) { return false; }
			});
		}

		/// <summary>
		/// Waits until the server has printed text; returns all it printed.
		/// </summary>
		public string WaitFor(string text)
		{
			Until(() => Output.Contains(text));
			return Output;
		}

		public string Output
		{
			get { lock (_out) return _out.ToString(); }
		}

		public static void Until(Func<bool> done)
		{
			// Checks at most 300 times, 50 ms apart (about 15 seconds). On timeout it just
			// returns, so WaitFor gives back the output even when the text never came.
			for (int i = 0; i < 300 && !done(); i++)
				Thread.Sleep(50);
		}

		public void Dispose()
		{
			_p.Kill();
			_p.WaitForExit();
		}
	}
}
