// Stand-in for the office web system that DalroBex shows and calls: a small site on this machine
// (HttpListener, http://localhost/, port 80), the address of the shipped sysconfig files. Each page is
// computed from its request; uploads and the media list are kept in a data folder, and the listings
// come from listings.txt beside the site. Run as `mono Site.exe [--version X] [--data DIR]`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Site
{
    public class OfficeSite : IDisposable
    {
        public const string ClientVersion = "1.0.0";
        private const string SessionCookie = "ASP.NET_SessionId";
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> sessions = new HashSet<string>();
        private readonly string dataDir;

        /// <summary>The latest client version, which the update check asks for.</summary>
        public string Version { get; set; }

        public OfficeSite(string dataDir, string version)
        {
            this.dataDir = dataDir;
            Version = version;
            Directory.CreateDirectory(Path.Combine(dataDir, "media"));
            listener.Prefixes.Add("http://localhost:80/");
        }

        public static void Main(string[] args)
        {
            string version = ClientVersion;
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--version") version = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
            }
            new OfficeSite(data, version).Start();
            Console.WriteLine("http://localhost/ (data: " + data + ", latest client: " + version + ")");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(delegate ()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    new Thread(delegate () { Serve(context); }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Dictionary<string, string> query = ParseQuery(request.Url.Query);
            string path = request.Url.AbsolutePath.ToLower();
            string contentType = "text/html; charset=utf-8";
            byte[] body;
            try
            {
                switch (path)
                {
                    case "/denglu.aspx":
                        body = Page("易房大师登陆", "<p>用户名 <input id=\"user\" name=\"user\" value=\"\"/></p><p>公司编号 <input id=\"companyid\" name=\"companyid\" value=\"\"/></p>"
                            + "<input id=\"ss\" type=\"hidden\" value=\"" + Guid.NewGuid().ToString("N") + "\"/><input id=\"key\" type=\"hidden\" name=\"key\" value=\"\"/>");
                        break;
                    case "/index.aspx":
                        body = Index(context, Get(query, "user"), Get(query, "companyid"));
                        break;
                    case "/ad.html":
                        body = Page("易房大师", "<p>易房大师：房源、客源、视频一站管理。</p>");
                        break;
                    case "/getupdatenumber.aspx":
                        contentType = "text/plain; charset=utf-8";
                        body = Encoding.UTF8.GetBytes(Version);
                        break;
                    case "/upmedia.aspx":
                        contentType = "text/plain; charset=utf-8";
                        body = Upload(context);
                        break;
                    case "/showmedia.aspx":
                        body = ShowMedia(Get(query, "guid"));
                        break;
                    case "/fyimage.aspx":
                        body = FyImage(Get(query, "guid"));
                        break;
                    case "/backup.aspx":
                        contentType = "application/vnd.ms-excel; charset=utf-8";
                        body = BackUp(query);
                        break;
                    case "/tools/calculator.html":
                        body = Page("计算工具", "<p>房贷计算：贷款金额 <input id=\"amount\"/> 年限 <input id=\"years\"/> 利率 <input id=\"rate\"/></p>");
                        break;
                    case "/tools/huxingtu.html":
                        body = Page("户型图", "<p>户型图绘制：墙体、门窗、家具，拖放到画布上。</p>");
                        break;
                    default:
                        string file = Path.Combine(dataDir, "media", Path.GetFileName(request.Url.AbsolutePath));
                        if (path.StartsWith("/media/") && File.Exists(file))
                        {
                            contentType = "application/octet-stream";
                            body = File.ReadAllBytes(file);
                        }
                        else
                        {
                            context.Response.StatusCode = 404;
                            body = Page("404", "找不到 " + WebUtility.HtmlEncode(request.Url.AbsolutePath));
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            context.Response.KeepAlive = false;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static byte[] Page(string title, string body)
        {
            return Encoding.UTF8.GetBytes("<html><head><meta charset=\"utf-8\"/><title>" + title + "</title></head><body>" + body + "</body></html>");
        }

        private static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                {
                    values[Uri.UnescapeDataString(pair.Substring(0, i).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
                }
            }
            return values;
        }

        /// <summary>The home page of a signed-in user, with the session cookie an upload must carry.</summary>
        private byte[] Index(HttpListenerContext context, string user, string companyid)
        {
            string session = Guid.NewGuid().ToString("N");
            lock (sessions)
            {
                sessions.Add(session);
            }
            context.Response.Headers.Add("Set-Cookie", SessionCookie + "=" + session + "; path=/");
            string u = WebUtility.HtmlEncode(user), c = WebUtility.HtmlEncode(companyid);
            return Page("首页", "<h1>" + u + "</h1><h2>经纪人/" + c + "[总店]</h2><input id=\"lid\" type=\"hidden\" value=\"" + u + "," + c + "\"/>"
                + "<div id=\"uploadMediaCookies\" style=\"display:none\">" + SessionCookie + "=" + session + "</div><p>房源管理 客源管理 视频 备份</p>");
        }

        /// <summary>A multipart upload from a signed-in session; the file name is "saved name|fyguid".</summary>
        private byte[] Upload(HttpListenerContext context)
        {
            string cookie = context.Request.Headers["Cookie"] ?? "";
            bool signedIn;
            lock (sessions)
            {
                signedIn = sessions.Contains(cookie.Replace(SessionCookie + "=", "").Split(';')[0].Trim());
            }
            if (!signedIn)
            {
                context.Response.StatusCode = 403;
                return Encoding.UTF8.GetBytes("未登录");
            }
            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                data = ms.ToArray();
            }
            string type = context.Request.ContentType;
            byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
            int headerEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            string header = Encoding.UTF8.GetString(data, 0, headerEnd);
            int nameAt = header.IndexOf("filename=\"") + 10;
            string[] name = header.Substring(nameAt, header.IndexOf('"', nameAt) - nameAt).Split('|');
            string saved = Path.GetFileName(name[0]);
            int end = IndexOf(data, boundary, headerEnd);
            using (FileStream fs = File.Create(Path.Combine(dataDir, "media", saved)))
            {
                fs.Write(data, headerEnd, end - headerEnd);
            }
            lock (sessions)
            {
                File.AppendAllText(Path.Combine(dataDir, "media.txt"), (name.Length > 1 ? name[1] : "") + "\t" + saved + "\n");
            }
            return Encoding.UTF8.GetBytes(saved);
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            throw new InvalidDataException("malformed multipart body");
        }

        private byte[] ShowMedia(string fyguid)
        {
            StringBuilder list = new StringBuilder();
            string index = Path.Combine(dataDir, "media.txt");
            foreach (string line in File.Exists(index) ? File.ReadAllLines(index) : new string[0])
            {
                string[] parts = line.Split('\t');
                if (parts[0] == fyguid)
                {
                    list.Append("<p><a href=\"/media/" + parts[1] + "\">" + parts[1] + "</a></p>");
                }
            }
            return Page("房源视频", "<p>房源 " + WebUtility.HtmlEncode(fyguid) + " 的视频：</p>" + (list.Length > 0 ? list.ToString() : "<p>暂无视频</p>"));
        }

        private static List<string[]> Listings()
        {
            List<string[]> rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "listings.txt"), Encoding.UTF8))
            {
                if (line.Length > 0) rows.Add(line.Split('\t'));
            }
            return rows;
        }

        private static byte[] FyImage(string guid)
        {
            foreach (string[] row in Listings())
            {
                if (row[0] == guid)
                {
                    string images = "";
                    foreach (string image in row[6].Split(';'))
                    {
                        images += "<p><img src=\"/images/" + image + "\" alt=\"" + image + "\"/>" + image + "</p>";
                    }
                    return Page("房源图片", "<p>" + row[2] + " " + row[3] + " " + row[4] + "平米</p>" + images);
                }
            }
            return Page("房源图片", "<p>没有这个房源</p>");
        }

        /// <summary>
        /// Page pageindex (10 rows, under the header) of the listings whose columns named in the query
        /// contain the values given; an empty body past the last page.
        /// </summary>
        private static byte[] BackUp(Dictionary<string, string> query)
        {
            List<string[]> rows = Listings();
            string[] header = rows[0];
            List<string> matches = new List<string>();
            for (int r = 1; r < rows.Count; r++)
            {
                bool match = true;
                for (int c = 0; c < header.Length; c++)
                {
                    string value;
                    if (query.TryGetValue(header[c], out value) && !rows[r][c].Contains(value)) match = false;
                }
                if (match) matches.Add(string.Join("\t", rows[r]));
            }
            int page = int.Parse(Get(query, "pageindex"));
            if (page < 1 || (page - 1) * 10 >= matches.Count)
            {
                return new byte[0];
            }
            List<string> sheet = matches.GetRange((page - 1) * 10, Math.Min(10, matches.Count - (page - 1) * 10));
            sheet.Insert(0, string.Join("\t", header));
            return Encoding.UTF8.GetBytes(string.Join("\r\n", sheet) + "\r\n");
        }
    }
}
