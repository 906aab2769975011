/*
 * Exercises the loyalty page methods end to end through Site.Call. Each test takes fresh template
 * codes from Gettempcode, saves templates as XML strings, then reads them back through the listing
 * and edit methods. Lists are filtered to the test's own code, so rows from earlier runs or other
 * tests don't change the counts. In these cases, the save methods answer a count as a string that
 * matches the number of SERVICE elements sent.
 */
using System.Text.Json;
using Xunit;

public class LoyalityTests
{
    static async Task<string> NewCode(string table) => (await Site.Call("Gettempcode", new { Tablename = table })).GetString()!;

    static async Task<string> Save(string method, string xml) => (await Site.Call(method, new { _XML_STRING = xml })).GetString()!;

    /// <summary>
    /// Keeps only rows whose template_cd equals the code. Every row must carry that property, or
    /// GetProperty throws.
    /// </summary>
    static async Task<JsonElement[]> List(string method, object args, string code) =>
        (await Site.Call(method, args)).EnumerateArray().Where(r => r.GetProperty("template_cd").GetString() == code).ToArray();

    /// <summary>
    /// Attribute values are wrapped in $ signs instead of quotes. In the interpolated string,
    /// ${code}$ gives a $, the code and a $, so code X becomes template_cd=$X$.
    /// </summary>
    static string Points(string code, string name, string amount, string services) =>
        $"<ROOT template_cd=${code}$ template_name=${name}$ from_amount=${amount}$>{services}</ROOT>";

    [Fact]
    public async Task GettempcodeHandsOutANewCodeEachCall()
    {
        var first = await NewCode("LOYALITY_POINTS");
        var second = await NewCode("LOYALITY_POINTS");
        Assert.NotEqual(first, second);
        Assert.InRange(second.Length, 1, 10);
    }

    [Fact]
    public async Task PointsTemplatesAreSavedListedLoadedAndUpdated()
    {
        // The tuple's calls are awaited left to right, so gold gets its code before silver.
        var (gold, silver) = (await NewCode("LOYALITY_POINTS"), await NewCode("LOYALITY_POINTS"));
        Assert.Equal("2", await Save("SaveLoyalityPointMapping", Points(gold, "Gold", "1500.5",
            "<SERVICE service_id=$1$ points=$10$/><SERVICE service_id=$2$ points=$5$/>")));
        Assert.Equal("1", await Save("SaveLoyalityPointMapping", Points(silver, "Silver", "700", "<SERVICE service_id=$4$ points=$3$/>")));
        Assert.Single(await List("GetLoyalityPoints", new { }, silver));

        var loaded = await List("Gettemplatedataassign", new { tempcode = gold, _flag = "E" }, gold);
        // Assert.Equal compares the sequences in order, so the rows must come back sorted by
        // service, (1, 10) before (2, 5).
        Assert.Equal([(1, 10), (2, 5)], loaded.Select(r => (r.GetProperty("service_id").GetInt32(), r.GetProperty("points").GetInt32())));

        // Saving again under the same code replaces the template. The name sent as &amp; must read
        // back decoded, and the two old services must give way to the single new one.
        await Save("SaveLoyalityPointMapping", Points(gold, "Gold &amp; more", "1500.5", "<SERVICE service_id=$2$ points=$8$/>"));
        Assert.Equal("Gold & more", Assert.Single(await List("GetLoyalityPoints", new { }, gold)).GetProperty("template_name").GetString());
        Assert.Single(await List("Gettemplatedataassign", new { tempcode = gold, _flag = "E" }, gold));
    }

    [Fact]
    public async Task ValidateLoyalityPointsReportsOtherTemplatesWithTheFromAmount()
    {
        var code = await NewCode("LOYALITY_POINTS");
        await Save("SaveLoyalityPointMapping", Points(code, "Bronze", "1234.5", "<SERVICE service_id=$1$ points=$1$/>"));
        // With an empty Flag, 1234.50 matches the stored 1234.5, so the amounts are compared as
        // numbers, not text. Passing the template's own code as Flag leaves that template out.
        Assert.Single(await List("ValidateLoyalityPoints", new { Flag = "", Fromamount = "1234.50" }, code));
        Assert.Empty(await List("ValidateLoyalityPoints", new { Flag = code, Fromamount = "1234.5" }, code));
    }

    [Fact]
    public async Task SavingNoServiceOrMalformedXmlChangesNothing()
    {
        var code = await NewCode("LOYALITY_POINTS");
        Assert.Equal("0", await Save("SaveLoyalityPointMapping", Points(code, "Empty", "1", "")));
        // Site.Call turns the failed answer into an InvalidOperationException carrying the
        // server's Message.
        Assert.Contains("invalid XML", (await Assert.ThrowsAsync<InvalidOperationException>(() =>
            Save("SaveLoyalityPointMapping", Points(code, "Broken", "1", "<SERVICE")))).Message);
        Assert.Empty(await List("GetLoyalityPoints", new { }, code));
    }

    [Fact]
    public async Task ConversionTemplatesAreSavedListedLoadedAndUpdated()
    {
        var (first, second) = (await NewCode("LOYALITY_CONVERSION"), await NewCode("LOYALITY_CONVERSION"));
        // The third save reuses the first code, so it has to update that template rather than add
        // a second row.
        foreach (var (code, amount) in new[] { (first, 10), (second, 20), (first, 12) })
            await Save("SaveLoyalityConversionMapping", $"<ROOT template_cd=${code}$ template_name=$C$ points=$100$ amount=${amount}$/>");
        Assert.Single(await List("GetLoyalityPointsconversion", new { }, second));
        Assert.Equal("12", Assert.Single(await List("GetLoyalityPointsconversion", new { }, first)).GetProperty("amount").GetString());
        Assert.Equal("12", Assert.Single(await List("LoyalityPointConverse", new { tempcodeConvese = first }, first)).GetProperty("amount").GetString());
    }

    [Fact]
    public async Task UtilizationTemplatesAreLoadedWithTheirKind()
    {
        var (flat, percentage) = (await NewCode("LOYALITY_UTILIZATION"), await NewCode("LOYALITY_UTILIZATION"));
        // percentage is saved twice, with 10 and then 15; only the later value may remain.
        foreach (var (code, kind, value) in new[] { (flat, "F", 100), (percentage, "P", 10), (percentage, "P", 15) })
            await Save("SaveLoyalityUtilizationMapping", $"<ROOT template_cd=${code}$ template_name=$U$ utilization_type=${kind}$ utilization_value=${value}$/>");
        Assert.Single(await List("GetLoyalityUtilization", new { }, flat));
        foreach (var (code, kindAndValue) in new[] { (flat, "F100"), (percentage, "P15") })
        {
            var row = Assert.Single(await List("LoyalityPointutilizationedit", new { tempcodeUtilization = code }, code));
            Assert.Equal(kindAndValue, row.GetProperty("utilization_type").GetString() + row.GetProperty("utilization_value").GetString());
        }
    }

    [Fact]
    public async Task ExclusionOfAGroupLeavesTheOtherGroupsExclusions()
    {
        Assert.Equal("2", await Save("SaveEXclusionXml", "<ROOT service_group_id=$3$><SERVICE service_id=$6$/><SERVICE service_id=$7$/></ROOT>"));
        Assert.Equal("1", await Save("SaveEXclusionXml", "<ROOT service_group_id=$2$><SERVICE service_id=$5$/></ROOT>"));
        Assert.Equal("1", await Save("SaveEXclusionXml", "<ROOT service_group_id=$3$><SERVICE service_id=$7$/></ROOT>"));
        // Group 3 was saved with 6 and 7, group 2 with 5, then group 3 again with only 7. So 6
        // must be gone while group 2's 5 stays; ids up to 3 are ignored by the filter.
        var excluded = (await Site.Call("GetExclusionTestEdit", new { })).EnumerateArray().Select(s => s.GetProperty("service_id").GetInt32());
        Assert.Equal([5, 7], excluded.Where(id => id > 3));
    }
}
