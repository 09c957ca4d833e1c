/*
 * Splits an argument array into a leading command word and a dictionary of recognized switches by
 * walking the remaining tokens once, left to right. Tokens that match no given parameter are
 * skipped. For example, {"migrate","--data-dir","D","--profiler","x"} yields the command "migrate"
 * with "--data-dir"="D" and "--profiler"="".
 */
using System.Collections.Generic;
using System.Linq;

namespace ManicTime.Client.Win.Migrator.CommandLineParsing
{
    public class CommandLineParser
    {
        public static CommandLineParserResult Parse(string[] args, params CommandLineParameter[] commandLineParameters)
        {
            // With no arguments there is no command, so callers get null instead of an empty
            // result.
            if (args.Length < 1)
                return null;

            // Extract the actual command
            var command = args[0];

            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            
            // Append all parameters
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];

                // Matching is exact and case-sensitive, so "--Data-Dir" is ignored.
                CommandLineParameter foundParameter = commandLineParameters.FirstOrDefault(parameter => parameter.Name == arg);
                if (foundParameter != null)
                {
                    // Extract the value if one is needed/provided
                    string value = null;

                    if (foundParameter.HasValue)
                    {
                        // The next token is taken even if it is itself a switch, so "--data-dir
                        // --profiler" stores "--profiler". A value switch that is the last token
                        // keeps a null value and is dropped.
                        if (args.Length > i + 1)
                        {
                            // Increment the bucket to skip the next parameter that is taken as the value
                            i++;

                            value = args[i];
                        }
                    }
                    else
                    {
                        // A flag stores an empty string, so its presence shows as a key.
                        value = string.Empty;
                    }

                    // The first occurrence wins, and a repeat is skipped instead of making Add
                    // throw.
                    if (value != null && !parameterDictionary.ContainsKey(foundParameter.Name))
                    {
                        parameterDictionary.Add(foundParameter.Name, value);
                    }
                }
            }

            return new CommandLineParserResult(command, parameterDictionary);
        }
    }
}
