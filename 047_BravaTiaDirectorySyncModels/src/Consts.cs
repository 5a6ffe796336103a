namespace BravaTia.DirectorySyncModels
{
    public static class Consts
    {
        /// <summary>
        /// The request types the LDAP Service puts beside a payload sent to the broker, telling the
        /// receiver what the payload holds.
        /// </summary>
        public static class Opcodes
        {
            public const int StructureResult = 1;
            public const int NewEntities = 2;
            public const int ChangedEntities = 3;
            public const int ChangedSyncEntities = 4;
            public const int DeletedSyncEntities = 5;
        }
    }
}
