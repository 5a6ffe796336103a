/*
 * Decides whether a sync-now request for an LDAP entity id may proceed. The checks are chained
 * with DependentRules: a zero id fails with 400 before any lookup, and an id unknown both as a
 * sync entity and as a plain LDAP entity fails with 404. Only then do three async rules check for
 * a related sync definition, an assigned agent and no existing jobs, each failing with 409. The
 * definition comes from the entity's sync entity when there is one, otherwise from GetSyncDef.
 */
using FluentValidation;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Net;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Validators.SyncNow
{
    public class SyncNowValidatorForEntity : AbstractValidator<int>
    {
        /// <summary>
        /// Held for GetSyncDef; the rule lambdas use the constructor parameters directly.
        /// </summary>
        private IDalEntity _dalEntity;
        private IDalSyncDef _dalSyncDef;

        public SyncNowValidatorForEntity(IDalEntity dalEntity, IDalSyncDef dalSyncDef)
        {
            _dalEntity = dalEntity;
            _dalSyncDef = dalSyncDef;

            RuleFor(x => x)
                .NotEmpty().WithErrorCode(((int)HttpStatusCode.BadRequest) + "")
                .WithMessage("EntityId is required")
                .DependentRules(() =>
                {
                    RuleFor(x => x)
                    .Must(m =>
                    {
                        // Checked in this order so an id known only as a plain LDAP entity still
                        // counts as found.
                        var valid = dalEntity.AnyLdapSyncEntity(e => e.Entity.Id == m);
                        if (!valid)
                            valid = dalEntity.AnyLdapEntity(e => e.Id == m);
                        return valid;
                    })
                    .WithErrorCode(((int)HttpStatusCode.NotFound) + "")
                    .WithMessage(x => $"Ldap Sync Entity with Ldap Entity Id {x} was not found")
                    .DependentRules(() =>
                    {
                        // With a sync entity, its own LdapSyncDef decides; a sync entity without
                        // one fails here with 409 and does not fall back to GetSyncDef.
                        RuleFor(x => x)
                        .MustAsync(async (m, cancellation) =>
                        {
                            var syncEntity = await dalEntity.GetLdapSyncEntityByEntityId(m);
                            if (syncEntity == null)
                            {
                                // No sync entity: fall back to the definition the entity last
                                // synced with.
                                var syncDef = await GetSyncDef(m);
                                return syncDef != null;
                            }
                            return syncEntity.LdapSyncDef != null;
                        })
                        .WithErrorCode(((int)HttpStatusCode.Conflict) + "")
                        .WithMessage(x => $"Entity '{x}' doesn't have related sync definition");

                        // These three rules are siblings and all run, each refetching the sync
                        // entity; the second and third pass when the first finds no definition.
                        RuleFor(x => x)
                        .MustAsync(async (m, cancellation) =>
                        {
                            var syncEntity = await dalEntity.GetLdapSyncEntityByEntityId(m);
                            if (syncEntity == null)
                            {
                                var syncDef = await GetSyncDef(m);
                                return syncDef == null || syncDef.Agent != null;
                            }
                            return syncEntity.LdapSyncDef == null || syncEntity.LdapSyncDef.Agent != null;
                        })
                        .WithErrorCode(((int)HttpStatusCode.Conflict) + "")
                        .WithMessage(x => $"Sync definition related to entity '{x}' is unassigned to any LdapAgent");

                        RuleFor(x => x)
                            .MustAsync(async (m, cancellation) =>
                            {
                                var syncEntity = await dalEntity.GetLdapSyncEntityByEntityId(m);
                                if (syncEntity == null)
                                {
                                    var syncDef = await GetSyncDef(m);
                                    // The || short-circuit keeps HasAnyJobs from being called with
                                    // the id of a missing definition.
                                    return syncDef == null || !(await dalSyncDef.HasAnyJobs(syncDef.SyncDefId));
                                }
                                return syncEntity.LdapSyncDef == null || !(await dalSyncDef.HasAnyJobs(syncEntity.LdapSyncDef.SyncDefId));
                            })
                            .WithErrorCode(((int)HttpStatusCode.Conflict) + "")
                            .WithMessage(x => $"Sync definition related to entity '{x}' already has running sync jobs.");

                    });
                });
        }

        /// <summary>
        /// Returns the full result so callers can read each failure's status-number code, for
        /// example "409".
        /// </summary>
        public async Task<FluentValidation.Results.ValidationResult> IsEntityIdValidAsync(int entityId)
        {
            return await ValidateAsync(entityId);
        }
        /// <summary>
        /// Looks up the entity, then the definition whose id equals the entity's LastSyncId; this
        /// is the fallback used when the entity has no sync entity.
        /// </summary>
        public async Task<SyncDef> GetSyncDef(int id)
        {
            var entity = await _dalEntity.GetEntityById(id);
            return await _dalSyncDef.GetSyncDefById(entity.LastSyncId);
        }
    }
}
