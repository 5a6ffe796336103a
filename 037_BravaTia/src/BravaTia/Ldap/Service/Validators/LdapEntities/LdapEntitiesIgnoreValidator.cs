/*
 * Checks a request to ignore LDAP items, keyed by IgnoredItemType, where only the first outer
 * entry is read. Its inner dictionary must be non-empty, and each key must match a stored item
 * through IDalEntity: a numeric LdapEntity id for Entity, or an LdapSyncEntity path for Path.
 * IsDictionaryValid builds that one-entry dictionary and runs the rules.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.Service.Validators.LdapEntities
{
    public class LdapEntitiesIgnoreValidator : AbstractValidator<Dictionary<IgnoredItemType, Dictionary<string, bool>>>
    {
        public LdapEntitiesIgnoreValidator(IDalEntity dalEntity)
        {
            RuleFor(x => x.Values.First()).NotEmpty().WithErrorCode("400").WithMessage("The provided Dictionary is empty.");

            When(w => w.Keys.First() == IgnoredItemType.Entity, () =>
            {
                // The parse check runs first, so the lookup below sees only numeric keys; keys "5"
                // and "x" give a 400 error and no query.
                RuleFor(x => x.Values.First()).Must(m => m.Keys.All(k =>
                {
                    int value;
                    return int.TryParse(k, out value);
                })).WithErrorCode("400").WithMessage("One of the provided Id's has a non numeric value.")
                .DependentRules(() =>
                {
                    RuleFor(x => x.Values.First()).Must(m => m.Keys.All(k => dalEntity.AnyLdapEntity(e => e.Id == int.Parse(k)))).WithErrorCode("404").WithMessage("One of the provided Id's has no LdapEntity associated with it.");
                });
            });

            When(w => w.Keys.First() == IgnoredItemType.Path, () =>
            {
                RuleFor(x => x.Values.First()).Must(m => m.Keys.All(k => dalEntity.AnyLdapSyncEntity(e => e.Path == k))).WithErrorCode("404").WithMessage("One of the provided Paths has no LdapSyncEntity associated with it.");
            });
        }

        public bool IsDictionaryValid(IgnoredItemType itemType, Dictionary<string, bool> entityDictionary, out ValidationResult validationResult)
        {
            // The pair is the only entry, so First() in every rule reads this itemType and
            // dictionary.
            validationResult = this.Validate(new Dictionary<IgnoredItemType, Dictionary<string, bool>> { { itemType, entityDictionary } });
            return validationResult.IsValid;
        }
    }
}
