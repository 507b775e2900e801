// Stand-in for SevenZipSharp (not served here): only the members Decompress calls.
// The archives are read by SharpCompress (zip, 7z, rar), so no 7z.dll is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpCompress.Archives;

namespace SevenZip
{
    public class SevenZipBase
    {
        /// <summary>
        /// This stub ignores the path. In SevenZipSharp, this call sets the 7z.dll the library
        /// loads.
        /// </summary>
        public static void SetLibraryPath(string libraryPath) { }
    }

    public struct ArchiveFileInfo
    {
        public string FileName;
    }

    public class FileInfoEventArgs : EventArgs
    {
        public ArchiveFileInfo FileInfo { get; set; }
    }

    public class SevenZipExtractor : SevenZipBase
    {
        private readonly string _archiveFullName;

        public event EventHandler<FileInfoEventArgs> FileExtractionStarted;

        public SevenZipExtractor(string archiveFullName)
        {
            _archiveFullName = archiveFullName;
            using (var archive = ArchiveFactory.Open(archiveFullName))
            {
                ArchiveFileNames = archive.Entries.Select(Name).ToList();
            }
        }

        // Entry paths as 7-Zip lists them: system separators, no trailing one on directories.
        public IList<string> ArchiveFileNames { get; }

        public void ExtractArchive(string directory)
        {
            ExtractFiles(directory, ArchiveFileNames.ToArray());
        }

        public void ExtractFiles(string directory, params string[] fileNames)
        {
            using (var archive = ArchiveFactory.Open(_archiveFullName))
            {
                foreach (var entry in archive.Entries.Where(e => fileNames.Contains(Name(e))))
                {
                    var path = Path.Combine(directory, Name(entry));
                    if (!Path.GetFullPath(path).StartsWith(Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        throw new ArgumentException("Outside the folder: " + Name(entry));
                    Directory.CreateDirectory(entry.IsDirectory ? path : Path.GetDirectoryName(path));
                    if (entry.IsDirectory) continue;
                    using (var stream = File.Create(path))
                    {
                        Extract(entry, stream);
                    }
                }
            }
        }

        public void ExtractFile(string fileName, Stream stream)
        {
            using (var archive = ArchiveFactory.Open(_archiveFullName))
            {
                Extract(archive.Entries.First(e => Name(e) == fileName), stream);
            }
        }

        private void Extract(IArchiveEntry entry, Stream stream)
        {
            FileExtractionStarted?.Invoke(this, new FileInfoEventArgs { FileInfo = new ArchiveFileInfo { FileName = Name(entry) } });
            entry.WriteTo(stream);
        }

        private static string Name(IArchiveEntry entry)
        {
            return entry.Key.Replace('/', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
