using AutoMapper;
using Core.Db.ElasticSearch;
using Stubs.Elasticsearch;
using Xunit;

namespace Backend.Tests;

public class EsUpdateHelperTests
{
    [Fact]
    public async Task ItemIndex_AddThenPartialUpdateMergesFieldsAndAMissingIdIsNotFound()
    {
        using var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        var mapper = new MapperConfiguration(_ => { }).CreateMapper();
        var helper = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), mapper);

        await helper.AddDocAsync(new ItemViewModelES { Id = 41, Description = "Red bicycle", Make = "Acme" });
        await helper.UpdatePartialDocAsync(41, new { Description = "Blue bicycle" });

        var stored = (await helper.GetESClient().GetAsync<ItemViewModelES>(41)).Source;
        Assert.Equal(("Blue bicycle", "Acme"), (stored.Description, stored.Make));
        await Assert.ThrowsAsync<EsNotFoundException>(() => helper.UpdatePartialDocAsync(42, new { Description = "None" }));
    }
}
