// Stands in for the game's rating server (http://rating.example/api/rate.php): a small HTTP server
// on 127.0.0.1 that the game reaches through an HTTP proxy setting, so requests come with the
// absolute URI. A POST (form: platform, id, name, type, value, hash) keeps the best value of each
// type per player, once its hash checks out as WebManager.createMD5 makes it (MD5 of
// platform + id + name + value, in upper-case hex), and answers "response". A GET
// (?id=&platform=&ratingtype=) answers the type's list, best first, ending with the asking
// player's own line, as the JSON TopPage.topList reads, after a UTF-8 byte order mark (the three
// bytes WebManager.GetResults skips). The results live as long as the server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class RatingServer
{
    /// <summary>The longest list a GET answers (before the asking player's own line).</summary>
    public const int ListLength = 100;

    sealed class Result
    {
        public string platform, id, name;
        public long value;
        public long order;
    }

    readonly object gate = new object();
    // type -> (platform + "/" + id) -> best result
    readonly Dictionary<string, Dictionary<string, Result>> results = new Dictionary<string, Dictionary<string, Result>>();
    long posted;
    TcpListener listener;

    /// <summary>The port listened on (the one given, or the one chosen for port 0).</summary>
    public int Port { get; private set; }

    public void Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(AcceptLoop);
    }

    public void Stop()
    {
        listener?.Stop();
        listener = null;
    }

    async Task AcceptLoop()
    {
        TcpListener l = listener;
        while (true)
        {
            TcpClient client;
            try { client = await l.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(client));
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                stream.ReadTimeout = 10000;
                string head = ReadHead(stream);
                if (head == null) return;
                string[] lines = head.Split("\r\n");
                string[] request = lines[0].Split(' ');
                int length = 0;
                foreach (string line in lines.Skip(1))
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim(), CultureInfo.InvariantCulture);
                byte[] body = new byte[length];
                for (int read = 0; read < length;)
                {
                    int n = stream.Read(body, read, length - read);
                    if (n <= 0) return;
                    read += n;
                }
                byte[] answer = Answer(request[0], request.Length > 1 ? request[1] : "/", Encoding.UTF8.GetString(body), out int status);
                string reason = status == 200 ? "OK" : status == 403 ? "Forbidden" : status == 404 ? "Not Found" : "Bad Request";
                string header = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                    + answer.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(header));
                stream.Write(answer);
            }
            catch (Exception) { } // a broken request or connection: it is closed unanswered
        }
    }

    /// <summary>The request line and headers, up to the blank line.</summary>
    static string ReadHead(Stream stream)
    {
        var head = new List<byte>();
        while (head.Count < 65536)
        {
            int b = stream.ReadByte();
            if (b < 0) return null;
            head.Add((byte)b);
            int n = head.Count;
            if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
                return Encoding.ASCII.GetString(head.ToArray(), 0, n - 4);
        }
        return null;
    }

    /// <summary>The answer to a request for that target (absolute URI or path) with that form body.</summary>
    public byte[] Answer(string method, string target, string body, out int status)
    {
        Uri uri = new Uri(new Uri("http://rating.example"), target);
        status = 404;
        if (uri.AbsolutePath != "/api/rate.php") return Encoding.UTF8.GetBytes("not found");
        status = 200;
        if (method == "POST") return Encoding.UTF8.GetBytes(Post(Form(body), out status));
        if (method != "GET") { status = 400; return Encoding.UTF8.GetBytes("bad request"); }
        Dictionary<string, string> query = Form(uri.Query.TrimStart('?'));
        string json = List(Field(query, "ratingtype"), Field(query, "platform"), Field(query, "id"));
        return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(json)).ToArray();
    }

    static Dictionary<string, string> Form(string text)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = WebUtility.UrlDecode(eq < 0 ? string.Empty : pair.Substring(eq + 1));
        }
        return form;
    }

    static string Field(Dictionary<string, string> form, string key)
    {
        return form.TryGetValue(key, out string value) ? value : string.Empty;
    }

    /// <summary>The hash WebManager.createMD5 makes of platform + id + name + value.</summary>
    public static string Hash(string platform, string id, string name, string value)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(platform + id + name + value));
        return BitConverter.ToString(hash).Replace("-", string.Empty);
    }

    string Post(Dictionary<string, string> form, out int status)
    {
        string platform = Field(form, "platform"), id = Field(form, "id"), name = Field(form, "name");
        string type = Field(form, "type"), text = Field(form, "value");
        status = 400;
        if (id.Length == 0 || type.Length == 0 || !long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value))
            return "bad form";
        status = 403;
        if (!string.Equals(Field(form, "hash"), Hash(platform, id, name, text), StringComparison.OrdinalIgnoreCase))
            return "wrong hash";
        status = 200;
        lock (gate)
        {
            if (!results.TryGetValue(type, out Dictionary<string, Result> ofType))
                results[type] = ofType = new Dictionary<string, Result>();
            string player = platform + "/" + id;
            if (!ofType.TryGetValue(player, out Result best))
                ofType[player] = best = new Result { platform = platform, id = id, value = long.MinValue };
            best.name = name;
            if (value > best.value)
            {
                best.value = value;
                best.order = ++posted;
            }
        }
        return "response";
    }

    /// <summary>The type's list, best first (the earlier of equal results first), then the asking player's line.</summary>
    public string List(string type, string platform, string id)
    {
        var lines = new List<Dictionary<string, string>>();
        lock (gate)
        {
            results.TryGetValue(type, out Dictionary<string, Result> ofType);
            List<Result> ranked = (ofType?.Values ?? Enumerable.Empty<Result>()).OrderByDescending(r => r.value).ThenBy(r => r.order).ToList();
            for (int i = 0; i < ranked.Count && i < ListLength; i++) lines.Add(Line(i + 1, ranked[i]));
            int own = ranked.FindIndex(r => r.platform == platform && r.id == id);
            if (own >= 0) lines.Add(Line(own + 1, ranked[own]));
            else
            {
                // No result of this type yet: the player's line has no rank and a score of 0.
                Result known = results.Values.SelectMany(t => t.Values).FirstOrDefault(r => r.platform == platform && r.id == id);
                lines.Add(new Dictionary<string, string> { ["rank"] = "-", ["name"] = known?.name ?? id, ["score"] = "0", ["platform"] = platform });
            }
        }
        return JsonSerializer.Serialize(new Dictionary<string, object> { ["lines"] = lines });
    }

    static Dictionary<string, string> Line(int rank, Result r)
    {
        return new Dictionary<string, string>
        {
            ["rank"] = rank.ToString(CultureInfo.InvariantCulture),
            ["name"] = r.name,
            ["score"] = r.value.ToString(CultureInfo.InvariantCulture),
            ["platform"] = r.platform,
        };
    }
}
