using System;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// Thrown when an update finds no stored document or one whose concurrency tokens differ.
    /// </summary>
    public class DocumentConcurrencyException : Exception
    {
        public DocumentConcurrencyException(string message) : base(message)
        {
        }
    }
}
