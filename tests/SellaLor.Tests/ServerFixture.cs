using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SellaLor.Util;

namespace SellaLor.Tests
{
    // The backend replacement (stubs/Server) on a free port of this machine, the app pointed at it.
    public sealed class ServerFixture : IDisposable
    {
        readonly Process server;
        readonly StringBuilder output = new StringBuilder();

        // What the server printed so far (one-time passwords as the SMS would carry them).
        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public ServerFixture()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "SellaLor.sln")))
            {
                root = root.Parent;
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string dll = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "Server", "bin"), "Server.dll", SearchOption.AllDirectories).First();
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}") { RedirectStandardOutput = true });
            server.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            Rest_API_CONSTANT.API_URL = $"http://127.0.0.1:{port}/";
            using var client = new HttpClient();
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

        public void Dispose()
        {
            server.Kill(true);
        }
    }
}
