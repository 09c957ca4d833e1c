// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Rewrites the only construct of the program's SQL that SQLite does not accept:
//   SELECT TOP n ...  /  SELECT TOP (n) ...   ->   SELECT ... LIMIT n
// LIMIT goes at the end of that SELECT: before the ')' closing it when it is a subquery, otherwise at the end
// of the statement (before a trailing ';'). Everything else ([identifiers], @parameters, ...) passes unchanged.

using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace System.Data.SqlServerCe
{
    internal static class SqlDialect
    {
        private enum Kind { Word, Number, Open, Close, Semicolon, Other }

        private struct Token
        {
            public Kind Kind;
            public int Start;
            public int End;
        }

        private struct Edit
        {
            public int Position;
            public int RemoveLength;
            public string Insert;
        }

        public static string Translate(string sql)
        {
            if (sql.IndexOf("TOP", StringComparison.OrdinalIgnoreCase) < 0)
                return sql;

            List<Token> tokens = Tokenize(sql);
            var edits = new List<Edit>();

            for (int i = 0; i < tokens.Count; i++)
            {
                if (!IsWord(sql, tokens[i], "SELECT"))
                    continue;

                int top = i + 1;
                if (top < tokens.Count && (IsWord(sql, tokens[top], "DISTINCT") || IsWord(sql, tokens[top], "ALL")))
                    top++;
                if (top >= tokens.Count || !IsWord(sql, tokens[top], "TOP"))
                    continue;

                int last;
                string count;
                if (top + 1 < tokens.Count && tokens[top + 1].Kind == Kind.Number)
                {
                    last = top + 1;
                    count = Text(sql, tokens[last]);
                }
                else if (top + 3 < tokens.Count && tokens[top + 1].Kind == Kind.Open
                         && tokens[top + 2].Kind == Kind.Number && tokens[top + 3].Kind == Kind.Close)
                {
                    last = top + 3;
                    count = Text(sql, tokens[top + 2]);
                }
                else
                {
                    continue; // not a plain number: left as is
                }

                if (!IsInteger(count))
                    continue;
                if (last + 1 < tokens.Count
                    && (IsWord(sql, tokens[last + 1], "PERCENT") || IsWord(sql, tokens[last + 1], "WITH")))
                    continue; // TOP n PERCENT / WITH TIES have no LIMIT equivalent: left as is

                // End of this SELECT: the ')' closing the enclosing parenthesis, a ';' at the same level, or the end.
                int depth = 0;
                int lastSignificant = last;
                for (int k = last + 1; k < tokens.Count; k++)
                {
                    Kind kind = tokens[k].Kind;
                    if (kind == Kind.Open)
                        depth++;
                    else if (kind == Kind.Close)
                    {
                        if (depth == 0)
                            break;
                        depth--;
                    }
                    else if (kind == Kind.Semicolon && depth == 0)
                        break;
                    lastSignificant = k;
                }
                if (lastSignificant == last)
                    continue; // nothing after TOP n: left for SQLite to report

                // Remove "TOP n" / "TOP (n)" and the blanks that follow it.
                int removeStart = tokens[top].Start;
                int removeEnd = tokens[last].End;
                while (removeEnd < sql.Length && char.IsWhiteSpace(sql[removeEnd]))
                    removeEnd++;

                edits.Add(new Edit { Position = removeStart, RemoveLength = removeEnd - removeStart, Insert = string.Empty });
                edits.Add(new Edit { Position = tokens[lastSignificant].End, RemoveLength = 0, Insert = " LIMIT " + count });
            }

            if (edits.Count == 0)
                return sql;

            edits.Sort((a, b) => b.Position.CompareTo(a.Position));
            var result = new StringBuilder(sql);
            foreach (Edit edit in edits)
            {
                if (edit.RemoveLength > 0)
                    result.Remove(edit.Position, edit.RemoveLength);
                if (edit.Insert.Length > 0)
                    result.Insert(edit.Position, edit.Insert);
            }
            return result.ToString();
        }

        private static bool IsInteger(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        private static string Text(string sql, Token token)
        {
            return sql.Substring(token.Start, token.End - token.Start);
        }

        private static bool IsWord(string sql, Token token, string word)
        {
            return token.Kind == Kind.Word
                   && token.End - token.Start == word.Length
                   && string.Compare(sql, token.Start, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }

        // Splits the text into tokens, skipping blanks and comments; literals and quoted identifiers are single tokens.
        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            int n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int start = i;

                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n')
                        i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = close < 0 ? n : close + 2;
                    continue;
                }

                Kind kind;
                if (c == '\'' || c == '"' || c == '[' || c == '`')
                {
                    char closing = c == '[' ? ']' : c;
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == closing)
                        {
                            if (i + 1 < n && sql[i + 1] == closing)
                            {
                                i += 2; // doubled closing character is an escape
                                continue;
                            }
                            i++;
                            break;
                        }
                        i++;
                    }
                    kind = Kind.Other;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'))
                        i++;
                    kind = Kind.Number;
                }
                else if (IsWordChar(c))
                {
                    while (i < n && IsWordChar(sql[i]))
                        i++;
                    kind = c == '@' || c == '#' || c == '$' ? Kind.Other : Kind.Word;
                }
                else if (c == '(')
                {
                    i++;
                    kind = Kind.Open;
                }
                else if (c == ')')
                {
                    i++;
                    kind = Kind.Close;
                }
                else if (c == ';')
                {
                    i++;
                    kind = Kind.Semicolon;
                }
                else
                {
                    i++;
                    kind = Kind.Other;
                }

                tokens.Add(new Token { Kind = kind, Start = start, End = i });
            }
            return tokens;
        }
    }
}
