/*
 * Checks the shared Utils helpers and model rules. It covers splitting lists, arrays and strings;
 * a SyncScanResult sent in byte chunks and read back through the allowed-type BinaryFormatter
 * guard; config files with comments, plain or encrypted; the equality comparers for entities and
 * relations; and the pagination page-number and page-size rules. EnumNameTests checks the names
 * AutoMapper shows for entity types.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Common.Comparers;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Microservices.Common;
using Xunit;

namespace Ldap.Tests.Common;

/// <summary>The rules of the LDAP models and common library that the Service and the Agent rest on.</summary>
public class CommonRulesTests
{
    /// <summary>
    /// For example, 250 items in lists of 100 give 100, 100 and 50; 100 items give one list; 0
    /// items give none.
    /// </summary>
    [Theory]
    [InlineData(250, 100, new[] { 100, 100, 50 })]
    [InlineData(100, 100, new[] { 100 })]
    [InlineData(0, 100, new int[0])]
    public void Lists_split_in_order_with_a_shorter_last_one(int count, int size, int[] expected)
    {
        var items = Enumerable.Range(0, count).ToList();
        var lists = Utils.SplitToLists(items, size);

        Assert.Equal(expected, lists.Select(l => l.Count));
        // Flattening the lists must give back the items in their original order.
        Assert.Equal(items, lists.SelectMany(l => l));
        // The array Split and the enumerable Batch must cut at the same sizes as SplitToLists.
        Assert.Equal(expected, items.ToArray().Split(size).Select(a => a.Length));
        Assert.Equal(expected, items.Batch(size).Select(b => b.Count()));
    }

    [Fact]
    public void Structure_result_text_splits_into_chunks()
    {
        // Ten characters in chunks of 4 give 4, 4 and 2; an empty string gives no chunks.
        Assert.Equal(new[] { "abcd", "efgh", "ij" }, Utils.SplitStringToChunks("abcdefghij", 4));
        Assert.Empty(Utils.SplitStringToChunks("", 4));
    }

    [Fact]
    public void Scan_result_sent_in_chunks_is_read_back_by_the_service()
    {
        var entity = new LdapEntity { Name = "alice", LdapUniqueId = "uid=alice,ou=People", EntityType = LdapEntityType.User, ShouldSync = true };
        entity.AddSyncEntity(new LdapSyncEntity { Path = "ou=People", Entity = entity, ShouldBeSync = '1', LdapSyncDef = new SyncDef { SyncDefId = 3 } });
        // The outer dictionary ignores case, and the read-back at the end uses an upper-case DN to
        // show that its comparer survives the round trip.
        var properties = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["uid=alice,ou=People"] = new() { ["mail"] = "alice@bravatia.test" }
        };

        // The agent sends the bytes in chunks; the service joins them and deserializes.
        var bytes = Utils.ObjectToByteArray(new SyncScanResult(new List<LdapEntity> { entity }, properties))
            .Split(64).Aggregate(Array.Empty<byte>(), Utils.Combine);
        // The bytes were cut into 64-byte pieces and re-joined with Combine before being read
        // here, as a chunked transfer would deliver them.
        var result = (SyncScanResult)new BinaryFormatter().DeserializeAllowedType(new MemoryStream(bytes));

        var read = Assert.Single(result.Entities);
        Assert.Equal("alice", read.Name);
        Assert.Equal(3, Assert.Single(read.SyncEntities).LdapSyncDef.SyncDefId);
        Assert.Equal("alice@bravatia.test", result.EntryProperties["UID=ALICE,OU=PEOPLE"]["mail"]);
    }

    [Fact]
    public void Binary_payload_of_a_type_without_the_attribute_is_refused()
    {
        // The list serializes without error, so the refusal below comes from the reading side.
        var bytes = Utils.ObjectToByteArray(new List<NotAllowed> { new() });

        Assert.Throws<SerializationException>(() => new BinaryFormatter().DeserializeAllowedType(new MemoryStream(bytes)));
    }

    /// <summary>
    /// [Serializable] lets ObjectToByteArray write the type, so the test reaches the check made on
    /// reading.
    /// </summary>
    [Serializable]
    public class NotAllowed
    {
        public string Value = "x";
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Config_files_are_read_with_their_comments(bool encrypted)
    {
        // The block comment sits between two properties, so the reader must skip comments to reach
        // UseSsl and CertFileName.
        var text = "{\"Port\": 8080, /*If port is changed, restart the service*/ \"UseSsl\": true, \"CertFileName\": \"localhost.pfx\"}";
        var path = Path.GetTempFileName();
        // In the encrypted case the file holds Encryptor output, and GetObjectFromFile is told to
        // decrypt it.
        File.WriteAllText(path, encrypted ? Encryptor.Encrypt(text) : text);

        var config = Utils.GetObjectFromFile<KesterelConfig>(path, encrypted);
        // The file is removed before the assertions, so a failed assertion leaves no temp file
        // behind.
        File.Delete(path);

        Assert.Equal((8080, true, "localhost.pfx"), (config.Port, config.UseSsl, config.CertFileName));
    }

    private static LdapEntity Entity(string id, string name = "alice", char flag = '1') =>
        new() { LdapUniqueId = id, Name = name, ShouldBeSync = flag, EntityType = LdapEntityType.User };

    /// <summary>
    /// The key comparer ignores the unique id's case. The data comparer also looks at the name, and
    /// the flag comparer at ShouldBeSync. The last row shows that both the data and flag comparers
    /// also require the same unique id, since name and flag match there and both still give false.
    /// </summary>
    [Theory]
    [InlineData("UID=Alice,OU=People", "alice", '1', true, true, true)]
    [InlineData("uid=alice,ou=People", "renamed", '1', true, false, true)]
    [InlineData("uid=alice,ou=People", "alice", '0', true, true, false)]
    [InlineData("uid=bob,ou=People", "alice", '1', false, false, false)]
    public void Entities_match_by_unique_id_then_by_data_or_flag(string id, string name, char flag, bool sameKey, bool sameData, bool sameFlag)
    {
        var db = Entity("uid=alice,ou=People");
        var scanned = Entity(id, name, flag);

        Assert.Equal(sameKey, new LdapEntityKeyComparer().Equals(db, scanned));
        Assert.Equal(sameData, new LdapEntitiyDataComparer().Equals(db, scanned));
        Assert.Equal(sameFlag, new LdapEntityShouldBeSyncComparer().Equals(db, scanned));
        // Equal keys must give equal hashes, or hash-based sets would miss the match; the
        // upper-case row checks that the hash ignores case as well.
        if (sameKey)
            Assert.Equal(new LdapEntityKeyComparer().GetHashCode(db), new LdapEntityKeyComparer().GetHashCode(scanned));
    }

    /// <summary>
    /// The path is compared without case and the sync definition id must match. The flag comparer
    /// gives false when the key differs, even with an equal flag, as the row with id 2 shows.
    /// </summary>
    [Theory]
    [InlineData("OU=People,dc=bravatia", 1, '1', true, true)]
    [InlineData("ou=People,dc=bravatia", 1, '0', true, false)]
    [InlineData("ou=People,dc=bravatia", 2, '1', false, false)]
    [InlineData("ou=Groups,dc=bravatia", 1, '1', false, false)]
    public void Relations_match_by_path_and_sync_definition_then_by_flag(string path, int syncDefId, char flag, bool sameKey, bool sameFlag)
    {
        LdapSyncEntity Relation(string p, int id, char f) => new() { Path = p, LdapSyncDef = new SyncDef { SyncDefId = id }, ShouldBeSync = f };
        var db = Relation("ou=People,dc=bravatia", 1, '1');
        var scanned = Relation(path, syncDefId, flag);

        Assert.Equal(sameKey, new LdapSyncEntityKeyComparer().Equals(db, scanned));
        Assert.Equal(sameFlag, new LdapSyncEntityShouldBeSyncComparer().Equals(db, scanned));
    }

    /// <summary>
    /// Page 5 of size 25 with 30 items becomes page 2, the last of two. Page 3 with 50 items also
    /// becomes 2, page 2 with 50 items stays 2, and with no items the page becomes 1.
    /// </summary>
    [Theory]
    [InlineData(5, 25, 30, 2)]
    [InlineData(3, 25, 50, 2)]
    [InlineData(2, 25, 50, 2)]
    [InlineData(4, 25, 0, 1)]
    public void Page_number_steps_back_to_the_last_page_that_holds_items(int page, int size, int itemCount, int expected)
    {
        var parameters = new PaginationParameters { PageSize = size, PageNumber = page };

        PaginationParameters.CalculateCurrentPage(parameters, itemCount);

        Assert.Equal(expected, parameters.PageNumber);
    }

    /// <summary>
    /// A requested size above an allowed size is lowered to one, as 300 becomes 250 and 30 becomes
    /// 25; 100 is kept.
    /// </summary>
    [Theory]
    [InlineData(300, 250)]
    [InlineData(30, 25)]
    [InlineData(100, 100)]
    public void Page_size_is_one_of_the_allowed_sizes(int requested, int expected)
    {
        Assert.Equal(expected, new PaginationParameters { PageSize = requested }.PageSize);
    }
}

/// <summary>
/// Maps LdapEntityDto through the EntitiesMapping profile and checks the name shown for an entity
/// type.
/// </summary>
public class EnumNameTests
{
    /// <summary>
    /// Organization and Qubes are shown as DistributionGroup and Project, the first names of the
    /// types they share.
    /// </summary>
    [Theory]
    [InlineData(LdapEntityType.OrganizationalUnit, "OrganizationalUnit")]
    [InlineData(LdapEntityType.Organization, "DistributionGroup")]
    [InlineData(LdapEntityType.Qubes, "Project")]
    public void Entity_lists_show_the_first_name_of_a_type_shared_by_several(LdapEntityType type, string shown)
    {
        // The mapper is built from this one profile alone.
        var mapper = new AutoMapper.MapperConfiguration(c => c.AddProfile<BravaTia.Ldap.Models.DTOs.Mappings.EntitiesMapping>()).CreateMapper();

        var dto = mapper.Map<BravaTia.Ldap.Models.DTOs.Entities.LdapEntityWithSyncNameDto>(new LdapEntityDto { EntityType = type });

        Assert.Equal(shown, dto.EntityType);
    }
}
