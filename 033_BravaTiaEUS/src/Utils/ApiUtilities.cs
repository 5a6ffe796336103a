/*
 * Exposes the running assembly's file version, which is read once when the class is first used.
 */
using System.Diagnostics;
using System.Reflection;

namespace BravaTia.EUS.Utils
{
    public class ApiUtilities
    {
        public static string EusVersion = GetEusVersion();

        private static string GetEusVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
            return fvi.FileVersion;
        }
    }
}
