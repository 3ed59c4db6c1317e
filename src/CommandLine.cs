/*
 * Splits the process's command-line arguments into plain parameters and switches, where a switch
 * is any argument at least two characters long that starts with '-' or '/'. Every call rereads the
 * arguments from Environment and skips the first entry, so nothing is cached between calls. Switch
 * lookups lower-case both names and return the first match in argument order.
 */
using System;
using System.Collections.Generic;

namespace TaldeTia
{
    public static class CommandLine
    {
        public static string ProgramName
        {
            get
            {
                string[] Args = Environment.GetCommandLineArgs();

                // The first entry is the program path or name, which every other method here
                // skips.
                return Args[0];
            }
        }

        /// <summary>
        /// Yields lazily in argument order, so a lone "-" or "/" comes back as a parameter.
        /// </summary>
        public static IEnumerable<string> ParseParameters(params string[] Params)
        {
            foreach (string Arg in Params)
            {
                if (!ArgIsSwitch(Arg))
                {
                    yield return Arg;
                }
            }
        }

        public static IEnumerable<string> GetParameters()
        {
            return ParseParameters(GetCommandLineArgs());
        }

        public static string[] GetParameterArray()
        {
            List<string> list = new List<string>();

            foreach (string Item in GetParameters())
            {
                list.Add(Item);
            }

            return list.ToArray();
        }

        public static IEnumerable<CommandLineSwitch> ParseSwitches(params string[] Params)
        {
            foreach (string Arg in Params)
            {
                if (ArgIsSwitch(Arg))
                {
                    // Drops the leading marker, so "/out=a.txt" becomes "out=a.txt" for
                    // CommandLineSwitch to split at its first '='.
                    yield return new CommandLineSwitch(Arg.Substring(1, Arg.Length - 1));
                }
            }
        }

        public static IEnumerable<CommandLineSwitch> GetSwitches()
        {
            return ParseSwitches(GetCommandLineArgs());
        }

        public static CommandLineSwitch[] GetSwitchArray()
        {
            List<CommandLineSwitch> list = new List<CommandLineSwitch>();

            foreach (var item in GetSwitches())
            {
                list.Add(item);
            }

            return list.ToArray();
        }

        public static bool SwitchExists(string SwitchName)
        {
            SwitchName = SwitchName.ToLower();

            foreach (CommandLineSwitch Item in GetSwitches())
            {
                if (Item.Name.ToLower() == SwitchName)
                {
                    return true;
                }
            }

            return false;
        }

        public static string SwitchValue(string SwitchName, string DefaultValue)
        {
            SwitchName = SwitchName.ToLower();
            foreach (CommandLineSwitch Item in GetSwitches())
            {
                if (Item.Name.ToLower() == SwitchName)
                {
                    // A switch written without '=' has an empty value, which matches the
                    // one-argument overload's default.
                    return Item.Value;
                }
            }

            return DefaultValue;
        }

        public static string SwitchValue(string SwitchName)
        {
            return SwitchValue(SwitchName, string.Empty);
        }

        private static string[] GetCommandLineArgs()
        {
            string[] Args = Environment.GetCommandLineArgs();

            List<string> list = new List<string>();
            // Starting at 1 drops the program path, so index 0 is the first real argument.
            for (int i = 1; i < Args.Length; i++)
            {
                list.Add(Args[i]);
            }

            return list.ToArray();
        }

        private static bool ArgIsSwitch(string Arg)
        {
            // An empty or one-character argument can't be a switch.
            if (Arg.Length < 2)
            {
                return false;
            }

            return (Arg[0] == '-' || Arg[0] == '/');
        }
    }
}
