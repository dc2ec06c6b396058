/*
 * Downloads an assist package for a given version through a shared Updater and shows its progress
 * in this window. Afterwards it moves the downloaded archive into the updater folder, runs the
 * apply-update command and shuts the application down. The caller must set updater, and args if
 * needed, before calling DoUpdate. The two callbacks passed to DownloadZip carry the rest of the
 * flow.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;

namespace KIM_Assist {
   /// <summary>
   /// Interaction logic for AssistWindow.xaml
   /// </summary>
   public partial class AssistWindow : Window {
      public string args = "";
      public QuavoTro.Updater updater;

      public AssistWindow() {
         this.InitializeComponent();
      }

      public void DoUpdate(string version) {
         updater.DownloadZip(version, "assist.zip", DownloadProgressChanged, DownloadFileCompleted);
      }

      private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
         double bytesIn = e.BytesReceived;
         double totalBytes = e.TotalBytesToReceive;
         // Whole-percent progress: for example, 512 of 2048 bytes gives 25, and truncation shows
         // 99.9 as 99; the dispatcher carries the control updates to the window's thread.
         double percentage = bytesIn / totalBytes * 100;

         this.Dispatcher.Invoke(() => {
            Percent.Content = Convert.ToInt32(Math.Truncate(percentage)) + "%";
            DownloadProgress.Value = Convert.ToInt32(Math.Truncate(percentage));
         });
      }

      private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
         if (e.Error == null) {
            this.Dispatcher.Invoke(() => {
               Text.Visibility = Visibility.Hidden;
               DownloadProgress.Visibility = Visibility.Hidden;
               Wait.Visibility = Visibility.Visible;
            });

            // Any older copy is removed first, because FileInfo.MoveTo fails when the destination
            // file already exists.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(@"updater/assist.zip");
            if (fileInfo.Exists) {
               fileInfo.Delete();
            }

            System.IO.FileInfo fileInfoAssist = new System.IO.FileInfo(@"assist.zip");
            if (fileInfoAssist.Exists) {
               fileInfoAssist.MoveTo(@"updater/assist.zip");
            }

            if (!QuavoTro.Shell.RunApplyUpdateCommand(args)) {
               MessageBox.Show("Failed to update the updater.");
            }

            this.Dispatcher.Invoke(() => {
               Application.Current.Shutdown();
               this.Close();
            });
            return;
         }
         else if (!QuavoTro.Shell.RunJavaProgram(args)) {
            MessageBox.Show("Die Datei data.xml ist nicht vorhanden. KIM Assist kann nicht gestartet werden.");
         }
         
         this.Dispatcher.Invoke(() => {
            Application.Current.Shutdown();
            this.Close();
         });
      }
   }
}
