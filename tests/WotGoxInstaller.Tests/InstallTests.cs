/*
 * xUnit tests that build a fake game folder and small zip archives in a random temp directory,
 * then check version detection and how Decompress.ExtractZipFile places each archive layout.
 * NewWotFolder assigns the static WotUtils.WotRootFolder, which both tests depend on.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace WotGoxInstaller.Tests
{
    public class InstallTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own random folder.
        /// </summary>
        private readonly string _temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private string NewWotFolder()
        {
            var wot = Directory.CreateDirectory(Path.Combine(_temp, "World_of_Tanks")).FullName;
            // Tabs surround "v.0.9.5 #123", so the test checks that only "0.9.5" is extracted from
            // the padded text.
            File.WriteAllText(Path.Combine(wot, "version.xml"), "<version.xml>\n\t<version>\tv.0.9.5 #123\t</version>\n</version.xml>");
            return WotUtils.WotRootFolder = wot;
        }

        // Entries ending with / are folders.
        private string Zip(params string[] entries)
        {
            var path = Path.Combine(_temp, Path.GetRandomFileName() + ".zip");
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                foreach (var name in entries.Where(e => !e.EndsWith("/")))
                {
                    // Each file's content is its own entry name, which the final assertion reads
                    // back.
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(name);
                }
                // Folder entries are written after all files, so extraction cannot rely on a
                // folder entry preceding its contents.
                foreach (var name in entries.Where(e => e.EndsWith("/"))) zip.CreateEntry(name);
            }
            return path;
        }

        [Fact]
        public void WotVersionDirectoryIsTheVersionOfVersionXml()
        {
            NewWotFolder();
            Assert.Equal("0.9.5", WotUtils.WotVersionDirectory());
        }

        [Fact]
        public void ExtractZipFilePlacesEachLayoutUnderResMods()
        {
            var wot = NewWotFolder();
            // These archives cover five layouts: a full res_mods path, a bare version folder, a
            // known game root (gui), a loose file, and a wrapper folder above res_mods. All of
            // them must end up under res_mods/0.9.5.
            Decompress.ExtractZipFile(Zip("res_mods/", "res_mods/0.9.5/", "res_mods/0.9.5/gui/", "res_mods/0.9.5/gui/a.xml"), wot);
            Decompress.ExtractZipFile(Zip("0.9.5/", "0.9.5/gui/", "0.9.5/gui/b.json"), wot);
            Decompress.ExtractZipFile(Zip("gui/", "gui/c.xml"), wot);
            Decompress.ExtractZipFile(Zip("d.pyc"), wot);
            Decompress.ExtractZipFile(Zip("MyMod/", "MyMod/res_mods/", "MyMod/res_mods/0.9.5/", "MyMod/res_mods/0.9.5/gui/e.xml"), wot);
            // "docs" is not one of WotVersionDirectoryRoots, so the archive is rejected.
            Assert.Throws<ArgumentException>(() => Decompress.ExtractZipFile(Zip("docs/", "docs/readme.txt"), wot));
            // Both archives use ".." to point outside the game folder and must be rejected.
            foreach (var outside in new[] { Zip("res_mods/", "res_mods/../../f.xml"), Zip("MyMod/", "MyMod/res_mods/0.9.5/../../../g.xml") })
                Assert.Throws<ArgumentException>(() => Decompress.ExtractZipFile(outside, wot));

            // Relative paths use '/' and are sorted, so the comparison does not depend on the OS
            // separator or enumeration order. Only version.xml is present besides the mod files,
            // so the rejected archives left nothing behind.
            var installed = Directory.GetFiles(wot, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(wot.Length + 1).Replace(Path.DirectorySeparatorChar, '/')).OrderBy(f => f);
            Assert.Equal(new[]
            {
                "res_mods/0.9.5/gui/a.xml", "res_mods/0.9.5/gui/b.json", "res_mods/0.9.5/gui/c.xml",
                "res_mods/0.9.5/gui/e.xml", "res_mods/0.9.5/scripts/client/mods/d.pyc", "version.xml"
            }, installed);
            Assert.Equal("d.pyc", File.ReadAllText(Path.Combine(wot, "res_mods/0.9.5/scripts/client/mods/d.pyc")));
        }
    }
}
