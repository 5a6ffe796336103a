namespace BravaTia.ExtPlatformService.Models.Interface
{
    /// <summary>
    /// Symmetric encryption of stored secrets; Key and Iv are set before use.
    /// </summary>
    public interface ICryptoService
    {
        byte[] Key { get; set; }
        byte[] Iv { get; set; }
        string Encrypt(string text);
        string Decrypt(string text);
    }
}
