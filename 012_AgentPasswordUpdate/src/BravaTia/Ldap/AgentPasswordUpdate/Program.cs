/*
 * Interactive console tool that rewrites encrypted passwords in two JSON config files in the
 * folder one level above the executable's directory. Option 1 updates CertPassword in
 * kestrel.config, option 2 updates Settings.Password in appsettings.json, and option 3 does both
 * in that order. Each branch reads its file, changes one value and overwrites the file, logging
 * and rethrowing any read or write failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.Ldap.Common;

namespace BravaTia.Ldap.AgentPasswordUpdate
{
    public class Program
    {
        /// <summary>
        /// Resolves the folder one level above the running executable's directory, and prints it
        /// before returning it.
        /// </summary>
        private static string LinuxParentDirectory()
        {
            string strParentDirectory = Directory.GetParent(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName)).FullName;
            Console.WriteLine(strParentDirectory);
            return strParentDirectory;
        }
        public static void Main(string[] args)
        {
            Console.WriteLine("Please select the operation you would like to perform. \r\n1. Change SSL certificate password.\r\n2. Change Directory Synchronization Service password that is being used for Directory Synchronization Agent connection.\r\n3. Both");
            // Separator placed between the folder and the file name when the two config paths are
            // built.
            string strSlash = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "\\" : "//";
            var strImput = Console.ReadLine();

            int choice;
            // Repeats the prompt until the input parses as an integer that is 1, 2 or 3, so input
            // such as "4" or "two" is rejected.
            while (!int.TryParse(strImput, out choice) || !new int[] { 1, 2, 3 }.Contains(choice))
            {
                Console.WriteLine("Please select an option from the ones presented above (1, 2 or 3).");
                strImput = Console.ReadLine();
            }
            // On Windows the parent is taken from the executable location, not the working directory.
            string strParentFolder = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 
				Directory.GetParent(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName)).FullName ?? "" : LinuxParentDirectory()?? "";

            // Choice 3 enters both this block and the next, so the certificate password is written
            // before the service password.
            if (choice == 1 || choice == 3)
            {
                Console.WriteLine("\nPlease provide the new SSL certificate password");
            strImput = Console.ReadLine();

                string strKestrelConfig = strParentFolder + strSlash + "kestrel.config";
                string strRawKestrelConfig;
                try
                {
                    Console.WriteLine("\nReading the file...");
                    strRawKestrelConfig = File.ReadAllText(strKestrelConfig);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"\nUnable to read the kestrel.config file, exception: {e}");
                    // Rethrowing ends the program here, so with choice 3 a failure in this block
                    // also skips the appsettings.json update.
                    throw;
                }

                // Only the four KestrelConfig properties survive the round trip, so any other keys
                // in kestrel.config are dropped when the object is serialized back.
                KestrelConfig kestrelConfigObject = JsonConvert.DeserializeObject<KestrelConfig>(strRawKestrelConfig);
                // The stored value is whatever Encryptor.Encrypt returns for the typed text, not
                // the plain password.
                kestrelConfigObject.CertPassword = Encryptor.Encrypt(strImput);

                try
                {
                    Console.WriteLine("\nWriting to the file...");
                    string strOutRawData = JsonConvert.SerializeObject(kestrelConfigObject);
                    File.WriteAllText(strKestrelConfig, strOutRawData);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"\nUnable to write to the kestrel.config file, exception: {e}");
                    throw;
                }
                Console.WriteLine($"\nSuccessfully overwritten kestrel config password.");
            }

            if (choice == 2 || choice == 3)
            {
                Console.WriteLine("\nPlease provide the Directory Synchronization Service password (it has to be the same as the one used to log in into Directory Synchronization Service");
                strImput = Console.ReadLine();
                string strAppSettings = strParentFolder + strSlash + "appsettings.json";
                string strRawAppSettings;
                try
                {
                    Console.WriteLine("\nReading the file...");
                    strRawAppSettings = File.ReadAllText(strAppSettings);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"\nUnable to read the appsettings.json file, exception: {e}");
                    throw;
                }

                // Keeping the whole file as a dictionary preserves top-level sections other than
                // Settings when it is rewritten.
                var appConfigBase = JsonConvert.DeserializeObject<Dictionary<string, object>>(strRawAppSettings);
                // Settings is re-parsed from its JSON text into a dictionary so one key can be
                // replaced; a file with no Settings key makes the indexer throw
                // KeyNotFoundException.
                var settingsConfig =
                    JObject.Parse(appConfigBase["Settings"].ToString()).ToObject<Dictionary<string, object>>();
                // For example {"Host":"h","Password":"old"} keeps Host and gets the encrypted
                // input as Password; a missing Password key is added.
                settingsConfig["Password"] = Encryptor.Encrypt(strImput);
                appConfigBase["Settings"] = settingsConfig;

                try
                {
                    Console.WriteLine("\nWriting to the file...");
                    string strOutRawData = JsonConvert.SerializeObject(appConfigBase, Formatting.Indented);
                    File.WriteAllText(strAppSettings, strOutRawData);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"\nUnable to write to the appsettings.json file, exception: {e}");
                    throw;
                }

                Console.WriteLine($"\nSuccessfully overwritten Directory Synchronization Service password.");
            }

            Console.WriteLine("Press any key to close the app...");
            // Waits for a key so the console window stays open to show the messages.
            Console.ReadKey();
        }
    }
}
