namespace Oblatix.ManicTime.Shared.Database
{
    public static class StringEx
    {
        /// <summary>
        /// Quotes a connection string value that holds a separator or a quote, doubling the quote
        /// character inside, so the value cannot end its attribute early.
        /// </summary>
        public static string EscapeAttributeValue(string value)
        {
            if (value.IndexOfAny(new[] { ';', '=', '\'', '"' }) < 0 && value.Trim() == value)
                return value;
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
