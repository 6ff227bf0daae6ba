// Stand-in for the dongle token service that BluetoothService.GetAccessTokenAsync asks for a dongle's
// 32-byte authorisation permission. A small HTTP server on loopback: a POST with the Bearer token
// it was given and the form field "address" is answered with the permission for that address,
// 64 hex characters (HMAC-SHA256 of the address under the service's key); a wrong token gets 401.
// Run by hand: TokenService.StandIn.exe PORT TOKEN KEY, then set the program's TokenServiceAddress
// to http://127.0.0.1:PORT/api/token.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace TokenServiceStandIn
{
    public sealed class TokenService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string token;
        private readonly byte[] key;

        public TokenService(int port, string token, string key)
        {
            this.token = token;
            this.key = Encoding.UTF8.GetBytes(key);
            Address = $"http://127.0.0.1:{port}/api/token";
            listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
            listener.Start();
            Task.Run(Serve);
        }

        public string Address { get; }

        public string PermissionFor(string address)
        {
            using (var hmac = new HMACSHA256(key))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(address))).Replace("-", "");
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                var request = context.Request;
                var response = context.Response;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                // The form is read without System.Web: under Mono, System.Web swaps the process's
                // configuration for its own, and the host's appSettings are gone.
                var address = body.Split('&').Select(p => p.Split('=')).Where(p => p[0] == "address" && p.Length == 2)
                    .Select(p => WebUtility.UrlDecode(p[1])).FirstOrDefault();
                if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/api/token")
                    response.StatusCode = 404;
                else if (request.Headers["Authorization"] != "Bearer " + token)
                    response.StatusCode = 401;
                else if (string.IsNullOrEmpty(address))
                    response.StatusCode = 400;
                else
                {
                    var bytes = Encoding.UTF8.GetBytes(PermissionFor(address));
                    response.ContentType = "text/plain";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using (var service = new TokenService(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine($"Token service stand-in at {service.Address}; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
