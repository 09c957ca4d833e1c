using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Infrastructure.SqlCe
{
    /// <summary>
    /// SQL text with the values it takes as parameters.
    /// </summary>
    public class SqlCeQuery
    {
        public SqlCeQuery(string text, params KeyValuePair<string, object>[] parameters)
        {
            Text = text;
            Parameters = parameters;
        }

        public string Text { get; }

        public KeyValuePair<string, object>[] Parameters { get; }
    }
}
