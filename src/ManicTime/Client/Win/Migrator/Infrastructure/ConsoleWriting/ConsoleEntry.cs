/*
 * Defines a closed set of console message kinds: the private constructor lets only the nested
 * Error, Info and Progress classes derive, and each instance records the local time at creation
 * along with a Message.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public class ConsoleEntry
    {
        /// <summary>
        /// Private, so no type outside ConsoleEntry can derive from it.
        /// </summary>
        private ConsoleEntry()
        { }

        public DateTime Time { get; } = DateTime.Now;

        /// <summary>
        /// The name of the entry's kind: Error, Info or Progress.
        /// </summary>
        public string EntryType => GetType().Name;

        public string Message { get; private set; }

        public class Error: ConsoleEntry
        {
            public Error(string message)
            {
                Message = message;
            }
        }

        public class Info : ConsoleEntry
        {
            public Info(string message)
            {
                Message = message;
            }
        }

        public class Progress : ConsoleEntry
        {
            public int Value { get; }

            public Progress(int value)
            {
                Value = value;
                // Message is filled too, so code that reads only Message still shows the number;
                // for example, 42 gives "42".
                Message = value.ToString();
            }
        }
    }
}
