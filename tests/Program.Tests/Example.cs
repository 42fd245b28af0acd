using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Program.Tests
{
    /// <summary>
    /// Runs the example host as a user does: a script of commands in, the printed screen out.
    /// </summary>
    public static class Example
    {
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The printed screen; with withLog, the game's log (standard error) follows it.</summary>
        public static string Run(string dataDir, string script, string args = "", bool withLog = false)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "example.dll")}\" --data \"{dataDir}\" {args}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = dataDir,
            };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(script.Replace("\r", ""));
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return withLog ? output + error.Result : output;
            }
        }

        /// <summary>Writes LocalData.cfg the way LocalDataManager saves it.</summary>
        public static void WriteLocalData(string dataDir, Dictionary<string, object> data)
        {
            using (var file = File.Create(Path.Combine(dataDir, "LocalData.cfg")))
            {
                new BinaryFormatter().Serialize(file, data);
            }
        }

        /// <summary>The text of the last `show` block that follows the given command.</summary>
        public static string After(string output, string command)
        {
            int i = output.LastIndexOf("> " + command, StringComparison.Ordinal);
            return i < 0 ? "" : output.Substring(i);
        }
    }
}
