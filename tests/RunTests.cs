/*
 * Integration tests run the built program, or the stubs/run script, as a child process in a fresh
 * temporary folder and check its exit code, captured standard output and the files it leaves
 * behind. Run wraps every command in setsid so it gets its own process group, and on a 60-second
 * timeout kills that whole group, so processes it started die too. The login tests compare the
 * written file with the token the command printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using TaldeTia;
using Xunit;

namespace Security.Tests
{
    public class RunTests
    {
        // Runs the command in Folder as its own process group, and kills that whole group on a timeout.
        private static int Run(string Folder, string FileName, string Arguments, out string Output)
        {
            // FileName and Arguments are joined into one string, so FileName may hold several
            // words, as "mono path" or "env ACCOUNT_ID=... script" do.
            var Info = new ProcessStartInfo("setsid", FileName + " " + Arguments)
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (Process P = Process.Start(Info))
            {
                // Reading starts before the wait so a child that fills the output pipe cannot
                // block and turn into a false timeout.
                var Read = P.StandardOutput.ReadToEndAsync();
                if (!P.WaitForExit(60000))
                {
                    // The negative id after "--" makes kill signal the process group whose id is
                    // the child's pid, set up by setsid.
                    Process.Start("kill", "-KILL -- -" + P.Id).WaitForExit();
                    throw new TimeoutException(FileName + " " + Arguments);
                }

                Output = Read.Result;
                return P.ExitCode;
            }
        }

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each test gets a folder of its
            // own.
            string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        [Theory]
        [InlineData("KEY")]
        [InlineData("-Port=80 KEY")]
        public void OneParameterExitsWithoutWriting(string Arguments)
        {
            string Folder = NewFolder();
            string Output;

            // Both cases leave a single parameter, KEY; the program must exit with 0 and create
            // nothing, and the non-recursive Delete also fails if anything was written.
            Assert.Equal(0, Run(Folder, "mono " + typeof(CommandLine).Assembly.Location, Arguments, out Output));
            Assert.Empty(Directory.GetFileSystemEntries(Folder));
            Directory.Delete(Folder);
        }

        private static string StartCommand()
        {
            string Root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder; if no ancestor holds stubs/run,
            // GetDirectoryName reaches null and Path.Combine throws.
            while (!File.Exists(Path.Combine(Root, "stubs", "run")))
            {
                Root = Path.GetDirectoryName(Root);
            }

            return Path.Combine(Root, "stubs", "run");
        }

        [Fact]
        public void LoginWritesTokenUserAndAccount()
        {
            string Folder = NewFolder();
            string Issued;

            // The file must hold the token echoed on standard output, then the user id and account
            // id, one per line.
            Assert.Equal(0, Run(Folder, StartCommand(), "-Port=80 MYKEY out.txt", out Issued));
            Assert.Equal(new[] { Issued.Trim(), "12345678", "AAStandInAccount" }, File.ReadAllLines(Path.Combine(Folder, "out.txt")));
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void FailedAccountLookupEndsWithoutWriting()
        {
            string Folder = NewFolder();
            string Issued;

            // An account id without ':' makes the lookup throw after the token was issued.
            Assert.Equal(0, Run(Folder, "env ACCOUNT_ID=AAStandInAccount " + StartCommand(), "MYKEY out.txt", out Issued));
            // Exit code 0 with an empty folder shows the failure ends the run quietly and leaves
            // no partial output file.
            Assert.Empty(Directory.GetFileSystemEntries(Folder));
            Directory.Delete(Folder);
        }
    }
}
