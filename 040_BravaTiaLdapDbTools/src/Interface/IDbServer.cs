/*
 * Contract for database back ends: building the script list, querying and updating versions,
 * running upgrade scripts, and creating or deleting the database.
 */
using System;

namespace BravaTia.Ldap.DbTools.Interface
{
    public interface IDbServer
    {
        void BuildUpgradeScriptsList();

        System.Threading.Tasks.Task ExecuteScripts(int startIndex);
        void CreateDb(bool clearEntitiesRelations = false);
        void DeleteDb();

        int ExecuteDecider();
        Version QueryVersion();
        bool UpdateVersion();
    }
}
