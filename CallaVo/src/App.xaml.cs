/*
 * Relaunches the program named "EVVETIA Assist" after an update: startup quotes the values of
 * name=value arguments, ends running processes of that name, unpacks assist.zip from the working
 * directory into its parent when it exists, then restarts with the rebuilt arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;

namespace CallaVo {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        private string zipPath = @"assist.zip";

        private string argsLine = " ";

        private void App_Startup(object sender, StartupEventArgs e) {
            for (int i = 0; i < e.Args.Length; i++) {
                string[] argSplit = e.Args[i].Split('=');
                // Only arguments with exactly one '=' get their value quoted, so "dir=C:\a b"
                // becomes dir="C:\a b" while "a=b=c" is appended unchanged.
                if (argSplit.Length == 2) {
                    argsLine += " " + argSplit[0] + "=\"" + argSplit[1] + "\"";
                } else {
                    argsLine += " " + e.Args[i];
                }
            }
            // Errors while listing or killing processes are swallowed, so the update and restart
            // still run.
            try {
                foreach (Process p in Process.GetProcessesByName("EVVETIA Assist")) {
                    p.Kill();
                    p.WaitForExit();
                }
            }catch{}
            applyUpdate();
        }

        private void applyUpdate() {
            FileInfo fi = new FileInfo(zipPath);
            if (fi.Exists) {
                using (ZipArchive archive = ZipFile.OpenRead(zipPath)) {
                    QuavoTro.Zip.ExtractToDirectory(archive, "../", true);
                }
                // Deleting the archive keeps a later start from unpacking it again.
                fi.Delete();
            }
            if (!QuavoTro.Shell.RunEVVETIAAssistCommand(argsLine)) {
                MessageBox.Show("Failed to restart EVVETIA Assist after update.");
            }
        }
    }
}
