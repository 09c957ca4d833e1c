namespace Shared.Storage.DocumentDb
{
    public class DocumentQuery
    {
        private DocumentQuery(string[] keys)
        {
            Keys = keys;
        }

        public static DocumentQuery All { get; } = new DocumentQuery(null);

        /// <summary>
        /// The Key values a document must have one of; null matches every document.
        /// </summary>
        public string[] Keys { get; }

        public DocumentQuery WithKeys(params string[] keys)
        {
            return new DocumentQuery(keys);
        }
    }
}
