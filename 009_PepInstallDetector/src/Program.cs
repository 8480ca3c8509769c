/*
 * Scans the subkey names under the machine-wide Uninstall registry key for one made of the given
 * product name, an optional space and a number, and prints the first whose number falls in the
 * requested range. Arguments are the product name, a minimum number and an optional maximum. Any
 * other argument count does nothing.
 */
using Microsoft.Win32;
using System;
using System.Text.RegularExpressions;

namespace PepInstallDetector
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                if (args.Length >= 2 && args.Length <= 3)
                {
                    string uninstallRoot = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
                    string productName = args[0];
                    // Non-numeric or out-of-range text throws here and ends in the catch below
                    // with exit code -1.
                    int lowVersion = Convert.ToInt16(args[1]);
                    // -1 means no upper bound.
                    int hiVersion = -1;
                    if (args.Length == 3)
                    {
                        hiVersion = Convert.ToInt16(args[2]);
                    }

                    // Example: product "Foo" matches "Foo 12" and "foo12" but not "Foo 1.2".
                    Regex regexExpression = new Regex("^" + productName + " ?([0-9]+)$", RegexOptions.IgnoreCase);

                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallRoot);
                    if (rk == null)
                    {
                        Environment.ExitCode = -2;
                        Console.WriteLine("Error getting registry path.");
                        return;
                    }
                    foreach (string name in rk.GetSubKeyNames())
                    {
                        Match ma = regexExpression.Match(name);
                        if (ma.Success)
                        {
                            int version = Convert.ToInt16(ma.Groups[1].Value.ToString());
                            bool match = false;
                            // With bounds 10 and 12, only 10 through 12 match; with no maximum,
                            // any number from 10 up matches.
                            if (version >= lowVersion)
                            {
                                if (hiVersion != -1)
                                {
                                    match = version <= hiVersion;
                                }
                                else
                                    match = true;
                            }
                            if (match)
                            {
                                // When no subkey matches, nothing is printed and the exit code
                                // stays 0.
                                Console.Write(name);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Environment.ExitCode = -1;
                Console.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
            }
        }
    }
}
