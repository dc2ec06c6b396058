/*
 * Rebuilds the startup arguments into one command line, ends any running "EVVETIA Updater"
 * processes, then checks three update channels in a fixed order: updater, assist, then data. The
 * first channel that reports an update opens its own window, starts DoUpdate there and stops the
 * chain. Only when no channel has an update, or any step throws, is the Java program launched and
 * the application shut down. Each channel reads its repository from app settings and compares it
 * with a local version file.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using QuavoTro;

namespace KIM_Assist {
   /// <summary>
   /// Interaction logic for App.xaml
   /// </summary>
   public partial class App : Application {
      string argsLine = " ";
      string dataVersionPath = ".\\data\\data.xml";
      string assistVersionPath = ".\\assist.xml";
      string updaterVersionPath = ".\\updater\\updater.xml";

      private async void App_Startup(object sender, StartupEventArgs e) {
         for (int i = 0; i != e.Args.Length; ++i) {
            string[] argSplit = e.Args[i].Split('=');
            if (argSplit.Length == 2) {
               // For example, name=Jo Doe becomes name="Jo Doe", while a=b=c splits into three
               // parts and is appended unchanged.
               argsLine += " " + argSplit[0] + "=\"" + argSplit[1] +"\"";
            }
            else {
               argsLine += " " + e.Args[i];
            }
         }

         try {
            foreach(Process item in Process.GetProcessesByName("EVVETIA Updater"))
            {
               item.Kill();
               item.WaitForExit();
            }

            // Each check runs only if the previous one found nothing, so at most one update window
            // opens per start.
            if (!await UpdateUpdater()) {
               if (!await UpdateAssist()) {
                  if (!await UpdateData()) {
                     LaunchProgram();
                  }
               }
            }
         }
         catch (Exception) {
            // An exception from killing a process or from any update check still starts the
            // program, just without updating.
            LaunchProgram();
         }
      }

      private void LaunchProgram() {
         if (!QuavoTro.Shell.RunJavaProgram(argsLine)) {
            MessageBox.Show("Die Datei data.xml ist nicht vorhanden. KIM Assist kann nicht gestartet werden.");
         }
         // Shutdown runs even after a failed launch, once the message box is closed.
         Application.Current.Shutdown();
      }


      private async Task<bool> UpdateUpdater() {
         string repo = GetSetting("updateUpdater");
         Updater up = new Updater(repo, updaterVersionPath, "/package/version");
         QuavoTro.models.UpdateResponse ur = await up.CheckForUpdate();
         if (ur != null && ur.updateAvailable) {
            UpdateWindow win = new UpdateWindow() { args=argsLine, updater=up };
            win.Show();
            win.DoUpdate(ur.remoteVersion.version);
         }
         // A null response counts as "no update", which lets the chain move on to the next
         // channel.
         return ur != null && ur.updateAvailable;
      }

      private async Task<bool> UpdateAssist() {
         string repo = GetSetting("updateAssist");
         Updater up = new Updater(repo, assistVersionPath, "/package/version");
         QuavoTro.models.UpdateResponse ur = await up.CheckForUpdate();
         if (ur != null && ur.updateAvailable) {
            AssistWindow win = new AssistWindow() { args=argsLine, updater=up };
            win.Show();
            win.DoUpdate(ur.remoteVersion.version);
         }
         return ur != null && ur.updateAvailable;
      }

      private async Task<bool> UpdateData() {
         string repo = GetSetting("updateData");
         // Unlike the other two channels, the data channel looks up its version under a different
         // path.
         Updater up = new Updater(repo, dataVersionPath, "/evvetia-assist/version");
         QuavoTro.models.UpdateResponse ur = await up.CheckForUpdate();
         if (ur != null && ur.updateAvailable) {
            MainWindow win = new MainWindow() { args=argsLine, updater=up };
            win.Show();
            win.DoUpdate(ur.remoteVersion.version);
         }
         return ur != null && ur.updateAvailable;
      }

      public string GetSetting(string key) {
         // For a key that is missing from appSettings this returns null, and that null is passed
         // to Updater as the repository.
         return ConfigurationManager.AppSettings[key];
      }
   }
}
