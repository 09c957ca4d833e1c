/*
 * Holds the outcome of one parse: the first argument as the command, and switch values keyed by
 * full switch name, such as "--data-dir".
 */
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.CommandLineParsing
{
    public class CommandLineParserResult
    {
        private readonly string _command;
        private readonly IReadOnlyDictionary<string, string> _parameters;

        public string Command => _command;

        public IReadOnlyDictionary<string, string> Parameters => _parameters;

        public CommandLineParserResult(string command, IReadOnlyDictionary<string, string> parameters)
        {
            _command = command;
            _parameters = parameters;

        }
    }
}
