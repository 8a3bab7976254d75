using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PrintDriverSettings64.Tests {
    public class ProgramTests {
        private readonly string registry = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // Starts the built exe under Mono with its own file registry, checks its exit code and returns what it traced.
        private string Run(string args, int exitCode) {
            ProcessStartInfo start = new ProcessStartInfo("mono", "PrintDriverSettings64.exe " + args);
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Error";
            using (Process process = Process.Start(start)) {
                string traced = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(exitCode, process.ExitCode);
                return traced;
            }
        }

        [Fact]
        public void InstallCreatesTheKeyAndTracesTheAccessControlFailure() {
            // Mono's registry has no access control, so the run fails at the first SetAccessControl.
            Assert.Contains("not supported on this platform", Run("install folder", 1));
            Assert.True(Directory.Exists(Path.Combine(registry, "LocalMachine", "software", "dordario")));
        }

        [Fact]
        public void OtherArgumentsDoNothing() {
            Assert.Equal("", Run("install", 0) + Run("remove folder", 0));
            Assert.False(Directory.Exists(Path.Combine(registry, "LocalMachine")));
        }
    }
}
