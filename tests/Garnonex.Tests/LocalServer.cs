/*
 * The constructor picks a free loopback port, starts the listener and leaves Serve running in the
 * background. Serve records each request body under a lock on Bodies and then writes the fixed
 * answer back. WaitForBody polls for the first recorded body. Dispose closes the listener, which
 * ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Garnonex.Tests
{
    /// <summary>
    /// A web server on 127.0.0.1 for the test's own requests: answers every request with one text
    /// and keeps the bodies it received.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _answer;
        public readonly List<string> Bodies = new List<string>();

        public LocalServer(string answer)
        {
            _answer = answer;
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>
        /// A TcpListener bound to port 0 lets the OS pick an unused port. The probe is stopped so
        /// that HttpListener can take the port afterwards.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public string WaitForBody()
        {
            // Polls up to 100 times with 50 ms pauses, about five seconds in all, then returns the
            // first body, or null if none arrived.
            for (int i = 0; i < 100 && Bodies.Count == 0; i++) Thread.Sleep(50);
            lock (Bodies) return Bodies.Count > 0 ? Bodies[0] : null;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose has closed the listener, and returning here
                // ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    string body = reader.ReadToEnd();
                    lock (Bodies) Bodies.Add(body);
                }
                using (var writer = new StreamWriter(context.Response.OutputStream))
                    writer.Write(_answer);
            }
        }

        public void Dispose() => _listener.Close();
    }
}
