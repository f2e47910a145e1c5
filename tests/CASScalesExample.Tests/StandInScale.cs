/*
 * Starts and stops the scale process the tests connect to, and redirects the program's scale
 * addresses to this machine. Parallel runs are off because every instance uses port 20304 and
 * tests share the static Settings and Lib.CAS state.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CASScalesExample.Tests
{
    /// <summary>The stand-in scale of stubs/, started on 127.0.0.1:20304 for one test.</summary>
    public sealed class StandInScale : IDisposable
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        private readonly Process process;

        public StandInScale()
        {
            process = Process.Start(new ProcessStartInfo(Path.Combine(Folder, "scale"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // ReadLine blocks until the process prints its first line. A null result means its
            // output closed before any line was printed.
            if (process.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("The stand-in scale did not start: is port 20304 taken?");
            }
        }

        /// <summary>Points the program's scale addresses at this machine.</summary>
        public static void PointSettingsHere()
        {
            // Reflection reaches the Settings type in frmMain's assembly, and its static Default
            // instance takes the new values.
            var settings = (SettingsBase)typeof(frmMain).Assembly
                .GetType("CASScalesExample.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings["LP16IP"] = "127.0.0.1";
            settings["CL5000IP"] = "127.0.0.1";
        }

        public void Dispose()
        {
            process.Kill();
            // Waiting for exit frees the port before the next test starts another process.
            process.WaitForExit();
            Lib.CAS.DisconnectAll();
        }
    }
}
