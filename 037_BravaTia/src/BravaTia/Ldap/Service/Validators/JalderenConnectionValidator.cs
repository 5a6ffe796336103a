using FluentValidation;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;

namespace BravaTia.Ldap.Service.Validators
{
  public class JalderenConnectionValidator:AbstractValidator<JalderenConnectionServiceConfigDto>
  {
      public JalderenConnectionValidator()
      {
         // Cascade Stop means an empty host reports only "required" and never reaches the scheme
         // check, so Contains is never called on a missing value.
         RuleFor(x => x.JalderenServiceHost).Cascade(CascadeMode.Stop)
          .NotEmpty().WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
          .WithMessage("JalderenServiceHost required")
          .Must(x  => x.Contains(@"http://") || x.Contains(@"https://"))
          .WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
          .WithMessage("Wrong BravaTia URL: missing protocol");

         RuleFor(x => x.JalderenServicePort).Cascade(CascadeMode.Stop)
          .NotEmpty().WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
          .WithMessage("JalderenServicePort required")
          .Must(x => x > 0)
          .WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
          .WithMessage("Wrong BravaTia Service port: it should be integer , grater then zero");


      }

      protected override bool PreValidate(ValidationContext<JalderenConnectionServiceConfigDto> context, FluentValidation.Results.ValidationResult result)
      {
          if (context.InstanceToValidate != null)
              return true;

          result.Errors.Add(new FluentValidation.Results.ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = ((int)System.Net.HttpStatusCode.BadRequest) + "" });
          return false;
      }

      public   bool IsServiceConfigDtoValid(JalderenConnectionServiceConfigDto config,out FluentValidation.Results.ValidationResult validationResult)
      {
          validationResult =  Validate(config);
          return validationResult.IsValid;
      }



  }
}
