// Stand-in for the game's server: a small HTTP/1.1 listener on 127.0.0.1 that answers by path only (any Host header).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server
    {
        private TcpListener listener;
        private string stateFile;
        private string host = "127.0.0.1";

        // Users and their data; a test may change it between requests.
        public State State { get; set; }

        public int Port { get; private set; }

        public Uri BaseUri
        {
            get { return new Uri("http://" + host + ":" + Port + "/"); }
        }

        // The init JSON's entry says the server is in maintenance (kept in the state).
        public bool Maintenance
        {
            get { return State.Maintenance; }
            set { State.Maintenance = value; }
        }

        // Key of the init JSON's only entry ("X" stands for any number); one not matching the client's version leaves it no entry.
        public string InitVersionPattern { get; set; } = "1.0.X";

        // Paths (e.g. "/android.init.json", "/api/user/login") whose requests get the connection closed unanswered.
        public HashSet<string> FailPaths { get; } = new HashSet<string>();

        // Bundle names (e.g. "fx/_common") listed in the manifest whose files are not found.
        public HashSet<string> MissingBundles { get; } = new HashSet<string>();

        // News ids that open by themselves after login (user/login's news.force; kept in the state).
        public List<int> ForceNews
        {
            get { return State.ForceNews; }
        }

        // Bundle files sent so far (manifests not counted).
        public int BundlesServed { get; internal set; }

        // dataDir keeps the state in server.json between starts; null keeps it in memory only. address (HOST:PORT) opens it
        // there instead of on a free port of 127.0.0.1, unless something already listens there: then this one stays closed
        // (State null) and BaseUri is that server, another start's, which this start shares.
        public void Start(string dataDir, string address = null)
        {
            if (address != null)
            {
                int colon = address.LastIndexOf(':');
                host = address.Substring(0, colon);
                Port = int.Parse(address.Substring(colon + 1));
            }
            listener = new TcpListener(Dns.GetHostAddresses(host)[0], Port);
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                return;
            }
            stateFile = dataDir == null ? null : Path.Combine(dataDir, "server.json");
            State = State.Load(stateFile);
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public void Stop()
        {
            listener.Stop();
        }

        internal void Save()
        {
            State.Save(stateFile);
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    BufferedStream input = new BufferedStream(stream);
                    string[] request = ReadLine(input).Split(' ');
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(input); line.Length > 0; line = ReadLine(input))
                    {
                        int colon = line.IndexOf(':');
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string length;
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                    input.ReadExactly(body, 0, body.Length);

                    string path = request[1].Split('?')[0];
                    if (FailPaths.Contains(path))
                    {
                        return;
                    }
                    string session;
                    headers.TryGetValue("X-Session", out session);
                    string answer;
                    lock (this)
                    {
                        answer = Router.Answer(this, path, session, Encoding.UTF8.GetString(body));
                    }
                    byte[] data = Encoding.UTF8.GetBytes(answer ?? "");
                    string head = string.Format("HTTP/1.1 {0}\r\nContent-Type: {1}\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                        answer == null ? "404 Not Found" : "200 OK", path.EndsWith(".txt") ? "text/plain" : "application/json", data.Length);
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(data);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[GameServer] " + e.Message);
                }
            }
        }

        private static string ReadLine(Stream input)
        {
            StringBuilder line = new StringBuilder();
            for (int b = input.ReadByte(); b != '\n' && b != -1; b = input.ReadByte())
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return line.ToString();
        }
    }
}
