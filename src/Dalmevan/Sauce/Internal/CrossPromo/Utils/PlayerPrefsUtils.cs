/*
 * Builds a key by appending the path's file name to the directory string CacheManager returns for
 * that path, with no separator added.
 */
using System.IO;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.CrossPromo.Utils
{
    internal static class PlayerPrefsUtils
    {
        public static string GetKey(string filePath)
        {
            return CacheManager.GetCurrentDirectory(filePath) + Path.GetFileName(filePath);
        }
    }
}
