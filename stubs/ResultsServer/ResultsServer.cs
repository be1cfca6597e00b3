// Stands in for the game's online leaderboard server: a loopback HTTP server answering exactly the
// requests of OnlineResultsConnection. Results live in memory and, when a file is named, in that XML file.
// Usage: ResultsServer [port=8765] [file]
//   GET  /results?track=T&car=C&count=N&page=P  page P (from 0, N a page) of track T + car C, best to worst
//   GET  /results?id=I&count=N                  the page holding result I, for I's track and car
//     -> <results page="P"><result id="" rank="" name="" time="ms" car="" added="yyyy-MM-dd HH:mm:ss"/>...</results>
//   POST /results  body <result track="" car="" name="" time=""><sector id="" time=""/>...</result>
//     -> <sent status="0" id="new id"/>
//   GET  /sectors?track=T&car=C  -> <sectors><sector id="" best="ms"/>...</sectors> (sector times >= 0 only)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

class ResultsServer
{
    static XElement store = new XElement("store");
    static string file;

    static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8765";
        file = args.Length > 1 ? args[1] : null;
        if (file != null && File.Exists(file)) {
            store = XElement.Load(file);
        }
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        Console.WriteLine("Leaderboard stand-in listening on http://localhost:" + port + "/");
        while (true) {
            HttpListenerContext context = listener.GetContext();
            int status = 200;
            XElement reply;
            try {
                reply = Handle(context.Request);
            } catch (Exception ex) {
                status = 400;
                reply = new XElement("error", ex.Message);
            }
            if (reply == null) {
                status = 404;
                reply = new XElement("error", "unknown request");
            }
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static XElement Handle(HttpListenerRequest request)
    {
        var q = request.QueryString;
        string path = request.Url.AbsolutePath;
        if (path == "/results" && request.HttpMethod == "POST") {
            XElement sent = XElement.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            int id = store.Elements("result").Select(r => (int)r.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
            XElement result = new XElement("result", new XAttribute("id", id),
                new XAttribute("track", (int)sent.Attribute("track")), new XAttribute("car", (int)sent.Attribute("car")),
                new XAttribute("name", (string)sent.Attribute("name")), new XAttribute("time", (int)sent.Attribute("time")),
                new XAttribute("added", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                sent.Elements("sector").Select(s => new XElement("sector", new XAttribute("id", (int)s.Attribute("id")),
                    new XAttribute("time", (int)s.Attribute("time")))));
            store.Add(result);
            if (file != null) {
                store.Save(file);
            }
            return new XElement("sent", new XAttribute("status", 0), new XAttribute("id", id));
        }
        if (path == "/results" && q["id"] != null) {
            int count = int.Parse(q["count"]);
            XElement wanted = store.Elements("result").FirstOrDefault(r => (int)r.Attribute("id") == int.Parse(q["id"]));
            if (wanted == null) {
                return new XElement("results", new XAttribute("page", 0));
            }
            List<XElement> ranked = Ranked((int)wanted.Attribute("track"), (int)wanted.Attribute("car"));
            return Page(ranked, ranked.IndexOf(wanted) / count, count);
        }
        if (path == "/results") {
            return Page(Ranked(int.Parse(q["track"]), int.Parse(q["car"])), int.Parse(q["page"]), int.Parse(q["count"]));
        }
        if (path == "/sectors") {
            var times = Ranked(int.Parse(q["track"]), int.Parse(q["car"])).SelectMany(r => r.Elements("sector"))
                .Where(s => (int)s.Attribute("time") >= 0);
            return new XElement("sectors", times.GroupBy(s => (int)s.Attribute("id")).OrderBy(g => g.Key)
                .Select(g => new XElement("sector", new XAttribute("id", g.Key), new XAttribute("best", g.Min(s => (int)s.Attribute("time"))))));
        }
        return null;
    }

    // A track and car's results best to worst; equal times keep the order they were sent in.
    static List<XElement> Ranked(int track, int car)
    {
        return store.Elements("result").Where(r => (int)r.Attribute("track") == track && (int)r.Attribute("car") == car)
            .OrderBy(r => (int)r.Attribute("time")).ThenBy(r => (int)r.Attribute("id")).ToList();
    }

    static XElement Page(List<XElement> ranked, int page, int count)
    {
        return new XElement("results", new XAttribute("page", page),
            ranked.Skip(page * count).Take(count).Select(r => new XElement("result", new XAttribute("id", r.Attribute("id").Value),
                new XAttribute("rank", ranked.IndexOf(r) + 1), new XAttribute("name", r.Attribute("name").Value),
                new XAttribute("time", r.Attribute("time").Value), new XAttribute("car", r.Attribute("car").Value),
                new XAttribute("added", r.Attribute("added").Value))));
    }
}
