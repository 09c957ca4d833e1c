namespace CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public class ConsoleEntry
    {
        /// <summary>
        /// The private constructor means only the nested Error, Info and Progress types can derive,
        /// so an entry is always one of these three.
        /// </summary>
        private ConsoleEntry()
        { }

        public class Error: ConsoleEntry
        {
            public string Message { get; }

            public Error(string message)
            {
                Message = message;
            }
        }

        public class Info : ConsoleEntry
        {
            public string Message { get; }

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
            }
        }
    }
}
