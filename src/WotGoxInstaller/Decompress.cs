/*
 * Installs an archive that SevenZip can read into the folder given as wotRootFolder, choosing the
 * target layout from the archive's entry paths. The cases are tested in order: roots all under
 * res_mods, roots all under the version folder, a root listed in WotVersionDirectoryRoots, no
 * folders but .pyc files, and finally a version-related path under an unknown root. That last case
 * may ask the user to pick a root through MultiVersion and copies files one by one. An archive
 * that fits no case throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SevenZip;

namespace WotGoxInstaller
{
    public class Decompress
    {
        public static void ExtractZipFile(string archiveFilenameIn,
            string wotRootFolder)
        {            
            Trace.WriteLine("Extracting/Install File:" + archiveFilenameIn + " in Wot Root:" + wotRootFolder);
            // The native library must sit in an x64 or x86 folder beside the executing assembly,
            // matching the process bitness, and its path must be set before the extractor is
            // created.
            var dllpath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                Environment.Is64BitProcess ? "x64" : "x86", "7z.dll");

            SevenZipBase.SetLibraryPath(dllpath);
            var extr = new SevenZipExtractor(archiveFilenameIn);

            extr.FileExtractionStarted += extr_FileExtractionStarted;

            var wotVersionDirectory = WotUtils.WotVersionDirectory();

            var zipFiles = new ZipEntries(extr.ArchiveFileNames.ToArray());

            // Root directories are the directory entries with the fewest path segments; for the
            // entries Mod\res_mods and Mod, only Mod is returned.
            var rootDirectories = zipFiles.GetRootDirectories();
            // Count > 0 is needed because All is true on an empty list.
            if (rootDirectories.Count > 0 && rootDirectories.All(f => f.File.ToLower().StartsWith("res_mods")))
            {
                Trace.WriteLine("Case: res_mods");
                extr.ExtractFiles(wotRootFolder,
                    zipFiles.Where(z => z.File.StartsWith("res_mods")).Select(z => z.File).ToArray());
            }
            else if (rootDirectories.Count > 0 && rootDirectories.All(f => f.File.ToLower().StartsWith(wotVersionDirectory)))
            {
                Trace.WriteLine("Case: res_mods\\" + wotVersionDirectory);                
                // Entries begin with the version folder, so extracting them into res_mods places
                // them under res_mods\<version>; directory entries are left out of the list.
                extr.ExtractFiles(Path.Combine(wotRootFolder, "res_mods" ),
                    zipFiles.Where(z => z.File.StartsWith(wotVersionDirectory) && !z.IsDirectory).Select(z => z.File).ToArray());
            }
            else if (rootDirectories.Any(f => WotUtils.WotVersionDirectoryRoots.Contains(f.RootDirectory)))
            {
                Trace.WriteLine("Case: res_mods\\"  + wotVersionDirectory+"\\WotVersionDirectoryRoots");
                // A root whose lowercased name is in WotVersionDirectoryRoots means the whole
                // archive is extracted unchanged into res_mods\<version>.
                extr.ExtractArchive(Path.Combine(wotRootFolder, "res_mods", wotVersionDirectory));
            }
            else if (rootDirectories.Count() == 0 &&
                     zipFiles.Any(f => Path.GetExtension(f.File).ToLower() == ".pyc"))
            {
                Trace.WriteLine("Case: just mod files");
                // With no entry counted as a directory and at least one .pyc file, the flat
                // archive goes to scripts\client\mods under the version folder.
                extr.ExtractArchive(Path.Combine(wotRootFolder, "res_mods", wotVersionDirectory, "scripts", "client", "mods"));
            }
            else if (zipFiles.Any(f => f.File.Contains(wotVersionDirectory)) || zipFiles.ContainsWotVersionDirectoryRoots)
            {
                Trace.WriteLine("Case: Unknown root");
                var selected = string.Empty;
                if (rootDirectories.Count == 0)
                    throw new ArgumentException("Something wrong");

                // A single root is used as it is; several roots are offered to the user in
                // MultiVersion, and cancelling stops the install with an exception.
                if (rootDirectories.Count == 1)
                {
                    selected = rootDirectories[0].File;
                }
                else
                {
                    var multiVersion = new MultiVersion(rootDirectories.Select(s => s.File).ToList());
                    if (multiVersion.ShowDialog() == DialogResult.OK)
                    {
                        selected = multiVersion.SelectedText;
                    }
                    else
                    {
                        throw new ArgumentException("not installed!");
                    }
                }
                Trace.WriteLine("Selected root:" + selected);

                // These are the lowercased second path segments of the files under the chosen
                // root. They decide the target for files whose remaining path starts with neither
                // res_mods nor the version folder.
                var secondRoot = zipFiles.Where(f => f.File.StartsWith(selected) && !f.IsDirectory).Select(f => f.SecondDirectory)
                    .ToList();

                var secondRootFolder = string.Empty;
                // The version folder takes priority over res_mods when both appear as second
                // segments.
                if (secondRoot.Contains(wotVersionDirectory))
                {
                    secondRootFolder = wotVersionDirectory;
                }
                else if (secondRoot.Contains("res_mods"))
                {
                    secondRootFolder = "res_mods";
                }
                Trace.WriteLine("Second Root Folder:" + secondRootFolder);

                foreach (var zipFile in zipFiles.Where(f => f.File.StartsWith(selected) && !f.IsDirectory))
                {

                    // Removing the selected root and the separators around it turns
                    // Mods\res_mods\x.pyc into res_mods\x.pyc, which the first branch below places
                    // under wotRootFolder.
                    var file = zipFile.File.Replace(selected, "").Trim(Path.DirectorySeparatorChar);

                    var installDirectory = string.Empty;
                    if (file.ToLower().StartsWith("res_mods"))
                    {
                        installDirectory = wotRootFolder;
                    }
                    else if (file.ToLower().StartsWith(wotVersionDirectory))
                    {
                        installDirectory = Path.Combine(wotRootFolder, "res_mods");
                    }
                    else if (!string.IsNullOrEmpty(secondRootFolder))
                    {
                        if (secondRootFolder == "res_mods")
                        {
                            installDirectory = wotRootFolder;
                        }
                        else if (secondRootFolder == wotVersionDirectory)
                        {
                            installDirectory = Path.Combine(wotRootFolder, "res_mods");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Don't know where to install! File:" + zipFile);
                    }

                    file = Path.Combine(installDirectory, file);
                    // The combined path is resolved and must lie strictly below the install
                    // directory. With C:\G as the install directory, ..\x.pyc resolves to
                    // C:\x.pyc, does not start with C:\G\, and stops the install.
                    if (!Path.GetFullPath(file).StartsWith(Path.GetFullPath(installDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        throw new ArgumentException("Outside the install folder! File:" + zipFile.File);
                    var fileInfo = new FileInfo(file);
                    // Missing parent folders are created so File.Open can write; FileMode.Create
                    // overwrites any existing file.
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }
                    Trace.WriteLine("Extract File :" + zipFile.File + " to " + file);
                    using (FileStream fs = File.Open(file, FileMode.Create))
                    {
                        extr.ExtractFile(zipFile.File, fs);
                    }                    
                }                
            }
            else
            {
                throw new ArgumentException("Don't know where to install! First File:" + extr.ArchiveFileNames[0]);
            }
            // The trace is flushed only after a successful install; the paths that throw skip this
            // line.
            Trace.Flush();
        }

        private static void extr_FileExtractionStarted(object sender, FileInfoEventArgs e)
        {
            Trace.WriteLine("Extracting File:" + e.FileInfo.FileName);
        }
    }

    
    /// <summary>
    /// Wraps one archive path and derives its properties by splitting it on the platform directory
    /// separator.
    /// </summary>
    public class ZipEntry
    {
        string _file;
        public ZipEntry(string file)
        {
            this.File = file;
        }

        public string File
        {
            get { return _file; }
            set { _file = value; }
        }

        public bool IsDirectory
        {
            // An entry counts as a directory when it has no extension or only digits after the
            // dot, so 0.9.1 is a directory while readme.txt is not.
            get { return Path.GetExtension(File) == "" || Path.GetExtension(File).Skip(1).All(char.IsDigit); }
        }

        public int DirectoryCount
        {
            // Counts path segments, e.g. 3 for res_mods\0.9.1\scripts.
            get { return File.Split(Path.DirectorySeparatorChar).Length; }
        }

        public string RootDirectory
        {
            get { return File.Split(Path.DirectorySeparatorChar)[0].ToLower(); }
        }

        public string SecondDirectory
        {
            // Needs at least two segments; a path with one segment throws
            // IndexOutOfRangeException.
            get { return File.Split(Path.DirectorySeparatorChar)[1].ToLower(); }
        }
    }

    public class ZipEntries : List<ZipEntry>
    {
        public ZipEntries(string[] files)
        {
            foreach (var file in files)
            {
                Add(new ZipEntry(file));
            }
        }

        public List<ZipEntry> GetRootDirectories()
        {
            var result = new List<ZipEntry>();
            // DefaultIfEmpty makes Min return 0 instead of throwing when there are no directory
            // entries, and because no path has zero segments the result is then empty.
            var min = this.Where(z => z.IsDirectory).Select(z => z.DirectoryCount).DefaultIfEmpty().Min();
            foreach (var zipFile in this.Where(z => z.IsDirectory && z.DirectoryCount == min))
            {
                result.Add(zipFile);
            }
            return result;
        }


        /// <summary>
        /// True when any entry path contains any name from WotVersionDirectoryRoots as a
        /// case-sensitive substring, at any position.
        /// </summary>
        public bool ContainsWotVersionDirectoryRoots
        {
            get
            {
                foreach (var zipFile in this)
                {
                    foreach (var item in WotUtils.WotVersionDirectoryRoots)
                    {
                        if (zipFile.File.Contains(item))
                            return true;
                    }
                }
                return false;
            }
        }
    }
}
