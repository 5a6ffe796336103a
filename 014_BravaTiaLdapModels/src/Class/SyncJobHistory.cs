/*
 * History entry that records a job's status for a sync definition at an update time, with an
 * optional error message.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public class SyncJobHistory
    {
        public virtual int Id { get; set; }
        public virtual int JobId { get; set; }
        public virtual int SyncDefId { get; set; }
        public virtual SyncJobStatus Status { get; set; }
        public virtual DateTime UpdateDate { get; set; }
        private string _errorMessage;
        public virtual string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // Messages longer than 2000 characters are cut to their first 1997 characters and
                // given "...", which makes exactly 2000; for example, a 2500-character message
                // keeps characters 0–1996. Null and shorter values are stored unchanged.
                if (value != null && value.Length > 2000)
                {
                    _errorMessage = value.Substring(0, 1997) + "...";
                }
                else
                {
                    _errorMessage = value;
                }
            }
        }
    }
}
