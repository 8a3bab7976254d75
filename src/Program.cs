/*
 * Installer helper: given "install" and a second argument, it creates a key under HKLM and a DPP
 * subkey, grants the built-in Administrators group full control on both, and writes the second
 * argument plus fixed values into the subkey. The group's account name comes from its well-known
 * SID, so the rule works under localized account names. Any failure goes to trace output and sets
 * exit code 1.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;

namespace PrintDriverSettings64 {
    internal static class Program {
        public static string GetNameFromSID(SecurityIdentifier sid) {
            // Translate throws when the SID cannot be mapped; in Main that lands in the catch and
            // yields exit code 1.
            return sid.Translate(typeof(NTAccount)).ToString();
        }

        [STAThread]
        private static void Main(string[] args) {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // With fewer than two arguments, or a first argument other than "install", nothing is
            // written and the exit code stays 0.
            if (2 <= args.Length) {
                try {
                    if (args[0].Equals("install", StringComparison.CurrentCultureIgnoreCase)) {
                        SecurityIdentifier sid = new SecurityIdentifier("S-1-5-32-544");
                        string name = GetNameFromSID(sid);
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DORDARIO", RegistryKeyPermissionCheck.Default)) {
                            // This starts from an empty rule set, unlike the DPP step, which adds
                            // to the subkey's current rules.
                            RegistrySecurity security = new RegistrySecurity();
                            RegistryAccessRule accessRule = new RegistryAccessRule(name, RegistryRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
                            security.AddAccessRule(accessRule);
                            key.SetAccessControl(security);
                        }
                        // Deleting first drops values left by an earlier run; a missing subkey
                        // throws, and that is ignored.
                        try {
                            Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\DORDARIO\DPP");
                        } catch {
                        }
                        using (RegistryKey dppKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DORDARIO\DPP", RegistryKeyPermissionCheck.Default)) {
                            RegistrySecurity accessControl = dppKey.GetAccessControl();
                            RegistryAccessRule dppRule = new RegistryAccessRule(name, RegistryRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
                            accessControl.AddAccessRule(dppRule);
                            dppKey.SetAccessControl(accessControl);
                            dppKey.SetValue("Temporary", args[1], RegistryValueKind.String);
                            dppKey.SetValue("Application", "", RegistryValueKind.String);
                            dppKey.SetValue("Retain", 0, RegistryValueKind.DWord);
                            dppKey.SetValue("Yes", 0, RegistryValueKind.DWord);
                        }
                    }
                } catch (Exception exception) {
                    Trace.WriteLine(exception.Message);
                    Environment.ExitCode = 1;
                }
            }
        }
    }
}
