// Stand-in: a small working replacement of the news portal's server, for the Device and the tests.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Backend
{
    public sealed class BackendServer : IDisposable
    {
        readonly TcpListener listener;
        readonly Portal portal;
        readonly X509Certificate2 root;
        readonly Dictionary<string, X509Certificate2> leaves = new Dictionary<string, X509Certificate2>();
        readonly HashSet<TcpClient> open = new HashSet<TcpClient>();
        volatile bool offline, disposed;

        public int Port { get; }
        public X509Certificate2 RootCertificate { get; }
        public bool Offline { get => offline; set => offline = value; }

        BackendServer(string dataDir)
        {
            portal = new Portal(dataDir);
            root = MakeRoot();
            RootCertificate = X509CertificateLoader.LoadCertificate(root.RawData);
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public static BackendServer Start(string dataDir = null)
        {
            var server = new BackendServer(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
            _ = server.AcceptLoop();
            return server;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            listener.Stop();
            lock (open)
            {
                foreach (var c in open) c.Dispose();
                open.Clear();
            }
        }

        async Task AcceptLoop()
        {
            while (!disposed)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch { return; }
                if (offline) { client.Dispose(); continue; }
                lock (open) open.Add(client);
                // Blocking reads on a dedicated thread: idle kept-alive connections must not starve the pool.
                _ = Task.Factory.StartNew(() => Serve(client), TaskCreationOptions.LongRunning);
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                Stream stream = client.GetStream();
                bool tls = false;
                while (!disposed)
                {
                    string line = ReadLine(stream);
                    if (string.IsNullOrEmpty(line)) return;
                    var parts = line.Split(' ');
                    if (parts.Length != 3) return;
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string h = ReadLine(stream); !string.IsNullOrEmpty(h); h = ReadLine(stream))
                    {
                        int colon = h.IndexOf(':');
                        if (colon > 0) headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
                    }
                    if (offline) return;
                    string method = parts[0].ToUpperInvariant();
                    if (method == "CONNECT" && !tls)
                    {
                        string host = parts[1];
                        int colon = host.LastIndexOf(':');
                        if (colon > 0 && !host.EndsWith("]")) host = host.Substring(0, colon);
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        var ssl = new SslStream(stream, false);
                        ssl.AuthenticateAsServer(new SslServerAuthenticationOptions { ServerCertificate = Leaf(host.Trim('[', ']')) });
                        stream = ssl;
                        tls = true;
                        continue;
                    }
                    if (Get(headers, "Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    byte[] body = ReadBody(stream, headers);
                    if (offline) return;
                    Reply reply;
                    try { reply = portal.Handle(method, parts[1], headers, body); }
                    catch (Exception e) { reply = Reply.Text(e.Message, 500); }
                    string connection = Get(headers, "Connection");
                    bool close = connection.Contains("close", StringComparison.OrdinalIgnoreCase)
                        || (parts[2] == "HTTP/1.0" && !connection.Contains("keep-alive", StringComparison.OrdinalIgnoreCase));
                    var head = new StringBuilder();
                    head.Append("HTTP/1.1 ").Append(reply.Status).Append(' ').Append(Reason(reply.Status)).Append("\r\n");
                    head.Append("Content-Type: ").Append(reply.Type).Append("\r\n");
                    head.Append("Content-Length: ").Append(reply.Body.Length).Append("\r\n");
                    if (close) head.Append("Connection: close\r\n");
                    head.Append("\r\n");
                    var bytes = Encoding.ASCII.GetBytes(head.ToString());
                    Write(stream, method == "HEAD" ? bytes : bytes.Concat(reply.Body).ToArray());
                    if (close) return;
                }
            }
            catch (Exception) { }
            finally
            {
                lock (open) open.Remove(client);
                client.Dispose();
            }
        }

        static string Get(Dictionary<string, string> headers, string name) => headers.TryGetValue(name, out var v) ? v : "";

        static string Reason(int status) => status switch { 200 => "OK", 400 => "Bad Request", 404 => "Not Found", _ => "Internal Server Error" };

        static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        // Byte by byte, so nothing past the header is consumed (TLS may follow a CONNECT).
        static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0) return bytes.Count == 0 ? null : throw new IOException("connection closed mid-line");
                if (b == '\n') break;
                bytes.Add((byte)b);
            }
            if (bytes.Count > 0 && bytes[^1] == '\r') bytes.RemoveAt(bytes.Count - 1);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            if (Get(headers, "Transfer-Encoding").Contains("chunked", StringComparison.OrdinalIgnoreCase))
            {
                var all = new MemoryStream();
                while (true)
                {
                    string size = ReadLine(stream) ?? throw new IOException("connection closed in body");
                    int n = Convert.ToInt32(size.Split(';')[0].Trim(), 16);
                    if (n == 0)
                    {
                        while (!string.IsNullOrEmpty(ReadLine(stream))) { }
                        return all.ToArray();
                    }
                    all.Write(ReadExactly(stream, n));
                    ReadLine(stream);
                }
            }
            return long.TryParse(Get(headers, "Content-Length"), out long length) && length > 0
                ? ReadExactly(stream, (int)length) : Array.Empty<byte>();
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        static X509Certificate2 MakeRoot()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=News portal stand-in root CA", key, HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-2), DateTimeOffset.UtcNow.AddYears(10));
        }

        X509Certificate2 Leaf(string host)
        {
            host = host.ToLowerInvariant();
            lock (leaves)
            {
                if (leaves.TryGetValue(host, out var cached)) return cached;
                using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                var san = new SubjectAlternativeNameBuilder();
                if (IPAddress.TryParse(host, out var ip)) san.AddIpAddress(ip); else san.AddDnsName(host);
                request.CertificateExtensions.Add(san.Build());
                request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(root, true, false));
                var serial = RandomNumberGenerator.GetBytes(12);
                serial[0] &= 0x7f;
                using var signed = request.Create(root, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial);
                using var withKey = signed.CopyWithPrivateKey(key);
                // Re-imported from PKCS#12 so the key is usable by SslStream on every platform.
                var leaf = X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null);
                leaves[host] = leaf;
                return leaf;
            }
        }
    }
}
