using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WotGoxInstaller
{
    public class WotUtils
    {
        // The World of Tanks folder: the WotRootFolder setting, changed by the main window.
        public static string WotRootFolder { get; set; } = ConfigurationManager.AppSettings["WotRootFolder"];

        // The folders that stand directly under res_mods\<version> in the game.
        public static readonly string[] WotVersionDirectoryRoots =
        {
            "audio", "content", "gui", "helpers", "maps", "objects", "particles",
            "scripts", "shaders", "spaces", "system", "text", "vehicles"
        };

        // The game's version folder under res_mods: <version> v.0.9.5 #123 </version> gives 0.9.5.
        public static string WotVersionDirectory()
        {
            // version.xml must exist in the root folder with a version element, or this throws.
            var version = XDocument.Load(Path.Combine(WotRootFolder, "version.xml")).Root.Element("version").Value;
            // This takes the first run of digits and dots that begins with a digit, so the "v."
            // prefix and the "#123" build are dropped. Text with no digit gives an empty string.
            return Regex.Match(version, @"\d[\d.]*").Value;
        }
    }
}
