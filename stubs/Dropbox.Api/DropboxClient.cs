// Stand-in for the Dropbox SDK: the API client, calling the stand-in server in stubs/DropboxServer.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dropbox.Api.Users;
using Newtonsoft.Json;

namespace Dropbox.Api
{
    public class DropboxClientConfig
    {
        public DropboxClientConfig(string userAgent)
        {
            UserAgent = userAgent;
        }

        public string UserAgent { get; private set; }

        public HttpClient HttpClient { get; set; }
    }

    public class DropboxClient
    {
        public DropboxClient(string oauth2AccessToken, DropboxClientConfig config)
        {
            Users = new UsersRoutes(oauth2AccessToken, config);
        }

        public UsersRoutes Users { get; private set; }
    }
}

namespace Dropbox.Api.Users
{
    public class FullAccount
    {
        [JsonProperty("account_id")]
        public string AccountId { get; set; }
    }

    public class UsersRoutes
    {
        private readonly string _AccessToken;
        private readonly DropboxClientConfig _Config;

        internal UsersRoutes(string AccessToken, DropboxClientConfig Config)
        {
            _AccessToken = AccessToken;
            _Config = Config;
        }

        public async Task<FullAccount> GetCurrentAccountAsync()
        {
            var Request = new HttpRequestMessage(HttpMethod.Post, new System.Uri(DropboxOAuth2Helper.StandInServer, "2/users/get_current_account"));
            Request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _AccessToken);
            Request.Headers.UserAgent.ParseAdd(_Config.UserAgent);
            Request.Content = new StringContent("null", System.Text.Encoding.UTF8, "application/json");

            // The HttpClient must be set on the config here; the Dropbox SDK makes its own client
            // when it is null.
            using (HttpResponseMessage Response = await _Config.HttpClient.SendAsync(Request))
            {
                // A refused token surfaces here as HttpRequestException, where the SDK raises its
                // own AuthException.
                Response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<FullAccount>(await Response.Content.ReadAsStringAsync());
            }
        }
    }
}
