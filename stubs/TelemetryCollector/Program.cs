// Stand-in for the Azure (Application Insights) ingestion endpoint that the telemetry service sends to. It listens on
// 127.0.0.1 (the URL prefix is the first argument, default http://127.0.0.1:8791/), takes each POSTed batch of
// telemetry items (JSON lines, gzip or plain) and writes each item to its output: name, instrumentation key,
// user and account, then one line per property and per metric.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace TelemetryCollector
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8791/");
            listener.Start();
            Console.WriteLine("Collecting telemetry on " + string.Join(" ", listener.Prefixes));
            var json = new JavaScriptSerializer();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Stream body = context.Request.InputStream;
                if (context.Request.Headers["Content-Encoding"] == "gzip")
                {
                    body = new GZipStream(body, CompressionMode.Decompress);
                }
                string[] lines = new StreamReader(body, Encoding.UTF8).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                {
                    var item = json.Deserialize<Dictionary<string, object>>(line);
                    var tags = Get(item, "tags");
                    var data = Get(Get(item, "data"), "baseData");
                    Console.WriteLine("{0} {1} \"{2}\" iKey={3} user={4} account={5}", item["time"], item["name"], data["name"], item["iKey"],
                        tags.ContainsKey("ai.user.id") ? tags["ai.user.id"] : "", tags.ContainsKey("ai.user.accountId") ? tags["ai.user.accountId"] : "");
                    foreach (KeyValuePair<string, object> property in Get(data, "properties"))
                    {
                        Console.WriteLine("  property {0} = {1}", property.Key, property.Value);
                    }
                    foreach (KeyValuePair<string, object> metric in Get(data, "measurements"))
                    {
                        Console.WriteLine("  metric {0} = {1}", metric.Key, metric.Value);
                    }
                }
                byte[] answer = Encoding.UTF8.GetBytes("{\"itemsReceived\":" + lines.Length + ",\"itemsAccepted\":" + lines.Length + ",\"errors\":[]}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private static Dictionary<string, object> Get(IDictionary<string, object> parent, string name)
        {
            object child;
            return parent.TryGetValue(name, out child) && child is Dictionary<string, object> ? (Dictionary<string, object>)child : new Dictionary<string, object>();
        }
    }
}
