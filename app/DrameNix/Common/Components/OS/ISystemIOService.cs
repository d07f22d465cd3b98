/*
 * Declares thin wrappers whose names and signatures mirror System.IO static calls on File,
 * Directory, Path and FileInfo. Callers depend on this interface instead of calling those statics
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DrameNix.Common.Components.OS
{
    public interface ISystemIOService
    {
        string[] DirectoryGetFiles(string path);
        byte[] FileReadAllBytes(string path);
        string FileReadAllText(string path);
        /// <summary>
        /// The returned FileStream objects are IDisposable and stay open until the caller disposes
        /// them.
        /// </summary>
        FileStream FileCreate(string path);
        FileStream FileOpen(string path, FileMode mode, FileAccess access, FileShare share);
        bool FileExists(string path);
        void FileDelete(string path);
        long FileInfoLength(string fileName);
        DateTime FileGetLastWriteTime(string path);
        DateTime FileCreationTimeUtc(string fileName);
        DateTime FileCreationTime(string fileName);
        void FileMove(string sourceFileName, string destFileName);
        /// <summary>
        /// overwrite defaults to false, so the two-argument form asks not to replace an existing
        /// destination.
        /// </summary>
        void FileCopy(string sourceFileName, string destFileName, bool overwrite = false);
        char[] PathGetInvalidPathChars();
        string PathGetTempPath();
        bool PathHasExtension(string path);
        string PathGetFileName(string file);
        string PathChangeExtension(string path, string extension);
        string PathGetExtension(string path);
        string PathCombine(string path1, string path2);
        string PathCombine(string path1, string path2, string path3);
        string PathGetDirectoryName(string path);
        string PathGetFileNameWithoutExtension(string path);
        void FileSave(string path, string content);
        bool DirectoryExists(string path);
        /// <summary>
        /// recursive defaults to false, so the one-argument form requests a non-recursive delete.
        /// </summary>
        void DeleteDirectory(string path, bool recursive = false);
        DirectoryInfo CreateDirectory(string path);
        void WriteAllText(string path, string contents);
        /// <summary>
        /// Returns IEnumerable&lt;string&gt; rather than the string[] that DirectoryGetFiles
        /// returns.
        /// </summary>
        IEnumerable<string> DirectoryEnumerateFiles(string path);
        IEnumerable<string> DirectoryEnumerateFiles(string path, string searchPattern);
        string[] FileReadAllLines(string path);
    }
}
