using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;
using Xunit;

namespace SeldeNo.Tests
{
    // Starts the site as start.sh does, on a copy of src/ with fresh databases and a free port.
    // The copy also gets tests/site/sessioncode.aspx, which shows the captcha's digits.
    public sealed class Site : IDisposable
    {
        public readonly string Root;
        public readonly string Url;
        readonly Process server;

        public Site()
        {
            string repo = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "SeldeNo.csproj"))) repo = Path.GetDirectoryName(repo);
            Root = Path.Combine(Path.GetTempPath(), "seldeno-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(repo, "src"), Root);
            foreach (string f in Directory.GetFiles(Path.Combine(repo, "tests", "site"))) File.Copy(f, Path.Combine(Root, Path.GetFileName(f)), true);
            foreach (string db in Directory.GetFiles(Path.Combine(Root, "App_Data"), "*.db")) File.Delete(db);

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            ProcessStartInfo start = new ProcessStartInfo("bash", new[] { Path.Combine(repo, "start.sh"), port.ToString(), Root });
            start.Environment["SKIP_BUILD"] = "1";
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            Browser b = new Browser(this);
            for (int i = 0; ; i++)
            {
                try { if (b.Get("index.aspx").Contains("</html>")) break; } catch (Exception) { if (i > 120) throw; }
                Thread.Sleep(500);
            }
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "upload" && Path.GetFileName(d) != "obj") Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        SqliteConnection Open(string db)
        {
            SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(Root, "App_Data", db + ".db") + ";Default Timeout=10");
            c.Open();
            return c;
        }

        // Inserts a row; values are given as column, value pairs. Returns its Id.
        public int Insert(string table, params object[] pairs) { return InsertInto("main", table, pairs); }

        public int InsertInto(string db, string table, params object[] pairs)
        {
            using (SqliteConnection c = Open(db))
            {
                SqliteCommand cmd = c.CreateCommand();
                List<string> cols = new List<string>();
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    cols.Add((string)pairs[i]);
                    cmd.Parameters.AddWithValue("$p" + i, pairs[i + 1]);
                }
                cmd.CommandText = "insert into " + table + " (" + string.Join(",", cols) + ") values ("
                    + string.Join(",", Enumerable.Range(0, cols.Count).Select(i => "$p" + (2 * i))) + "); select last_insert_rowid()";
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        // Reads one value; parameters are bound to $1, $2, ...
        public object Scalar(string sql, params object[] values) { return ScalarIn("main", sql, values); }

        public object ScalarIn(string db, string sql, params object[] values)
        {
            using (SqliteConnection c = Open(db))
            {
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("$" + (i + 1), values[i]);
                return cmd.ExecuteScalar();
            }
        }

        // The site's password hash: MD5, its first fifteen bytes in hex.
        public static string Hash(string password)
        {
            byte[] md5 = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(password));
            return string.Concat(md5.Take(15).Select(x => x.ToString("x2")));
        }

        public Browser Admin()
        {
            Browser b = new Browser(this);
            b.SignInAsAdmin();
            return b;
        }

        public void Config(string name, params string[] lines)
        {
            File.WriteAllText(Path.Combine(Root, "config", name), string.Join("\r\n", lines), System.Text.CodePagesEncodingProvider.Instance.GetEncoding("gb2312"));
        }

        public void Dispose()
        {
            Process.Start("kill", new[] { "-TERM", server.Id.ToString() }).WaitForExit();
            server.WaitForExit(20000);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    // A visitor with its own cookies, as a browser is.
    public sealed class Browser
    {
        readonly Site site;
        public readonly CookieContainer Cookies = new CookieContainer();
        readonly HttpClient client;
        public HttpResponseMessage Last;

        public Browser(Site site, bool followRedirects = true)
        {
            this.site = site;
            client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = followRedirects }) { BaseAddress = new Uri(site.Url) };
        }

        public string Get(string path) { return Read(client.GetAsync(path).Result); }

        public string Post(string path, params string[] pairs)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < pairs.Length; i += 2) fields.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            return Read(client.PostAsync(path, new FormUrlEncodedContent(fields)).Result);
        }

        public string Send(string path, HttpContent content) { return Read(client.PostAsync(path, content).Result); }

        // A Web Forms postback: the page's hidden fields, then the given ones.
        public string PostBack(string path, params string[] pairs) { return PostForm(path, Get(path), pairs); }

        // A postback from a page already shown (its html), as a browser posts the form it shows.
        public string PostForm(string path, string page, params string[] pairs)
        {
            List<string> all = new List<string>();
            foreach (KeyValuePair<string, string> field in HiddenFields(page))
                if (Array.IndexOf(pairs, field.Key) < 0) all.AddRange(new[] { field.Key, field.Value });
            all.AddRange(pairs);
            return Post(path, all.ToArray());
        }

        // The page's own hidden fields (__VIEWSTATE and the like), as a form posts them back.
        static IEnumerable<KeyValuePair<string, string>> HiddenFields(string page)
        {
            foreach (Match m in Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*name=\"(__[A-Z]+)\"[^>]*value=\"([^\"]*)\""))
                yield return new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value));
        }

        // The target of a link that posts back (javascript:__doPostBack), in the table row that holds the text.
        public static string EventTarget(string page, string rowText, string linkText)
        {
            foreach (string row in page.Split("<tr"))
                if (row.Contains(rowText))
                {
                    Match m = Regex.Match(row, @"__doPostBack\(&#39;([^&]+)&#39;,&#39;&#39;\)[^>]*>" + linkText + "<|__doPostBack\\('([^']+)',''\\)[^>]*>" + linkText + "<");
                    if (m.Success) return m.Groups[1].Success && m.Groups[1].Value != "" ? m.Groups[1].Value : m.Groups[2].Value;
                }
            throw new InvalidOperationException("no link " + linkText + " by " + rowText);
        }

        public void SignInAsAdmin(string name = "admin", string password = "admin888")
        {
            string code = Captcha();
            PostBack("admin/login.aspx", "TextBox1", name, "TextBox2", password, "TextBox3", code, "ToLogin.x", "2", "ToLogin.y", "2");
        }

        // The cookies that signing in sets, signed with the site's key as the site signs them.
        public void SignInAs(string member, int id = 0)
        {
            byte[] key = File.ReadAllBytes(System.IO.Path.Combine(site.Root, "App_Data", "member.key"));
            byte[] sign = System.Security.Cryptography.HMACSHA256.HashData(key, System.Text.Encoding.UTF8.GetBytes(member + "|" + id));
            Cookies.Add(new Uri(site.Url), new Cookie("NtMember", member));
            Cookies.Add(new Uri(site.Url), new Cookie("NtMemID", id.ToString()));
            Cookies.Add(new Uri(site.Url), new Cookie("NtMemSign", Convert.ToHexString(sign)));
        }

        // A postback of a form with a file input: the page's hidden fields, the file, then the given fields.
        public string Upload(string path, string fileField, string fileName, byte[] file, params string[] pairs)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in HiddenFields(Get(path)))
                content.Add(new StringContent(field.Value), field.Key);
            if (file != null) content.Add(new ByteArrayContent(file), fileField, fileName);
            for (int i = 0; i < pairs.Length; i += 2) content.Add(new StringContent(pairs[i + 1]), pairs[i]);
            return Send(path, content);
        }

        // The text of a Label control on the page.
        public static string Label(string page, string id)
        {
            Match m = Regex.Match(page, "<span id=\"" + id + "\"[^>]*>([^<]*)</span>");
            return m.Success ? m.Groups[1].Value : "";
        }

        // Loads the captcha image as a form does, and reads the digits it stored in the session.
        public string Captcha()
        {
            client.GetByteArrayAsync("checkcode.aspx").Wait();
            return Get("sessioncode.aspx").Trim();
        }

        // Each request names the page before it as its referrer, as following a link does.
        string Read(HttpResponseMessage r)
        {
            Last = r;
            client.DefaultRequestHeaders.Referrer = r.RequestMessage.RequestUri;
            return r.Content.ReadAsStringAsync().Result;
        }

        public string Path { get { return Last.RequestMessage.RequestUri.AbsolutePath; } }
    }
}
