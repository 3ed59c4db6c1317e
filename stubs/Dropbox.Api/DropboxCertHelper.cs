// Stand-in for the Dropbox SDK.
namespace Dropbox.Api
{
    public static class DropboxCertHelper
    {
        /// <summary>
        /// The stand-in server speaks plain HTTP on loopback, so there is no certificate to pin.
        /// </summary>
        public static void InitializeCertPinning()
        {
        }
    }
}
