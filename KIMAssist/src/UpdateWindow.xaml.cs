/*
 * Downloads the updater package for a given version and shows its progress in this window. It then
 * unpacks the package into the updater folder, runs the apply-update command and shuts the
 * application down. The updater field and args must be set before DoUpdate, which hands both
 * callbacks to DownloadZip.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;

namespace KIM_Assist {
   /// <summary>
   /// Interaction logic for UpdateWindow.xaml
   /// </summary>
   public partial class UpdateWindow : Window {
      public string args = "";
      public QuavoTro.Updater updater;

      public UpdateWindow() {
         this.InitializeComponent();
      }

      public void DoUpdate(string version) {
         updater.DownloadZip(version, "updater.zip", DownloadProgressChanged, DownloadFileCompleted);
      }

      private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
         double bytesIn = e.BytesReceived;
         double totalBytes = e.TotalBytesToReceive;
         // For example, 1 of 3 bytes gives 33.33, shown as 33%.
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

            // The wait text set below only appears after ExtractZip has returned.
            updater.ExtractZip("updater.zip", "updater");

            this.Dispatcher.Invoke(() => {
               WaitText.Content = "Extracting zip";
            });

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
