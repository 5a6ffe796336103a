/*
 * Validates a request to change SSL settings, and only when UseSsl is set. Such a request needs a
 * certificate and a password, and the file must be a PKCS#12 upload of at most 5 MB. The password
 * must also open that certificate. The later rules are guarded so they see a non-null certificate,
 * and the password check runs only when the type, size and presence checks would pass.
 */
using FluentValidation;
using Microsoft.AspNetCore.Http;
using BravaTia.Shared.Models.Config.Requests;
using System.Security.Cryptography.X509Certificates;

namespace BravaTia.EUS.Services.Validators
{
    public class NewSslSettingsRequestValidator : ValidatorBase.ValidatorBase<NewSslSettingsRequest>
    {
        private string _certificateMimeType = "application/x-pkcs12";
        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880 bytes, the limit named in the size message.
        /// </summary>
        private int _maximumAllowedCertificateSize = 5 * 1024 * 1024;

        /// <summary>
        /// Reads the whole upload into memory and tries to open it as an X509Certificate2 with the
        /// given password. Building the object is the test, and the object is not kept.
        /// </summary>
        private bool IsCertificatePasswordValid(IFormFile file, string password)
        {
            try
            {
                var contentBytes = new byte[] { };
                using (var ms = new MemoryStream())
                {
                    file.CopyTo(ms);
                    contentBytes = ms.ToArray();
                }

                new X509Certificate2(contentBytes, password);

            }
            catch (System.Security.Cryptography.CryptographicException ce)
            {
                // Only a CryptographicException whose HResult has 0x0056 in its low 16 bits
                // returns false. Any other such error falls through to true, and other exception
                // types propagate.
                if ((ce.HResult & 0xFFFF) == 0x0056)
                {
                    return false;
                }
            }

            return true;
        }

        public NewSslSettingsRequestValidator()
        {
            When(w => w.UseSsl, () =>
            {
               RuleFor(r => r.Certificate)
                    .NotNull()
                    .WithMessage("Please provide an SSL certificate if you want to enable SSL")
                    .WithErrorCode("400");

                RuleFor(r => r.CertificatePassword)
                    .NotEmpty()
                    .WithErrorCode("400")
                    .WithMessage("Please provide an SSL Certificate Password if you want to enable SSL");

                // The uploaded ContentType must equal the PKCS#12 MIME type exactly.
                RuleFor(x => x.Certificate)
                    .Must(m => m.ContentType == _certificateMimeType)
                    .WithErrorCode("400")
                    .WithMessage("Please provide a certificate in PFX format")
                    .When(w => w.Certificate is not null, ApplyConditionTo.AllValidators);

                // The null guard applies to all validators, so Certificate.Length is not read when
                // no file was uploaded.
                RuleFor(r => r.Certificate.Length)
                   .LessThanOrEqualTo(_maximumAllowedCertificateSize)
                   .WithErrorCode("400")
                   .WithMessage("Certificate file should be up to 5 MB in size.")
                   .When(w => w.Certificate is not null, ApplyConditionTo.AllValidators);

                // The guard repeats the earlier checks, so a missing, wrong-type or oversized file
                // or an empty password is not also reported as a bad password.
                RuleFor(r => new { r.Certificate, r.CertificatePassword })
                    .Must(m => IsCertificatePasswordValid(m.Certificate, m.CertificatePassword))
                    .WithMessage("Provided certificate password is invalid for the provided certificate.")
                    .WithErrorCode("400")
                    .When(w => w.Certificate is not null && !string.IsNullOrEmpty(w.CertificatePassword) && w.Certificate.ContentType == _certificateMimeType && w.Certificate.Length <= _maximumAllowedCertificateSize, ApplyConditionTo.AllValidators);
            });
        }

    }
}
