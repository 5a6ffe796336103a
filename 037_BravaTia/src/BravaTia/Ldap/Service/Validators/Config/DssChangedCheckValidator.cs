/*
 * Checks a host-and-port connection config in two stages. First it checks the shape of the host
 * and the port, and then it runs a live connection test through the injected worker. The live test
 * is a dependent rule of the host chain, so it runs only when the host is non-empty and contains a
 * protocol prefix, and its When guard skips it when the port is zero. The port chain runs on its
 * own, so a zero or negative port still gets its own error.
 */
using FluentValidation;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;


namespace BravaTia.Ldap.Service.Validators.Config
{
    public class DssChangedCheckValidator: AbstractValidator<JalderenConnectionServiceConfigDto>
    {
        public DssChangedCheckValidator(ILdapServiceConfigWorker ldapServiceConfigWorker) 
        {
            RuleFor(x => x.JalderenServiceHost).Cascade(CascadeMode.Stop)
                .NotEmpty().WithErrorCode("400")
                .WithMessage("JalderenServiceHost required")
                .Must(x =>
                {
                    return x.Contains("http://") || x.Contains("https://");
                }).WithErrorCode("400").WithMessage("Wrong BravaTia URL: missing protocol")
                .DependentRules(() =>
                {
                    When(w => w.JalderenServicePort != 0, () =>
                    {
                        RuleFor(x => x).Cascade(CascadeMode.Stop)
                            .MustAsync(async (m, cancellation) =>
                            {
                                // Only host and port are copied into a fresh DTO, so the worker
                                // sees no other field of the validated instance.
                                var config = new JalderenConnectionServiceConfigDto()
                                {
                                    JalderenServiceHost = m.JalderenServiceHost,
                                    JalderenServicePort = m.JalderenServicePort
                                };
                                JalderenTestConnectionResponse? jalderenConnectionResult = await ldapServiceConfigWorker.TestJalderenConnectionAsync(config);
                                return !jalderenConnectionResult.HasError;
                            }).WithErrorCode("400").WithMessage("Please provide a valid BravaTia Hostname and Port.");
                    });
                });

                    
            RuleFor(x => x.JalderenServicePort).Cascade(CascadeMode.Stop)
                .NotEmpty().WithErrorCode("400")
                .WithMessage("JalderenServicePort required")
                .Must(x =>
                {
                    // NotEmpty on an int rejects zero, so this Must only sees non-zero values and
                    // rejects negatives such as -5.
                    return x > 0;
                }).WithErrorCode("400").WithMessage("Wrong BravaTia Service port: it should be integer , grater then zero");
        }
        /// <summary>
        /// The MustAsync rule above makes the asynchronous path necessary, so callers use this
        /// method rather than a synchronous Validate.
        /// </summary>
        public async Task<FluentValidation.Results.ValidationResult> IsDtoValidAsync(JalderenConnectionServiceConfigDto dto)
        {
            return await base.ValidateAsync(dto);
        }
    }
}
