/*
 * Wraps folder lookup, directory creation and stream length in static methods marked
 * SecuritySafeCritical, giving internal callers a single place to reach these platform calls.
 */
namespace InfinityCommon.Support
{
    using System;
    using System.IO;
    using System.Security;
    
    internal sealed class FileSystemUtils
    {
        [SecuritySafeCritical]
        internal static string GetFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }
        [SecuritySafeCritical]
        internal static DirectoryInfo CreateDirectory(string path)
        {
            // Directory.CreateDirectory returns the existing directory's info, rather than
            // failing, when the path already exists.
            return Directory.CreateDirectory(path);
        }
        [SecuritySafeCritical]
        internal static long GetLength(Stream stream)
        {
            return stream.Length;
        }
    }
}
