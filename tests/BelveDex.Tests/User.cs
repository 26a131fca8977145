using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveDex.Tests
{
    /// <summary>Walks the app on the Device as a user does.</summary>
    static class User
    {
        /// <summary>Runs each command in turn and returns what the last one printed.</summary>
        public static string Do(this Handset handset, params string[] commands)
        {
            string output = "";
            foreach (string command in commands)
            {
                output = handset.Run(command);
                Assert.DoesNotContain("crash:", output);
            }
            return output;
        }

        /// <summary>A first start through the permission and overlay steps, up to the terms.</summary>
        public static Handset ToTerms(string backendData = null)
        {
            var handset = Handset.Start(backendData: backendData);
            handset.Do("tap retrybutton", "grant", "tap retrybutton", "grant", "tap retrybutton");
            return handset;
        }

        /// <summary>A first start on to the home list.</summary>
        public static Handset ToHome(string backendData = null)
        {
            var handset = ToTerms(backendData);
            handset.Do("tap button3");
            return handset;
        }

        /// <summary>A copy of the backend's data whose seed has no ad to serve.</summary>
        public static string DataWithoutAd()
        {
            string source = Path.Combine(AppContext.BaseDirectory, "data"), copy = Path.Combine(Path.GetTempPath(), "belvedex-data-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string seed = Path.Combine(copy, "seed.json");
            File.WriteAllText(seed, Regex.Replace(File.ReadAllText(seed), "\"ad\": \\{.*\\}", "\"ad\": null"));
            return copy;
        }

        /// <summary>
        /// Puts a relay between the app's web requests and the backend, as a slow or broken script on the server
        /// would be: a request whose address holds the text waits for the delay and, when failing, gets a server
        /// error; every other request passes on unchanged.
        /// </summary>
        public static void Relay(this Handset handset, string text, int delay, bool failing = false)
        {
            var relay = new TcpListener(IPAddress.Loopback, 0);
            relay.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient phone = await relay.AcceptTcpClientAsync();
                    _ = Pass(phone, handset.Backend.Port, text, delay, failing);
                }
            });
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)relay.LocalEndpoint).Port);
        }

        // One request a connection: the backend is asked to close after its reply, so the app opens a new one.
        static async Task Pass(TcpClient phone, int port, string text, int delay, bool failing)
        {
            using (phone)
            using (var server = new TcpClient())
            {
                NetworkStream fromPhone = phone.GetStream();
                var head = new StringBuilder();
                var one = new byte[1];
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    if (await fromPhone.ReadAsync(one) == 0) return;
                    head.Append((char)one[0]);
                }
                if (head.ToString().Contains(text))
                {
                    await Task.Delay(delay);
                    if (failing)
                    {
                        await fromPhone.WriteAsync(Encoding.Latin1.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        return;
                    }
                }
                await server.ConnectAsync(IPAddress.Loopback, port);
                NetworkStream toServer = server.GetStream();
                await toServer.WriteAsync(Encoding.Latin1.GetBytes(head.ToString(0, head.Length - 2) + "Connection: close\r\n\r\n"));
                _ = fromPhone.CopyToAsync(toServer);
                await toServer.CopyToAsync(fromPhone);
            }
        }

        public static string Preferences(this Handset handset) => File.ReadAllText(Path.Combine(handset.DataDir, "shared_prefs", "MyApp.json"));

        /// <summary>Asks the backend directly, as another client on the same network would.</summary>
        public static string Fetch(this Handset handset, string url)
        {
            using (var client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:" + handset.Backend.Port) }))
            {
                return client.GetStringAsync(url).Result;
            }
        }
    }
}
