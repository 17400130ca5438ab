using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using SellaLor.Util;

namespace SellaLor.Tests
{
    // The backend replacement (stubs/Server) on a free port of this machine, the app pointed at it.
    public sealed class ServerFixture : IDisposable
    {
        readonly Process server;

        // What the server printed (one-time passwords among it, as the SMS would carry them).
        public readonly List<string> Output = new List<string>();

        // The folder of SellaLor.sln.
        public static string Root
        {
            get
            {
                var root = new DirectoryInfo(AppContext.BaseDirectory);
                // If no folder above holds SellaLor.sln, Parent becomes null and the loop throws.
                while (!File.Exists(Path.Combine(root.FullName, "SellaLor.sln")))
                {
                    root = root.Parent;
                }
                return root.FullName;
            }
        }

        public ServerFixture()
        {
            // Port 0 lets the system choose a free port. The listener is stopped so the server can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Needs the stub server built first; with no Server.dll under bin, First throws.
            string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "Server", "bin"), "Server.dll", SearchOption.AllDirectories).First();
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}") { RedirectStandardOutput = true });
            // Lines arrive on another thread while LastCode reads, hence the lock. At end of
            // output Data is null, which LastCode skips.
            server.OutputDataReceived += (s, e) => { lock (Output) Output.Add(e.Data); };
            server.BeginOutputReadLine();
            // Set before any app call, so the app talks only to this server.
            Rest_API_CONSTANT.API_URL = $"http://127.0.0.1:{port}/";
            using var client = new HttpClient();
            // Up to 100 tries 100 ms apart, about 10 s. Any response means the server is up, while
            // a refused connection surfaces from Wait as AggregateException. If every try fails,
            // the constructor returns anyway.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    client.PostAsync(Rest_API_CONSTANT.API_URL + "publicapi/Version/GetVersion", new StringContent("{}")).Wait();
                    return;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        // The code last sent by SMS to the phone (waiting a little for the line to come through).
        public string LastCode(string phone)
        {
            string prefix = $"SMS to {phone}: your WaLoan code is ";
            string Last()
            {
                lock (Output)
                {
                    // The last matching line, so a code sent again wins over the first.
                    return Output.LastOrDefault(l => l != null && l.StartsWith(prefix));
                }
            }
            // Up to 50 waits of 100 ms, about 5 s. If no code comes, Last() stays null and
            // Substring throws.
            for (int i = 0; i < 50 && Last() == null; i++)
            {
                Thread.Sleep(100);
            }
            return Last().Substring(prefix.Length);
        }

        public void Dispose()
        {
            // true also ends processes the server started.
            server.Kill(true);
        }
    }
}
