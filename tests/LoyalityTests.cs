using Xunit;

public class LoyalityTests
{
    static async Task<string> NewCode(string table) => (await Site.Call("Gettempcode", new { Tablename = table })).GetString()!;

    [Fact]
    public async Task GettempcodeHandsOutANewCodeEachCall()
    {
        var first = await NewCode("LOYALITY_POINTS");
        var second = await NewCode("LOYALITY_POINTS");
        Assert.NotEqual(first, second);
        Assert.InRange(second.Length, 1, 10);
    }
}
