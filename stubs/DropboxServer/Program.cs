// Stand-in for Dropbox's sign-in page and API, serving one account on the base address that the
// Dropbox.Api stand-in names. Usage: DropboxServer.exe UID ACCOUNT_ID
// Prints each access token that it issues on a line of its own.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Dropbox.Api;
using Newtonsoft.Json;

namespace DropboxServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string Uid = args[0];
            string AccountId = args[1];
            HashSet<string> Tokens = new HashSet<string>();

            HttpListener Http = new HttpListener();
            Http.Prefixes.Add(DropboxOAuth2Helper.StandInServer.ToString());
            Http.Start();

            while (true)
            {
                HttpListenerContext Context = Http.GetContext();
                HttpListenerRequest Request = Context.Request;
                HttpListenerResponse Response = Context.Response;

                if (Request.HttpMethod == "GET" && Request.Url.AbsolutePath == "/oauth2/authorize")
                {
                    string RedirectUri = Request.QueryString["redirect_uri"];
                    // Neither client_id nor the redirect address is checked; Dropbox rejects
                    // unknown app keys and redirects only to addresses registered for the app.
                    if (Request.QueryString["response_type"] != "token" || string.IsNullOrEmpty(RedirectUri))
                    {
                        Response.StatusCode = 400;
                    }
                    else
                    {
                        // The one account signs in at once: there is no form.
                        byte[] Bytes = new byte[32];
                        using (RandomNumberGenerator Random = RandomNumberGenerator.Create())
                        {
                            Random.GetBytes(Bytes);
                        }

                        string Token = BitConverter.ToString(Bytes).Replace("-", "").ToLowerInvariant();
                        Tokens.Add(Token);
                        Console.WriteLine(Token);

                        Response.Redirect(RedirectUri + "#access_token=" + Token + "&token_type=bearer"
                            + "&uid=" + Uri.EscapeDataString(Uid)
                            + "&account_id=" + Uri.EscapeDataString(AccountId)
                            + "&state=" + Uri.EscapeDataString(Request.QueryString["state"] ?? ""));
                    }
                }
                else if (Request.HttpMethod == "POST" && Request.Url.AbsolutePath == "/2/users/get_current_account")
                {
                    string Authorization = Request.Headers["Authorization"] ?? "";
                    if (!Authorization.StartsWith("Bearer ") || !Tokens.Contains(Authorization.Substring(7)))
                    {
                        Response.StatusCode = 401;
                    }
                    else
                    {
                        // Only account_id is returned, while Dropbox's get_current_account answer
                        // also carries the name, email and other account fields.
                        byte[] Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new Dictionary<string, string> { { "account_id", AccountId } }));
                        Response.ContentType = "application/json";
                        Response.OutputStream.Write(Body, 0, Body.Length);
                    }
                }
                else
                {
                    Response.StatusCode = 404;
                }

                Response.Close();
            }
        }
    }
}
