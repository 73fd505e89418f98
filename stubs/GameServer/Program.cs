// Stand-in for the game's web server: answers login, stageclear and quit on 127.0.0.1 from the request itself.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json;

internal static class Program
{
    private static readonly List<string[]> StageClears = new List<string[]>();

    private static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/GameServer -- <port>");
            return 1;
        }
        string prefix = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("listening on " + prefix + "api");
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            int status;
            string body;
            try
            {
                Answer(context.Request, out status, out body);
            }
            catch (Exception ex)
            {
                status = 500;
                body = Error(500, ex.Message, context.Request.Url.AbsolutePath);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + status);
            Console.Out.Flush();
        }
    }

    private static void Answer(HttpListenerRequest request, out int status, out string body)
    {
        string path = request.Url.AbsolutePath;
        string route = path.TrimEnd('/');
        if (route != "/api/login" && route != "/api/stageclear" && route != "/api/quit")
        {
            status = 404;
            body = Error(404, "Not Found", path);
            return;
        }
        int mark = request.RawUrl.IndexOf('?');
        Dictionary<string, string> query = ParseQuery(mark < 0 ? "" : request.RawUrl.Substring(mark + 1));
        string uuid;
        if (!query.TryGetValue("uuid", out uuid) || string.IsNullOrEmpty(uuid))
        {
            status = 400;
            body = Error(400, "uuid is missing", path);
            return;
        }
        status = 200;
        if (route == "/api/login")
        {
            var user = new
            {
                HighScore = 0, TopDifficulty = 0, UserId = uuid, Password = "", School = "",
                Grade = 3, Class = -1, Name = "", Number = -1, MyTeacher = ""
            };
            body = JsonConvert.SerializeObject(new object[] { "OK", user });
            return;
        }
        if (route == "/api/stageclear")
        {
            string grade, stage, level;
            query.TryGetValue("grade", out grade);
            query.TryGetValue("stage", out stage);
            query.TryGetValue("level", out level);
            StageClears.Add(new[] { uuid, grade, stage, level });
        }
        body = JsonConvert.SerializeObject(new object[] { "OK" });
    }

    // MakeUrl writes "?a=1,b=2"; '&' is accepted too, and values are URL-decoded.
    private static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string pair in query.Split(',', '&'))
        {
            int eq = pair.IndexOf('=');
            string name = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
            if (name.Length > 0 && !result.ContainsKey(name))
            {
                result[name] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }
        return result;
    }

    private static string Error(int status, string error, string path)
    {
        var json = new { timestamp = DateTime.UtcNow.ToString("o"), status = status, error = error, path = path };
        return JsonConvert.SerializeObject(json);
    }
}
