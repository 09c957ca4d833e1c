using System.IO;

namespace Shared.Storage
{
    public static class DatabasePath
    {
        /// <summary>
        /// Returns a relative path under the folder; a rooted path and null come back unchanged.
        /// </summary>
        public static string Resolve(string path, string folder)
        {
            if (path == null || Path.IsPathRooted(path))
                return path;

            return Path.Combine(folder, path);
        }
    }
}
