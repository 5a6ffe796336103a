/// <summary>
/// Shape of kestrel.config; CertPassword holds the encrypted certificate password.
/// </summary>
public class KestrelConfig
{
    public int Port { get; set; }
    public bool UseSsl { get; set; }
    public string CertFileName { get; set; }
    public string CertPassword { get; set; }
}
