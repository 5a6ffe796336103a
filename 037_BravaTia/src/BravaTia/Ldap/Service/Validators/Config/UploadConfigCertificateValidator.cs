/*
 * Checks an uploaded certificate file before use: its declared content type must be exactly
 * "application/x-pkcs12", and its length must be at most 5,242,880 bytes. Both rules run
 * independently, so a file can fail both. PreValidate stops validation with code 400 when no file
 * is supplied, so the rules never read properties of a null file.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;

namespace BravaTia.Ldap.Service.Validators.Config
{
	public class UploadConfigCertificateValidator : AbstractValidator<IFormFile>
	{
		public UploadConfigCertificateValidator()
		{
			// The comparison is exact and case-sensitive and uses only the client-declared content
			// type, not the file's bytes.
			RuleFor(x => x.ContentType).Must(m => { return m == "application/x-pkcs12"; }).WithErrorCode("400").WithMessage("Please provide a certificate in PFX format.");
			// 5242880 is 5 × 1024 × 1024, the 5 MB in the message, and a file of exactly that size
			// passes.
			RuleFor(x => x.Length).LessThanOrEqualTo(5242880).WithErrorCode("400").WithMessage("Certificate file should be up to 5 MB in size.");
		}

		public bool IsCertificateValid(IFormFile certificate, out ValidationResult validationResult)
		{
			validationResult = Validate(certificate);
			return validationResult.IsValid;
		}

		protected override bool PreValidate(ValidationContext<IFormFile> context, ValidationResult result)
		{
			if (context.InstanceToValidate == null)
			{
				result.Errors.Add(new ValidationFailure("", "Please provide a certificate") { ErrorCode = "400" });
				return false;
			}

			return true;
		}
	}
}
