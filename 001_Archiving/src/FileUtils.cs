/*
 * Small file-system helpers for best-effort deletion that never throws, and for turning any name
 * into a single file name placed in the temp folder. GetTempFilePath builds on GetSafeFileName,
 * which builds on SanitizeFileName.
 */
using System;
using System.IO;

namespace Archiving
{
    public class FileUtils
    {
        /// <summary>
        /// Errors of any kind, including a missing or locked file, are swallowed.
        /// </summary>
        public static void TryDeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch
            {

            }
        }

        public static void DeleteDirectoryRecursive(string directoryPath)
        {
            try
            {
                string[] fileNames = Directory.GetFiles(directoryPath);
                string[] folderNames = Directory.GetDirectories(directoryPath);
                foreach (string fileName in fileNames)
                {
                    try
                    {
                        // Clearing the attributes lets read-only files be deleted; a file that
                        // still cannot be deleted is skipped.
                        File.SetAttributes(fileName, FileAttributes.Normal);
                        File.Delete(fileName);
                    }
                    catch
                    {

                    }
                }
                foreach (string folderName in folderNames)
                {
                    DeleteDirectoryRecursive(folderName);
                }
                // Runs after the contents are removed; if anything remains, the non-recursive
                // delete throws and the catch leaves the directory in place.
                Directory.Delete(directoryPath, false);
            }
            catch
            {

            }
        }

        public static string SanitizeFileName(string fileName)
        {
            // Each invalid character becomes one underscore, so a<>b turns into a__b; the set of
            // invalid characters depends on the platform.
            return string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
        }

        public static string GetSafeFileName(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            //Remove invalid path elements from the given file name
            int lastPathSep = name.LastIndexOfAny(new[] { '\\', '/' });
            if (lastPathSep >= 0) name = name.Substring(lastPathSep + 1);

            return SanitizeFileName(name);
        }

        /// <summary>
        /// Only builds a path and creates no file.
        /// </summary>
        public static string GetTempFilePath(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), GetSafeFileName(fileName));
        }
    }
}
