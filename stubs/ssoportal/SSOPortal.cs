// Stand-in for the single sign-on portal that SSOservice and the login page's browser talk to, which
// can't be had here. A small HTTP server on loopback, users from sso-users.json:
//   GET  /   the portal's login form: the three hidden fields (__VIEWSTATE, __EVENTVALIDATION,
//            __VIEWSTATEGENERATOR), fresh for each form, and the attribute code, provider and login fields.
//   POST /   the form back (multipart or urlencoded): with the hidden fields of a form it issued, an
//            attribute code and a provider address, 302 to <provider address>?session=<id> (relative to the
//            portal's address when RelativeRedirect is set and the provider lies under it); else 200 with
//            the form again.
//   GET  <provider path>?session=<id>   the sign-in form (user name, password).
//   POST <provider path>   session, user name and password of a known user: the attribute page, one
//            "|"-separated segment per attribute ("<label>((Name=>value", each label as wide as the
//            program's user service expects); else the sign-in form again.
// (No System.Web here: under Mono it takes over the test host's configuration.)
// Run: mono SSOPortal.StandIn.exe [port] [users file]   (default http://127.0.0.1:5082/, provider path /oi)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SSOPortalStandIn
{
    public class PortalUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Role { get; set; }
        public string Name { get; set; }
        public string Organisation { get; set; }
        public string EngineerRelation { get; set; }
        public string PartyId { get; set; }
    }

    public sealed class SSOPortal : IDisposable
    {
        private static readonly string[] HiddenFields = { "__VIEWSTATE", "__EVENTVALIDATION", "__VIEWSTATEGENERATOR" };

        // Attribute, width of the text before its value, and the value.
        private static readonly (string Name, int Width, Func<PortalUser, string> Value)[] Attributes =
        {
            ("Username", 35, u => u.Username),
            ("RoleName", 50, u => u.Role),
            ("Person_Name", 32, u => u.Name),
            ("Organisation_Name", 34, u => u.Organisation),
            ("ENGINEER_RELATION_CODE", 53, u => u.EngineerRelation),
            ("PARTY_RELATION_ID", 50, u => u.PartyId),
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> issuedForms = new HashSet<string>();
        private readonly HashSet<string> sessions = new HashSet<string>();

        public SSOPortal(string usersFile, int port = 0)
        {
            Users = JsonConvert.DeserializeObject<List<PortalUser>>(File.ReadAllText(usersFile));
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        public List<PortalUser> Users { get; }

        public string BaseUrl { get; }

        /// <summary>The identity provider's address, to be given as the portal's provider.</summary>
        public string ProviderUrl => BaseUrl + "oi";

        /// <summary>Answers the login post with a Location relative to the portal's address.</summary>
        public bool RelativeRedirect { get; set; }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5082;
            var usersFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sso-users.json");
            using (var portal = new SSOPortal(usersFile, port))
            {
                Console.WriteLine($"Sign-in portal stand-in at {portal.BaseUrl}, provider {portal.ProviderUrl} (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                var response = context.Response;
                try
                {
                    lock (issuedForms)
                        Handle(context.Request, response);
                }
                catch (Exception ex)
                {
                    Reply(response, 500, WebUtility.HtmlEncode(ex.Message));
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var form = request.HttpMethod == "POST" ? ReadForm(request) : new NameValueCollection();
            var session = request.QueryString["session"] ?? form["session"];
            if (request.Url.AbsolutePath == "/")
            {
                if (request.HttpMethod == "POST" && issuedForms.Remove(form["__VIEWSTATE"] ?? "")
                    && !string.IsNullOrEmpty(form["txtAttributeCode"]) && Uri.TryCreate(form["txtProviderUrl"], UriKind.Absolute, out var provider))
                {
                    session = Guid.NewGuid().ToString("N");
                    sessions.Add(session);
                    var location = $"{provider}?session={session}";
                    response.Redirect(RelativeRedirect && location.StartsWith(BaseUrl) ? location.Substring(BaseUrl.Length) : location);
                    response.StatusCode = 302;
                    response.Close();
                    return;
                }
                var viewState = Guid.NewGuid().ToString("N");
                issuedForms.Add(viewState);
                Reply(response, 200, "<form method=\"post\">" +
                    string.Concat(HiddenFields.Select(f => $"<input type=\"hidden\" name=\"{f}\" value=\"{(f == "__VIEWSTATE" ? viewState : Guid.NewGuid().ToString("N"))}\" />")) +
                    "<input name=\"txtAttributeCode\" /><input name=\"txtProviderUrl\" /><input type=\"submit\" name=\"btnLogin\" value=\"Login\" /></form>");
            }
            else if (session == null || !sessions.Contains(session))
            {
                Reply(response, 404, "No such sign-in session.");
            }
            else
            {
                var user = Users.FirstOrDefault(u => u.Username == form["username"] && u.Password == form["password"]);
                if (request.HttpMethod == "POST" && user != null)
                {
                    sessions.Remove(session);
                    Reply(response, 200, "<pre>Signed in|" +
                        string.Concat(Attributes.Select(a => Label(a.Name, a.Width - a.Name.Length - 4) + $"(({a.Name}=>{a.Value(user)}|")) +
                        "</pre>");
                }
                else
                {
                    Reply(response, 200, $"<form method=\"post\"><input type=\"hidden\" name=\"session\" value=\"{session}\" />" +
                        "<input name=\"username\" /><input type=\"password\" name=\"password\" /><input type=\"submit\" value=\"Sign in\" /></form>");
                }
            }
        }

        private static string Label(string name, int width) => name.Replace('_', ' ').PadRight(width).Substring(0, width);

        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = new NameValueCollection();
            var boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            if (boundary.Length == 0)
            {
                foreach (var pair in body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                    form[WebUtility.UrlDecode(pair[0])] = WebUtility.UrlDecode(pair[1]);
                return form;
            }

            foreach (var part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = Regex.Match(part, "name=\"?([^\";\r\n]+)");
                if (split >= 0 && name.Success)
                    form[name.Groups[1].Value] = part.Substring(split + 4).TrimEnd('\r', '\n');
            }
            return form;
        }

        private static void Reply(HttpListenerResponse response, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes($"<html><body>{body}</body></html>");
            response.StatusCode = status;
            response.ContentType = "text/html; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
