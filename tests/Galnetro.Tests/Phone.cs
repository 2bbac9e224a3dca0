/*
 * Provides the end-to-end harness. ApiServer launches the built ApiServer as a dotnet child
 * process on a free loopback port and waits until it accepts connections; PhoneCollection makes
 * xUnit create it once for the "phone" collection and dispose of it afterwards. Phone gives each
 * test a fresh temporary data folder. Each Run launches AndroidHost with environment variables for
 * that folder and the server, writes the commands and "quit" to its input, and returns everything
 * it printed. Since each Run is a new process, state passes between runs only through DataDir and
 * the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Galnetro.Tests
{
    /// <summary>
    /// The API server stand-in, started once for all tests on a free port of 127.0.0.1.
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private readonly Process _process;

        public ApiServer()
        {
            // Binding port 0 lets the operating system choose a free port. The listener is stopped
            // again so that the server can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Url = $"http://127.0.0.1:{port}/";
            StagingUrl = $"http://localhost:{port}/";
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Phone.Built("ApiServer")}\" --urls {Url}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Both output streams are read asynchronously and thrown away, so a full pipe buffer
            // cannot stall the server.
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            // Polls up to 100 times, 100 ms apart (about 10 s), until a TCP connection succeeds,
            // and throws if none does.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("ApiServer did not start");
        }

        public string Url { get; }

        /// <summary>
        /// The same server under another name, standing in for the test environment.
        /// </summary>
        public string StagingUrl { get; }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, not only the dotnet host.
            _process.Kill(true);
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<ApiServer>
    {
    }

    /// <summary>
    /// The app on the Android stand-in (AndroidHost), with its own data folder, driven by typed commands.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly ApiServer _server;

        public Phone(ApiServer server)
        {
            _server = server;
            // The "N" format gives 32 hex digits without dashes, so each Phone gets its own
            // folder.
            DataDir = Path.Combine(Path.GetTempPath(), "galnetro-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
        }

        public string DataDir { get; }

        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public static string Built(string project)
        {
            var dir = AppContext.BaseDirectory;
            // Walks up the directories until one holds Galnetro.sln. If none does,
            // GetDirectoryName eventually returns null and the next Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "Galnetro.sln")))
                dir = Path.GetDirectoryName(dir);
            // AppContext.BaseDirectory ends in the target framework folder, so its parent names
            // the configuration. For example, ".../bin/Debug/net10.0/" gives "Debug", which leads
            // to stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll.
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            return Path.Combine(dir, "stubs", project, "bin", configuration, "net10.0", project + ".dll");
        }

        /// <summary>
        /// Starts the app, types the commands and returns all that the screen showed.
        /// </summary>
        public string Run(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{Built("AndroidHost")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.Environment["GALNETRO_DATA_DIR"] = DataDir;
            info.Environment["GALNETRO_API_URL"] = _server.Url;
            info.Environment["GALNETRO_API_STAGING_URL"] = _server.StagingUrl;
            // Applied after the defaults above, so a test's Settings entry overrides
            // GALNETRO_API_STAGING_URL or any other variable of the same name.
            foreach (var setting in Settings)
                info.Environment[setting.Key] = setting.Value;

            using var process = Process.Start(info);
            // Standard error is read from the start, while the commands are being written.
            var error = process.StandardError.ReadToEndAsync();
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            // "quit" follows the last command, so every script ends the app even if it never asks
            // to.
            process.StandardInput.WriteLine("quit");
            var output = process.StandardOutput.ReadToEndAsync();
            // After two minutes the app is killed. The reads then finish with whatever had been
            // printed, so a test fails on its assertions rather than hanging.
            if (!process.WaitForExit(120000))
                process.Kill(true);
            // Error output is appended after all standard output, so error text counts for
            // Contains but always comes after the screen lines for ordered checks.
            return output.Result + error.Result;
        }

        public void Dispose()
        {
            try
            {
                // Deletes recursively. An IOException, such as a file still in use, leaves the
                // folder behind without failing the test.
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
