using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// File helpers shared by the main form, the solution manager and the property pages.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// Tells a project from a master project by the "Type:" line of the zip comment that
        /// Project and Solution write on save. A file that is no zip, or whose type is neither
        /// the solution type nor a known model, is Unknown.
        /// </summary>
        public static ProntoFileType GetProntoFileType(string filePath)
        {
            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return ProntoFileType.Unknown;

            string comments = Zip.GetZipComments(filePath);
            if (String.IsNullOrEmpty(comments))
                return ProntoFileType.Unknown;

            foreach (string line in comments.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                string[] data = line.Split(new char[] { ':' }, 2);
                if (data.Length < 2 || data[0] != "Type")
                    continue;
                if (data[1] == Solution.SOLUTION_TYPE_STRING)
                    return ProntoFileType.Solution;
                if (Project.GetProntoTypeFromString(data[1]) != ProntoType.Unknown)
                    return ProntoFileType.Project;
                break;
            }
            return ProntoFileType.Unknown;
        }

        /// <summary>
        /// The file a script is saved to and reloaded from: its script name with ".js" in the
        /// ProntoScripts folder. Returns null, after telling the user, when the name is no valid
        /// script name.
        /// </summary>
        private static string GetProntoScriptFilePath(ICfProntoScriptElement element)
        {
            string name = element.ProntoScriptName;
            if (String.IsNullOrEmpty(name) || !Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                MessageBox.Show(Program.RM.GetString("ProntoScriptNameNotValidFormat"),
                    Program.RM.GetString("ProntoScriptNameNotValidTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return Path.Combine(Project.ProntoScriptsFolderPath, name + ".js");
        }

        /// <summary>
        /// Writes the element's script to its file so that it can be edited outside the editor.
        /// </summary>
        public static void WriteProntoScriptElementToFile(ICfProntoScriptElement element)
        {
            string path = GetProntoScriptFilePath(element);
            if (path == null)
                return;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, element.ProntoScript ?? String.Empty);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the element's script back from its file and sets it through an undoable command.
        /// </summary>
        public static void ReadProntoScriptElementFromFile(ICfProntoScriptElement element, CommandManager commandManager)
        {
            string path = GetProntoScriptFilePath(element);
            if (path == null)
                return;
            if (!File.Exists(path))
            {
                MessageBox.Show(Program.RM.GetString("ProntoScriptFileNotFoundWarning") + "\n" + path,
                    Program.RM.GetString("ProntoScriptFileNotFoundTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string script = File.ReadAllText(path);
            Command command = null;
            if (element is Activity)
                command = new ActivityProntoScriptCommand((Activity)element, script);
            else if (element is Page)
                command = new PageProntoScriptCommand((Page)element, script);
            else if (element is HardKey)
                command = new HardKeyProntoScriptCommand((HardKey)element, script);
            else if (element is ButtonItem)
                command = new ButtonProntoScriptCommand((ButtonItem)element, script);

            if (command != null && !commandManager.SubmitCommand(element, command))
                command.Dispose();
        }
    }
}
