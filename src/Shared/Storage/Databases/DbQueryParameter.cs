namespace Shared.Storage.Databases
{
    /// <summary>
    /// A named value for a statement; the name has no '@', the statement refers to it as @name.
    /// </summary>
    public class DbQueryParameter
    {
        private DbQueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public static DbQueryParameter Create(string name, object value)
        {
            return new DbQueryParameter(name, value);
        }
    }
}
