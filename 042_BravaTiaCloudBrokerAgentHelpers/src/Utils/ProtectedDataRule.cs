using System.Text;

namespace BravaTia.CloudBrokerAgent.Helpers.Utils;

/// <summary>
/// Keeps the protected credential list encrypted in one file; the length written is returned so
/// that a read can tell a whole file from a damaged or foreign one.
/// </summary>
public static class ProtectedDataRule
{
    public static (bool Success, int Length) WriteProtectedData(string data, string path)
    {
        try
        {
            var bytes = CredentialEncryptionModel.EncryptData(Encoding.UTF8.GetBytes(data));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            File.WriteAllBytes(path, bytes);
            return (true, bytes.Length);
        }
        catch (Exception)
        {
            return (false, 0);
        }
    }

    public static (bool Success, string Data) ReadProtectedData(string path, int length)
    {
        try
        {
            var bytes = File.ReadAllBytes(path);
            if (bytes.Length != length)
            {
                return (false, null);
            }

            return (true, Encoding.UTF8.GetString(CredentialEncryptionModel.DecryptData(bytes)));
        }
        catch (Exception)
        {
            return (false, null);
        }
    }

    public static void DeleteProtectedData(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
