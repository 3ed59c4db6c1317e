/*
 * Signs in to Dropbox with the first two non-switch arguments as the app key and the output path.
 * It then writes the access token, user id and account id to that file, one per line.
 */
using System;
using System.IO;
using System.Text;

namespace TaldeTia
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] Args = CommandLine.GetParameterArray();
            // With fewer than two parameters the program exits quietly and writes no file.
            if (Args.Length < 2)
            {
                return;
            }

            DropboxLogin loginDropbox = new DropboxLogin();

            loginDropbox.ApiKey = Args[0];
            string OutputTextFile = Args[1];

            // A failed sign-in also leaves no file.
            if (!loginDropbox.Login())
            {
                return;
            }

            try
            {
                SaveText(OutputTextFile, loginDropbox.AccessToken + Environment.NewLine + loginDropbox.UserId + Environment.NewLine + loginDropbox.AccountId);
            }
            catch (Exception ex)
            {
                // Tries the same path again, replacing the contents with the error message.
                SaveText(OutputTextFile, "Error:" + Environment.NewLine + ex.Message);
            }
        }

        public static void SaveText(string FileName, string Text, Encoding Encoding = null, bool EncodingBOM = false)
        {
            if (Encoding == null)
            {
                // UTF-8 without a BOM by default; the second argument set to true makes encoding
                // throw on invalid characters.
                Encoding = new UTF8Encoding(EncodingBOM, true);
            }

            // FileMode.Create replaces any existing file.
            using (FileStream FS = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                using (StreamWriter SW = new StreamWriter(FS, Encoding))
                {
                    SW.Write(Text);
                }
            }
        }
    }
}
