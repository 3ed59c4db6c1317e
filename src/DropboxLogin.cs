using System;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Users;

namespace TaldeTia
{
    public class DropboxLogin
    {
        private string _ApiKey;
        private int _LoopbackPort = 52475;
        private string LoopbackHost;
        private Uri RedirectUri;
        private Uri JSRedirectUri;
        private string _AccessToken;
        private string _UserId;
        private string _AccountId;

        public string ApiKey
        {
            get { return _ApiKey; }
            set { _ApiKey = value; }
        }

        public int LoopbackPort
        {
            get { return _LoopbackPort; }
            set { _LoopbackPort = value; }
        }

        public bool Login()
        {
            DropboxCertHelper.InitializeCertPinning();

            // The listener prefix and both redirect paths share this host and port, so
            // LoopbackPort must be set before Login.
            LoopbackHost = "http://127.0.0.1:" + LoopbackPort.ToString() + "/";
            RedirectUri = new Uri(LoopbackHost + "authorize");
            JSRedirectUri = new Uri(LoopbackHost + "token");

            // Run executes on the thread pool while this thread blocks; an exception escaping Run,
            // such as a failed account lookup, surfaces here as an AggregateException and makes
            // Login fail.
            Task<int> t = Task.Run(() => Run());
            try
            {
                t.Wait();
            }
            catch (AggregateException)
            {
                return false;
            }

            // Run returns 0 once the token is obtained and the account lookup completes, and 1
            // when no token was obtained.
            return (t.Result == 0);
        }

        public string AccessToken
        {
            get { return _AccessToken; }
            set { _AccessToken = value; }
        }

        public string UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }


        public string AccountId
        {
            get { return _AccountId; }
            set { _AccountId = value; }
        }

        private async Task<int> Run()
        {
            DropboxCertHelper.InitializeCertPinning();

            // Local Redirect
            this.AccessToken = await this.GetAccessToken();
            // Empty when sign-in failed, the state did not match, or any step of the flow threw.
            if (string.IsNullOrEmpty(this.AccessToken))
            {
                return 1;
            }

            // ReadWriteTimeout caps each read or write at 10 s; Timeout caps a whole request at 20
            // minutes.
            var httpClient = new System.Net.Http.HttpClient(new System.Net.Http.WebRequestHandler { ReadWriteTimeout = 10 * 1000 })
            {
                // Specify request level timeout which decides maximum time that can be spent on
                // download/upload files.
                Timeout = TimeSpan.FromMinutes(20)
            };

            var config = new DropboxClientConfig("SimpleTestApp")
            {
                HttpClient = httpClient
            };

            DropboxClient client = new DropboxClient(this.AccessToken, config);

            await this.RunUserTests(client);

            return 0;
        }

        private async Task<string> GetAccessToken()
        {
            string accessToken = null;
            if (string.IsNullOrEmpty(accessToken))
            {
                System.Net.HttpListener http = null;
                try
                {
                    // Point user's browser to the Dropbox auth path.
                    // Dropbox will redirect user's browser to our desired
                    // local host's port, where we can pick up query parameters
                    // for subsequent REST calls to Dropbox's OAuth 2 API.
                    // Inject anti-CSRF via state parameter.
                    string state = Guid.NewGuid().ToString("N");
                    // The token response type returns the token in the URL fragment, which the
                    // browser never sends to a server; the two handlers below exist to relay that
                    // fragment back as a query string.
                    Uri authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(
                        OAuthResponseType.Token,
                        this.ApiKey,
                        redirectUri: this.RedirectUri,
                        state: state);

                    // The listener is started before the browser opens so the redirect cannot
                    // arrive while nothing is listening on the port.
                    http = new System.Net.HttpListener();
                    http.Prefixes.Add(this.LoopbackHost);
                    http.Start();

                    System.Diagnostics.Process.Start(authorizeUri.ToString());

                    // Handle OAuth redirect and send URL fragment to local server using JS.
                    await HandleOAuth2Redirect(http);

                    // Handle redirect from JS and process OAuth response.
                    OAuth2Response result = await this.HandleJSRedirect(http);

                    // A different state means this reply does not belong to the request just sent,
                    // so no token is returned.
                    if (result.State != state)
                    {
                        // The state in the response doesn't match the state in the request.
                        return null;
                    }

                    accessToken = result.AccessToken;
                    this.UserId = result.Uid;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    // Frees the loopback port whether the sign-in succeeded or not.
                    http?.Close();
                }
            }

            return accessToken;
        }

        private async Task HandleOAuth2Redirect(System.Net.HttpListener http)
        {
            var context = await http.GetContextAsync();

            // We only care about request to RedirectUri endpoint.
            while (context.Request.Url.AbsolutePath != this.RedirectUri.AbsolutePath)
            {
                context = await http.GetContextAsync();
            }

            context.Response.ContentType = "text/html";

            // Respond with a page which runs JS and sends URL fragment as query string
            // to JSRedirectUri.
            using (var file = new System.IO.StreamWriter(context.Response.OutputStream))
            {
                file.WriteLine(@"
<html>
<script type=""text/javascript"">
    function redirect() {
        // Append fragment as query string so that server can receive it.
        document.location.href = ""/token?url_with_fragment="" + encodeURIComponent(document.location.href);
    }
</script>
<body onload=""redirect()""/>
</html>
                ");
            }

            // Closing the stream ends the response, letting the browser load the page and run its
            // script.
            context.Response.OutputStream.Close();
        }

        private async Task<OAuth2Response> HandleJSRedirect(System.Net.HttpListener http)
        {
            var context = await http.GetContextAsync();

            // We only care about request to JSRedirectUri endpoint.
            while (context.Request.Url.AbsolutePath != this.JSRedirectUri.AbsolutePath)
            {
                context = await http.GetContextAsync();
            }

            // The value is the whole redirect URL with its fragment, from which ParseTokenFragment
            // reads the token, uid and state.
            var url = new Uri(context.Request.QueryString["url_with_fragment"]);
            var result = DropboxOAuth2Helper.ParseTokenFragment(url);

            // Let the user know they can close the browser.
            using (var file = new System.IO.StreamWriter(context.Response.OutputStream))
            {
                file.WriteLine(@"
<html>
<body>
You are now logged in to Dropbox so you can close this broswer window
<body/>
</html>
                ");
            }

            context.Response.OutputStream.Close();

            return result;
        }

        private async Task RunUserTests(DropboxClient client)
        {
            await GetCurrentAccount(client);
        }

        private async Task GetCurrentAccount(DropboxClient client)
        {
            FullAccount account = await client.Users.GetCurrentAccountAsync();
            // Keeps the second ':'-separated segment, e.g. "x:abc" gives "abc"; an id without ':'
            // throws IndexOutOfRangeException.
            AccountId = account.AccountId.Split(':')[1];
        }
    }
}
