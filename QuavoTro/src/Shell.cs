/*
 * Launches bundled executables as child processes relative to the application base directory,
 * blocking until each exits. For the Java program, the folder, executable and leading arguments
 * come from data\data.xml. Each launcher turns any exception into a false result instead of
 * letting it propagate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace QuavoTro
{
    public class Shell
    {
        public static bool RunJavaProgram(string userArgs)
        {
            try
            {
                // Set UP Request
                Dictionary<string, string> runSettings = GetJavaRunCommand();
                // The configured args are joined to userArgs with no separator, so one of them
                // must supply the spacing. Missing XML, an absent node or a failed start all end
                // in false.
                ExecuteCommand(@"data\" + runSettings["dir"], runSettings["exe"], runSettings["args"] + userArgs);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RunApplyUpdateCommand(string userArgs)
        {
            try
            {
                // Set UP Request
                ExecuteCommand("updater", "EVVETIA Updater.exe", userArgs);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RunEVVETIAAssistCommand(string userArgs)
        {
            try
            {
                // Set UP Request
                ExecuteCommand("../", "EVVETIA Assist.exe", userArgs);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void ExecuteCommand(string dir, string exe, string args)
        {
            // dir is joined to the base directory with a trailing backslash; for example,
            // "updater" gives "<base>updater\", which serves as both the working directory and the
            // executable's folder.
            string workingDirectory = AppDomain.CurrentDomain.BaseDirectory + dir + @"\";
            Process cmd = Process.Start(new ProcessStartInfo(workingDirectory + exe, args)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = workingDirectory,
                RedirectStandardError = true,
                RedirectStandardOutput = false,
            });
            // Stderr is read to the end before WaitForExit, so a child writing a lot of error
            // output cannot stall on a full pipe while this side waits.
            string errors = cmd.StandardError.ReadToEnd();
            cmd.WaitForExit();
            cmd.Close();
        }

        public static Dictionary<string, string> GetJavaRunCommand()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            XmlDocument d = new XmlDocument();
            // This path resolves against the process's current directory, not the application base
            // directory that ExecuteCommand uses.
            d.Load(@".\data\data.xml");
            XmlNode dirNode = d.DocumentElement.SelectSingleNode("/evvetia-assist/dir");
            XmlNode exeNode = d.DocumentElement.SelectSingleNode("/evvetia-assist/exe");
            XmlNode argsNode = d.DocumentElement.SelectSingleNode("/evvetia-assist/args");
            // If a node is absent, InnerText throws a NullReferenceException, which the launcher's
            // catch turns into false.
            settings.Add("dir", dirNode.InnerText);
            settings.Add("exe", exeNode.InnerText);
            settings.Add("args", argsNode.InnerText);

            return settings;
        }
    }
}
