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
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public sealed class RatingServer
{
    sealed class Result
    {
        public string platform, id, name;
        public long value;
    }

    // type -> (platform + "/" + id) -> best result; requests are served on several threads.
    readonly Dictionary<string, Dictionary<string, Result>> results = new Dictionary<string, Dictionary<string, Result>>();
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

    public void Stop() { listener.Stop(); }

    /// <summary>Serves each connection on a task of its own; ends when the listener is stopped.</summary>
    async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    /// <summary>One request (the request line, headers up to a blank line, a url-encoded body of Content-Length) and its answer.</summary>
    void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        using (var reader = new StreamReader(stream, Encoding.ASCII))
        {
            string[] request = reader.ReadLine().Split(' ');
            int length = 0;
            for (string line; (line = reader.ReadLine()) != "";)
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15));
            var body = new char[length];
            reader.ReadBlock(body, 0, length);
            byte[] answer = Answer(request[0], request[1], new string(body), out int status);
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(answer);
        }
    }

    /// <summary>The answer to a request for that target (absolute URI or path) with that form body.</summary>
    public byte[] Answer(string method, string target, string body, out int status)
    {
        Uri uri = new Uri(new Uri("http://rating.example"), target);
        status = 404;
        if (uri.AbsolutePath != "/api/rate.php") return Encoding.UTF8.GetBytes("not found");
        status = 200;
        if (method == "POST") return Encoding.UTF8.GetBytes(Post(HttpUtility.ParseQueryString(body), out status));
        NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
        string json = List(query["ratingtype"], query["platform"], query["id"]);
        return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(json)).ToArray();
    }

    /// <summary>The hash WebManager.createMD5 makes of platform + id + name + value.</summary>
    public static string Hash(string platform, string id, string name, string value)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(platform + id + name + value)));
    }

    string Post(NameValueCollection form, out int status)
    {
        string platform = form["platform"], id = form["id"], name = form["name"], value = form["value"];
        status = 403;
        if (form["hash"] != Hash(platform, id, name, value))
            return "wrong hash";
        status = 200;
        lock (results)
        {
            if (!results.TryGetValue(form["type"], out Dictionary<string, Result> ofType))
                results[form["type"]] = ofType = new Dictionary<string, Result>();
            if (!ofType.TryGetValue(platform + "/" + id, out Result best))
                ofType[platform + "/" + id] = best = new Result { platform = platform, id = id, value = long.MinValue };
            best.name = name;
            best.value = Math.Max(best.value, long.Parse(value));
        }
        return "response";
    }

    /// <summary>The type's list, best first, then the asking player's line (rank "-" and score 0 without a result of the type).</summary>
    public string List(string type, string platform, string id)
    {
        List<Result> ranked;
        lock (results)
            ranked = results.TryGetValue(type, out Dictionary<string, Result> ofType) ? ofType.Values.OrderByDescending(r => r.value).ToList() : new List<Result>();
        var lines = ranked.Select((r, i) => Line((i + 1).ToString(), r)).ToList();
        int own = ranked.FindIndex(r => r.platform == platform && r.id == id);
        lines.Add(own >= 0 ? lines[own] : Line("-", new Result { platform = platform, name = id, value = 0 }));
        return JsonSerializer.Serialize(new { lines });
    }

    static object Line(string rank, Result r)
    {
        return new { rank, r.name, score = r.value.ToString(), r.platform };
    }
}
