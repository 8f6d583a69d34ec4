// Stand-in for the maker's server, which is not to be had: a small HTTP service on 127.0.0.1
// answering the program's heartbeat (/beat), IP area (/ip), QQ nickname (/qq?nk=), SMS code
// (/sms.aspx) and any other page with a tiny HTML page.
// Usage: SyriNixService <port> <mysql connection string> <data dir> <outbox file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;

namespace SyriNixService
{
    internal static class Program
    {
        private static string baseUrl;
        private static string connStr;
        private static string dataDir;
        private static string outbox;

        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SyriNixService <port> <mysql connection string> <data dir> <outbox file>");
                return 2;
            }
            baseUrl = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            connStr = args[1];
            dataDir = args[2];
            outbox = args[3];

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("SyriNixService listening on " + baseUrl);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Handle(ctx.Request, ctx.Response);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ctx.Request.Url + ": " + ex.Message);
                    try
                    {
                        Send(ctx.Response, 500, "text/plain", "error");
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    try { ctx.Response.Close(); } catch (Exception) { }
                }
            }
        }

        private static void Handle(HttpListenerRequest req, HttpListenerResponse res)
        {
            switch (req.Url.AbsolutePath)
            {
                case "/beat":
                    Send(res, 200, "application/json", Beat());
                    break;
                case "/ip":
                    IPAddress ip = req.RemoteEndPoint.Address;
                    if (ip.IsIPv4MappedToIPv6)
                    {
                        ip = ip.MapToIPv4();
                    }
                    Send(res, 200, "text/plain", ip + "|" + Area(ip));
                    break;
                case "/qq":
                    string nk = req.QueryString["nk"] ?? "";
                    string nick = "";
                    foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "qq.txt"), Encoding.UTF8))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length >= 2 && parts[0].Trim() == nk.Trim())
                        {
                            nick = parts[1].Trim();
                            break;
                        }
                    }
                    Send(res, 200, "text/plain", nick);
                    break;
                case "/sms.aspx":
                    string phone = req.QueryString["phone"] ?? "";
                    if (Regex.IsMatch(phone, @"^[0-9]{11}$"))
                    {
                        File.AppendAllText(outbox, phone + " " + req.QueryString["code"] + "\n");
                        Send(res, 200, "text/plain", "ok");
                    }
                    else
                    {
                        Send(res, 200, "text/plain", "error");
                    }
                    break;
                default:
                    string path = WebUtility.HtmlEncode(req.Url.AbsolutePath);
                    Send(res, 200, "text/html", "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + path
                        + "</title></head><body><p>SyriNix stand-in service: " + path + "</p></body></html>");
                    break;
            }
        }

        // The heartbeat: "ex":1 only when the database answered the chart query.
        private static string Beat()
        {
            int ex = 0;
            List<string> charts = new List<string>();
            try
            {
                using (MySqlConnection conn = new MySqlConnection(connStr))
                {
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand("SELECT name, MyCharts FROM (SELECT name, MyCharts FROM data_auto"
                        + " UNION ALL SELECT name, MyCharts FROM data_actu) t"
                        + " ORDER BY CAST(t.MyCharts AS DECIMAL(20,2)) DESC LIMIT 20", conn);
                    using (MySqlDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            charts.Add(r[0] + ">" + r[1]);
                        }
                    }
                }
                ex = 1;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("beat: " + e.Message);
                charts.Clear();
            }
            List<string> ads = new List<string>();
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "adlog.txt"), Encoding.UTF8))
            {
                if (line.Trim().Length > 0 && !line.StartsWith("#"))
                {
                    ads.Add(line.TrimEnd('\r'));
                }
            }
            return "{\"ex\":" + ex
                + ",\"s1\":" + Json(baseUrl)
                + ",\"s2\":" + Json(connStr)
                + ",\"s3\":" + Json(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString())
                + ",\"s4\":" + Json(string.Join("|", charts))
                + ",\"s5\":" + Json(string.Join("&", ads)) + "}";
        }

        private static string Area(IPAddress ip)
        {
            if (IPAddress.IsLoopback(ip))
            {
                return "本机";
            }
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                byte[] b = ip.GetAddressBytes();
                if (b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168))
                {
                    return "局域网";
                }
            }
            return "外网";
        }

        private static string Json(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 0x20)
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }

        private static void Send(HttpListenerResponse res, int status, string type, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            res.StatusCode = status;
            res.ContentType = type + "; charset=utf-8";
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
        }
    }
}
