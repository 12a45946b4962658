// Stand-in for the SimpleFileBrowser package: the load dialog stays open until the host answers it
// with "pick FOLDER" or "cancel".
using System.Collections;
using System.IO;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;
            public Filter(string name, params string[] extensions) { this.name = name; this.extensions = extensions; }
        }

        /// <summary>The title of the open dialog, or null.</summary>
        internal static string openTitle;
        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        /// <summary>Filters apply to picking files; the host only picks folders, so they are not kept.</summary>
        public static bool SetFilters(bool showAllFilesFilter, params Filter[] filters) => true;

        public static bool AddQuickLink(string name, string path, object icon = null) => Directory.Exists(path);

        public static IEnumerator WaitForLoadDialog(bool folderMode, bool allowMultiSelection, string initialPath, string title, string loadButtonText)
        {
            Success = false;
            Result = null;
            openTitle = title;
            while (openTitle != null) yield return null;
        }

        /// <summary>Closes the dialog with the folder picked, or cancelled when folder is null.</summary>
        internal static void Answer(string folder)
        {
            Success = folder != null;
            Result = folder == null ? null : new[] { folder };
            openTitle = null;
        }
    }
}
