// Stand-in for the Dropbox SDK: the OAuth 2 token flow against the stand-in server in stubs/DropboxServer.
using System;
using System.Collections.Generic;

namespace Dropbox.Api
{
    public enum OAuthResponseType
    {
        Token
    }

    public class OAuth2Response
    {
        public string AccessToken { get; set; }
        public string Uid { get; set; }
        public string State { get; set; }
    }

    public static class DropboxOAuth2Helper
    {
        /// <summary>
        /// The stand-in server's base address; the only place that names it.
        /// </summary>
        public static readonly Uri StandInServer = new Uri("http://127.0.0.1:52476/");

        public static Uri GetAuthorizeUri(OAuthResponseType responseType, string clientId, Uri redirectUri, string state)
        {
            string Query = "?response_type=" + responseType.ToString().ToLowerInvariant()
                + "&client_id=" + Uri.EscapeDataString(clientId)
                + "&redirect_uri=" + Uri.EscapeDataString(redirectUri.ToString())
                + "&state=" + Uri.EscapeDataString(state);

            // The SDK sends users to Dropbox's own sign-in page, not to a local server.
            return new Uri(StandInServer, "oauth2/authorize" + Query);
        }

        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            Dictionary<string, string> Values = new Dictionary<string, string>();
            foreach (string Pair in redirectedUri.Fragment.TrimStart('#').Split('&'))
            {
                int I = Pair.IndexOf('=');
                if (I > 0)
                {
                    Values[Pair.Substring(0, I)] = Uri.UnescapeDataString(Pair.Substring(I + 1));
                }
            }

            string Value;
            return new OAuth2Response
            {
                AccessToken = Values.TryGetValue("access_token", out Value) ? Value : null,
                Uid = Values.TryGetValue("uid", out Value) ? Value : null,
                State = Values.TryGetValue("state", out Value) ? Value : null
            };
        }
    }
}
