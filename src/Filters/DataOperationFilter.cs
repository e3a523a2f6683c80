/*
 * Implements SqlSugar's IDataOperationFilter. Handler takes a DiffLogModel and reads its before
 * and after data, SQL, parameters, business data, time and diff type into locals.
 */
using SqlSugar;

namespace BelraNo.Ms.Filters;

public class DataOperationFilter : IDataOperationFilter
{
    public void Handler(SqlSugarClient client, DiffLogModel model)
    {
        var beforeData = model.BeforeData;
        var afterData = model.AfterData;
        var sql = model.Sql;
        var param = model.Parameters;
        var businessData = model.BusinessData;
        var time = model.Time;
        var diffType = model.DiffType;
    }
}
