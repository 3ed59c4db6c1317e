/*
 * Holds one switch's text split at its first '=', with Name taken from before it (or the whole
 * text if there is no '=') and Value from after it (empty if there is no '=').
 */
namespace TaldeTia
{
    public class CommandLineSwitch
    {
        private string _Name;
        private string _Value;

        public CommandLineSwitch(string SwitchText)
        {
            _Name = StrTools.TextBeforeItem(SwitchText, "=", true);
            _Value = StrTools.TextAfterItem(SwitchText, "=");
        }

        public string Name
        {
            get { return _Name; }
        }

        public string Value
        {
            get { return _Value; }
        }
    }
}
