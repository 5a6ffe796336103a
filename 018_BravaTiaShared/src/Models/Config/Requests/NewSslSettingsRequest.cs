/*
 * SSL settings request with a flag, an uploaded certificate file and its password.
 */
using Microsoft.AspNetCore.Http;

namespace BravaTia.Shared.Models.Config.Requests;

public class NewSslSettingsRequest
{
    public bool UseSsl { get; set; }
    
    private string _certificatePassword = "";

    public string CertificatePassword
    {
        get => _certificatePassword;
        // Null and empty input both store "", so the getter never returns null.
        set => _certificatePassword = string.IsNullOrEmpty(value) ? "" : value;
    }

    public IFormFile Certificate { get; set; }
}
