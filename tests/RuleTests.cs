/*
 * Unit tests pin down how arguments split into plain parameters and name/value switches, what the
 * text helpers return when a marker is absent, and that saving text overwrites a file in UTF-8
 * without a byte order mark.
 */
using System.IO;
using System.Linq;
using TaldeTia;
using Xunit;

namespace Security.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ParametersAreWhatIsNotASwitch()
        {
            // A lone "-" or "/" and the empty string count as parameters, while "-Port=80" and
            // "/a=b" are left out.
            string[] Parameters = CommandLine.ParseParameters("-", "/", "", "KEY", "-Port=80", "/a=b").ToArray();

            Assert.Equal(new[] { "-", "/", "", "KEY" }, Parameters);
        }

        [Fact]
        public void SwitchesSplitAtTheFirstEquals()
        {
            // Only the first '=' splits, so "/a=b=c" keeps "b=c", and "-Flag" gets an empty value
            // rather than null.
            CommandLineSwitch[] Switches = CommandLine.ParseSwitches("KEY", "-Port=80", "/a=b=c", "-Flag").ToArray();

            Assert.Equal(new[] { "Port", "a", "Flag" }, Switches.Select(S => S.Name));
            Assert.Equal(new[] { "80", "b=c", "" }, Switches.Select(S => S.Value));
        }

        [Fact]
        public void MissingMarkerGivesAllOrNothing()
        {
            // With true as third argument, a missing marker yields the whole input instead of an
            // empty string.
            Assert.Equal("abc", StrTools.TextBeforeItem("abc", "=", true));
            Assert.Equal("", StrTools.TextBeforeItem("abc", "="));
            Assert.Equal("abc", StrTools.TextAfterItem("abc", "=", true));
            Assert.Equal("", StrTools.TextAfterItem("abc", "="));
            // Asking for more characters than exist returns the string unchanged.
            Assert.Equal("ab", StrTools.Left("ab", 5));

            // The marker is matched as written: "ae" is not "\u00E6" whatever the culture says.
            Assert.Equal("ae", StrTools.TextBeforeItem("ae", "\u00E6", true));
            Assert.Equal("ae", StrTools.TextAfterItem("ae", "\u00E6", true));
        }

        [Fact]
        public void SaveTextReplacesTheWholeFileInUtf8WithoutBom()
        {
            string FileName = Path.GetTempFileName();
            try
            {
                // The longer first text checks that no old bytes survive the second save; 0xC3
                // 0xA9 is "é" in UTF-8 with no EF BB BF mark ahead of it.
                Program.SaveText(FileName, "a much longer first text");
                Program.SaveText(FileName, "é");

                Assert.Equal(new byte[] { 0xC3, 0xA9 }, File.ReadAllBytes(FileName));
            }
            finally
            {
                File.Delete(FileName);
            }
        }
    }
}
