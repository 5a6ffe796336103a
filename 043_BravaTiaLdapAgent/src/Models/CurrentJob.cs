/*
 * Pairs a job name with a flag saying whether that job is currently executing; ToString prints
 * both as name-value pairs.
 */
using Quartz;

namespace BravaTia.Ldap.Agent.Models
{
    public class CurrentJob
    {
        public string JobName { get; set; }
        public bool CurrentlyExecuting { get; set; }
        
        public override string ToString()
        {
            return $"JobName = {JobName}, CurrentlyExecuting = {CurrentlyExecuting}";
        }
    }
}
