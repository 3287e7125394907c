using System.IO;

namespace Dalmevan.Sauce.Internal.CrossPromo
{
    internal static class CacheManager
    {
        /// <summary>
        /// The directory part of filePath, ending with a separator; empty when the path names no
        /// directory.
        /// </summary>
        public static string GetCurrentDirectory(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(directory))
                return "";

            return Path.EndsInDirectorySeparator(directory) ? directory : directory + Path.DirectorySeparatorChar;
        }
    }
}
