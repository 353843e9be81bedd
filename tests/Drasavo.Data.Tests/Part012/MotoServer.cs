/*
 * Test fixture that starts a moto_server process for a test class, waits until its port accepts
 * TCP connections, and kills the process on disposal. Other tests also use FreePort to pick
 * loopback ports for their own listeners.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Drasavo.Data.Tests.Part012
{
    /// <summary>
    /// Runs moto_server on 127.0.0.1 on a free port for the life of a test class; the AWS clients
    /// under test are pointed at Endpoint through their ServiceURL setting. A missing moto_server
    /// fails the test.
    /// </summary>
    public sealed class MotoServer : IDisposable
    {
        private readonly Process process;

        public string Endpoint { get; }

        public MotoServer()
        {
            var port = FreePort();
            Endpoint = "http://127.0.0.1:" + port;
            var start = new ProcessStartInfo(Executable(), "-H 127.0.0.1 -p " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(start) ?? throw new InvalidOperationException("moto_server did not start");
            // Both output streams are redirected, so they are drained with empty handlers; an
            // unread pipe could fill up and stall the server.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Readiness is polled every 200 ms for up to 30 seconds. Once the deadline passes, the
            // exception filter no longer matches and the SocketException reaches the test.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                if (process.HasExited)
                    throw new InvalidOperationException("moto_server exited with code " + process.ExitCode);
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// moto_server from PATH, else from the pyenv shims (a shell without the profile's PATH).
        /// </summary>
        private static string Executable()
        {
            foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(System.IO.Path.PathSeparator))
            {
                if (dir.Length > 0 && System.IO.File.Exists(System.IO.Path.Combine(dir, "moto_server")))
                    return System.IO.Path.Combine(dir, "moto_server");
            }
            var shim = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".pyenv", "shims", "moto_server");
            // The bare name is the last resort, leaving the lookup to Process.Start.
            return System.IO.File.Exists(shim) ? shim : "moto_server";
        }

        public static int FreePort()
        {
            // Port 0 makes the system assign a free port, which is read back and released. Nothing
            // holds it afterwards, so it is free only at the moment of the check.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    // Kill(true) ends the whole process tree, which covers a shim that started the
                    // server as a child.
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
