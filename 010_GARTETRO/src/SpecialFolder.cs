/*
 * Resolves names of Environment.SpecialFolder values to their paths on this machine, either for a
 * single name or by expanding ${name} placeholders in a path. Both methods walk the same static
 * table and compare names case-insensitively by lower-casing both sides.
 */
using System;

using Scripting;
using Obnenex;

namespace GARTETRO
{
    public class SpecialFolder
    {
        /// <summary>
        /// Returns the path of the first table entry whose enum name matches, ignoring case, so
        /// "desktop" and "DESKTOP" both give Desktop. Returns null when no entry matches, and a
        /// null name throws at ToLower.
        /// </summary>
        public static string GetFolder(string name)
        {
            foreach (var folder in SpecialFolders)
            {
                if (name.ToLower() == folder.ToString().ToLower())
                    return Environment.GetFolderPath(folder);
            }

            return null;
        }

        public static string ReplaceSpecialFolders(string path)
        {
            // The whole path is lower-cased first so placeholders match in any case. The result
            // stays lower-case except for the inserted folder paths, so "${Desktop}\A.txt" becomes
            // the Desktop path followed by "\a.txt".
            string result = path.ToLower();

            foreach (var folder in SpecialFolders)
            {
                string name = "${" + folder.ToString().ToLower() + "}";
                string value = Environment.GetFolderPath(folder);
                // Each entry is replaced in turn, and a folder that has no path on this system
                // gives an empty string from GetFolderPath. Placeholders for names not in the
                // table are left as they are.
                result = result.Replace(name, value);
            }

            return result;
        }

        /// <summary>
        /// The enum names, taken through ToString, serve as both lookup keys and placeholder names,
        /// and table order decides which entry GetFolder returns first.
        /// </summary>
        static Environment.SpecialFolder[] SpecialFolders =
        {
            Environment.SpecialFolder.AdminTools,
            Environment.SpecialFolder.ApplicationData,
            Environment.SpecialFolder.CDBurning,
            Environment.SpecialFolder.CommonAdminTools,
            Environment.SpecialFolder.CommonApplicationData,
            Environment.SpecialFolder.CommonDesktopDirectory,
            Environment.SpecialFolder.CommonDocuments,
            Environment.SpecialFolder.CommonMusic,
            Environment.SpecialFolder.CommonOemLinks,
            Environment.SpecialFolder.CommonPictures,
            Environment.SpecialFolder.CommonProgramFiles,
            Environment.SpecialFolder.CommonProgramFilesX86,
            Environment.SpecialFolder.CommonPrograms,
            Environment.SpecialFolder.CommonStartMenu,
            Environment.SpecialFolder.CommonStartup,
            Environment.SpecialFolder.CommonTemplates,
            Environment.SpecialFolder.CommonVideos,
            Environment.SpecialFolder.Cookies,
            Environment.SpecialFolder.Desktop,
            Environment.SpecialFolder.DesktopDirectory,
            Environment.SpecialFolder.Favorites,
            Environment.SpecialFolder.Fonts,
            Environment.SpecialFolder.History,
            Environment.SpecialFolder.InternetCache,
            Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolder.LocalizedResources,
            Environment.SpecialFolder.MyComputer,
            Environment.SpecialFolder.Personal,
            Environment.SpecialFolder.MyMusic,
            Environment.SpecialFolder.MyPictures,
            Environment.SpecialFolder.MyVideos,
            Environment.SpecialFolder.NetworkShortcuts,
            Environment.SpecialFolder.Personal,
            Environment.SpecialFolder.PrinterShortcuts,
            Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.ProgramFilesX86,
            Environment.SpecialFolder.Programs,
            Environment.SpecialFolder.Recent,
            Environment.SpecialFolder.Resources,
            Environment.SpecialFolder.SendTo,
            Environment.SpecialFolder.StartMenu,
            Environment.SpecialFolder.Startup,
            Environment.SpecialFolder.System,
            Environment.SpecialFolder.SystemX86,
            Environment.SpecialFolder.Templates,
            Environment.SpecialFolder.UserProfile,
            Environment.SpecialFolder.Windows
        };

    }
}
