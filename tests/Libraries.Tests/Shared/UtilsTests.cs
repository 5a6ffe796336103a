/*
 * Tests the collection, type-name, enum and expression extension methods of the utils library on
 * small inputs.
 */
using System.ComponentModel;
using BravaTia.Infrastructure.Utils.Extensions;
using Xunit;

namespace Libraries.Tests.Shared;

public class UtilsTests
{
    private enum Colour { [Description("Light red")] Red, Green }

    [Fact]
    public void GroupConsecutiveComparesNeighbours()
    {
        // The predicate compares each item with the one before it: 1, 2, 3 differ by one and
        // group, 3 to 7 breaks the run, and 8 to 20 breaks it again.
        var groups = new[] { 1, 2, 3, 7, 8, 20 }.GroupConsecutive((a, b) => b - a == 1).Select(g => g.ToArray()).ToArray();
        Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 7, 8 }, new[] { 20 } }, groups);
        Assert.Empty(Array.Empty<int>().GroupConsecutive((a, b) => true));
    }

    [Fact]
    public void DistinctByKeyKeepsTheFirstItem()
    {
        // Keys compare ignoring case, so "A" duplicates "a" and is dropped, keeping the first
        // item.
        var items = new[] { ("a", 1), ("A", 2), ("b", 3) }.Distinct(x => x.Item1, StringComparer.OrdinalIgnoreCase);
        Assert.Equal(new[] { ("a", 1), ("b", 3) }, items);
    }

    [Theory]
    [InlineData(typeof(int?), "Int32?")]
    [InlineData(typeof(int[,]), "Int32[,]")]
    [InlineData(typeof(Dictionary<string, List<int?>>), "Dictionary<String, List<Int32?>>")]
    public void UserFriendlyTypeNames(Type type, string expected) => Assert.Equal(expected, type.GetUserFriendlyTypeName());

    [Fact]
    public void DescriptionFallsBackToTheName()
    {
        Assert.Equal("Light red", Colour.Red.GetDescription());
        Assert.Equal("Green", Colour.Green.GetDescription());
        // 5 is not a declared Colour, so the description falls back to the number's text.
        Assert.Equal("5", ((Colour)5).GetDescription());
    }

    [Fact]
    public void NullableHoldingZeroCountsAsDefault()
    {
        // A nullable holding zero counts as default, as null does, and IfNullOrDefault replaces
        // null with 7.
        Assert.True(((int?)0).IsNullOrDefault());
        Assert.Equal(7, ((int?)null).IfNullOrDefault(7));
        Assert.False(((int?)3).IsNullOrDefault());
    }

    [Fact]
    public void UntypedPropertyExpressionBoxesValueTypes()
    {
        System.Linq.Expressions.Expression<Func<string, int>> length = s => s.Length;
        Assert.Equal(3, length.ToUntypedPropertyExpression().Compile()("abc"));
        System.Linq.Expressions.Expression<Func<string, int>> notMember = s => 1;
        // The body s => 1 is a constant, not a member access, so the conversion throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => notMember.ToUntypedPropertyExpression());
    }
}
