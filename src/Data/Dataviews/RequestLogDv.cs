/*
 * Dataview over request logs, with Content listed in QueryIgnores.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Data.Dataviews
{
    [Dataview(Title = "请求日志")]
    [QueryIgnores(new string[] {  "Content"})]
    public class RequestLogDv:RequestLog
    {
    }
}
