/*
 * Checks that the shell takes its Java run command from data\data.xml under the working directory:
 * with no such file, RunJavaProgram returns false, and once the file is written its dir, exe and
 * args elements come back as dictionary entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuavoTro;
using Xunit;

namespace Tests
{
    public class ShellTests
    {
        // Shell reads .\data\data.xml from the working directory, as the launcher runs it.
        [Fact]
        public void JavaRunCommandComesFromDataXml()
        {
            string previous = Environment.CurrentDirectory;
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "data"));
            // The working directory is process-wide, so finally restores it even when an assertion
            // fails; otherwise later tests would run inside the deleted folder.
            Environment.CurrentDirectory = root;
            try
            {
                Assert.False(Shell.RunJavaProgram(" user=\"x\""));

                File.WriteAllText(Path.Combine(root, "data", "data.xml"),
                    "<evvetia-assist><version>1.0.0</version><dir>jre\\bin</dir><exe>java.exe</exe><args>-jar assist.jar</args></evvetia-assist>");
                Dictionary<string, string> run = Shell.GetJavaRunCommand();
                Assert.Equal("jre\\bin", run["dir"]);
                Assert.Equal("java.exe", run["exe"]);
                Assert.Equal("-jar assist.jar", run["args"]);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(root, true);
            }
        }
    }
}
