/*
 * Downloads the data package for a given version and shows its progress. It can then wipe the data
 * folder, unpacks the archive into it, deletes the archive, launches the program with args and
 * shuts down. The updater field and args must be set before DoUpdate. The download callbacks drive
 * every later step, and the window's controls are only changed through the dispatcher.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows;
using QuavoTro;

namespace KIM_Assist {
   /// <summary>
   /// Interaction logic for MainWindow.xaml
   /// </summary>
   public partial class MainWindow : Window {
      public string args = "";
      public Updater updater;

      public MainWindow() {
         this.InitializeComponent();
      }

      public void DoUpdate(string version) {
         updater.DownloadZip(version, "data.zip", DownloadProgressChanged, DownloadFileCompleted);
      }

      private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
         double bytesIn = e.BytesReceived;
         double totalBytes = e.TotalBytesToReceive;
         // For example, 300 of 1200 bytes yields 25, and the label and the bar both get the same
         // truncated whole number.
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

            try {
               if (File.Exists("assist.xml")) {
                  System.Xml.XmlDocument updateData = new System.Xml.XmlDocument();
                  updateData.Load("assist.xml");
                  
                  // The data folder is emptied only when assist.xml exists, its /package/cleanData
                  // node reads exactly "yes" and the folder exists; it is then recreated so the
                  // extraction target is present.
                  System.Xml.XmlNode cleanData = updateData.DocumentElement.SelectSingleNode("/package/cleanData");
                  if (cleanData != null && cleanData.InnerText == "yes" && Directory.Exists("data")) {
                     Directory.Delete("data", true);
                     Directory.CreateDirectory("data");
                  }
               }
            }
            catch {
            }

            using (ZipArchive archive = ZipFile.OpenRead("data.zip")) {
               Zip.ExtractToDirectory(archive, "data", true);
            }

            // The using block has already closed the archive at this point, which is what lets
            // data.zip be deleted.
            FileInfo fileInfo = new FileInfo(@"data.zip");
            if (fileInfo.Exists) {
               fileInfo.Delete();
            }

            this.Dispatcher.Invoke(() => {
               WaitText.Content = "Anwendung gestartet. Sie können diesen Dialog jetzt beenden.";
            });

            if (!QuavoTro.Shell.RunJavaProgram(args)) {
               MessageBox.Show("Die Datei data.xml ist nicht vorhanden. KIM Assist kann nicht gestartet werden.");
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
