using System;
using System.IO;

namespace Branelia.DiagnosticTool.Essentials
{
    /// <summary>
    /// The program's data folder (database, users' files, token.txt, firmware) in the user's local
    /// application data, created on first use.
    /// </summary>
    public static class LocalDataProvider
    {
        private const string RootFolder = "Branelia";
        private const string ProgramFolder = "DiagnosticTool";

        public static string GetRoot(string subfolder = null)
        {
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), RootFolder, ProgramFolder);
            var path = string.IsNullOrEmpty(subfolder) ? root : Path.Combine(root, subfolder);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
