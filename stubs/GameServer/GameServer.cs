// Stand-in for the game server and its portal: an HTTP server on 127.0.0.1 that serves files and knows no game rules.
// A GET of /area/NAME answers with the file area/NAME (the area, time-zone and language lists);
// a POST of /PATH answers with the file replies/PATH.json (the portal under /portal/, the game server under /game/),
// or, where the request's params name a levelID (else a count, a state, a doupdate) and replies/PATH/LEVELID.json (COUNT.json,
// STATE.json, DOUPDATE.json) exists, with that file.
// A path with no file gets 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
    private readonly HttpListener m_listener = new HttpListener();
    private readonly string m_folder;

    // prefix: the address listened on, such as http://127.0.0.1:44000/; folder: the one holding area/ and replies/.
    public GameServer(string prefix, string folder)
    {
        m_folder = folder;
        m_listener.Prefixes.Add(prefix);
    }

    public void Start()
    {
        m_listener.Start();
        Task.Run(Serve);
    }

    public void Dispose()
    {
        m_listener.Close();
    }

    private async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await m_listener.GetContextAsync();
            }
            catch (Exception) when (!m_listener.IsListening)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("GameServer: " + e.Message);
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
        string file = context.Request.HttpMethod == "POST" ? Path.Combine(m_folder, "replies", path + ".json")
            : path.StartsWith("area/") ? Path.Combine(m_folder, path) : null;
        string level = context.Request.HttpMethod == "POST" ? LevelID(context.Request) : null;
        if (level != null && File.Exists(Path.Combine(m_folder, "replies", path, level + ".json")))
        {
            file = Path.Combine(m_folder, "replies", path, level + ".json");
        }
        HttpListenerResponse response = context.Response;
        // Each answer closes its connection: the listener drops a kept-alive connection once it idles, and a request
        // sent on it just then failed with "Connection reset by peer" (the reconnect dialog, in about one run of four).
        response.KeepAlive = false;
        if (file != null && File.Exists(file))
        {
            byte[] body = File.ReadAllBytes(file);
            response.ContentType = file.EndsWith(".json") ? "application/json" : "text/plain";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
        else
        {
            Console.Error.WriteLine("GameServer: no file for " + context.Request.HttpMethod + " /" + path);
            response.StatusCode = 404;
        }
        response.Close();
    }

    // The levelID, else the count, the state or the doupdate, in the form field params: the JSON that the client sends as hex, after an 18-byte header
    // (its XOR keys are zero, so the text is plain).
    private static string LevelID(HttpListenerRequest request)
    {
        string form;
        using (StreamReader reader = new StreamReader(request.InputStream))
        {
            form = reader.ReadToEnd();
        }
        Match hex = Regex.Match(form, "(?:^|&)params=([0-9A-F]*)");
        if (!hex.Success || hex.Groups[1].Length < 36)
        {
            return null;
        }
        string json = Encoding.UTF8.GetString(Convert.FromHexString(hex.Groups[1].Value.Substring(36)));
        foreach (string field in new[] { "levelID", "count", "state", "doupdate" })
        {
            Match level = Regex.Match(json, "\"" + field + "\":\\s*\"?(\\d+)");
            if (level.Success)
            {
                return level.Groups[1].Value;
            }
        }
        return null;
    }
}
