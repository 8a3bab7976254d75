using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PrintDriverSettings64.Tests {
    public class ProgramTests {
        private readonly string registry = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // Starts the built exe under Mono with its own file registry and returns what it traced.
        private string Run(string args) {
            ProcessStartInfo start = new ProcessStartInfo("mono", "PrintDriverSettings64.exe " + args);
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Error";
            using (Process process = Process.Start(start)) {
                string traced = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return traced;
            }
        }

        [Fact]
        public void InstallCreatesTheKeyAndTracesTheAccessControlFailure() {
            Assert.NotEqual("", Run("install folder").Trim());
            Assert.True(Directory.Exists(Path.Combine(registry, "LocalMachine", "software", "dordario")));
        }

        [Fact]
        public void OtherArgumentsDoNothing() {
            Assert.Equal("", Run("install") + Run("remove folder"));
            Assert.False(Directory.Exists(Path.Combine(registry, "LocalMachine")));
        }
    }
}
