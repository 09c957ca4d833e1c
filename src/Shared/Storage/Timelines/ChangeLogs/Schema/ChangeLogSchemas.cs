namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public static class ChangeLogSchemas
    {
        public static readonly ChangeLogSchema Application = Create("Applications");
        public static readonly ChangeLogSchema Document = Create("Documents");
        public static readonly ChangeLogSchema ComputerUsage = Create("ComputerUsage");

        /// <summary>
        /// Returns the known schema with that name, or a new schema for any other name.
        /// </summary>
        public static ChangeLogSchema Get(string name)
        {
            foreach (var schema in new[] { Application, Document, ComputerUsage })
            {
                if (schema.Name == name)
                    return schema;
            }

            return Create(name);
        }

        private static ChangeLogSchema Create(string name)
        {
            return new ChangeLogSchema(name, new TimelineType(name));
        }
    }
}
