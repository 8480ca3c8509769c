using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Setup.Tests
{
    /// <summary>Runs a program of the suite under Mono from the test output folder, or code in a domain with its own config file.</summary>
    static class Programs
    {
        public static int Run(string exe, string args, out string output, IDictionary<string, string> env = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            if (env != null)
                foreach (var pair in env) info.EnvironmentVariables[pair.Key] = pair.Value;
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "setup-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a static method in a new domain whose application config is configFile; returns what it stored as "result".</summary>
        public static string InDomain(string configFile, CrossAppDomainDelegate code)
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile,
            };
            AppDomain domain = AppDomain.CreateDomain("config-" + Guid.NewGuid().ToString("N"), null, setup);
            try
            {
                domain.DoCallBack(code);
                return domain.GetData("result") as string;
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
