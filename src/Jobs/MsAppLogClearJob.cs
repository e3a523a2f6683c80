/*
 * Deletes request, operate and login log rows older than their configured retention. The days are
 * counted back from midnight of the current local date.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Schedule;
using SqlSugar;

namespace BelraNo.Ms.Jobs;

/// <summary>
/// 定时清理请求日志、登录日志、操作日志
/// </summary>
public class MsAppLogClearJob(
    ILogger<MsAppLogClearJob> logger,
    IOptionsMonitor<MsSettingsOptions> msAppOptions,
    ISqlSugarClient dbClient) : IJob
{


    public Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        // For example, a retention of 7 on day D deletes rows created before 00:00 of day D-7, and
        // a retention of 0 deletes everything before today.
        var dateTime = DateTime.Now.Date;
        // The three deletes run in order, and retention values are reread on each run; if one
        // delete throws, the later ones are skipped and the error is only logged.
        try
        {
            dbClient.Deleteable<RequestLog>().Where(a => a.CreatedAt < dateTime.AddDays(-msAppOptions.CurrentValue.RequestLogExpiration))
                .ExecuteCommand();

            dbClient.Deleteable<OperateLog>().Where(a => a.CreatedAt < dateTime.AddDays(-msAppOptions.CurrentValue.OperateLogExpiration))
                .ExecuteCommand();

            dbClient.Deleteable<LoginRecord>().Where(a => a.CreatedAt < dateTime.AddDays(-msAppOptions.CurrentValue.LoginLogExpiration))
                .ExecuteCommand();
            logger.LogInformation("日志文件清理 {context}", context);
        }
        catch (Exception e)
        {
            logger.LogError("日志文件清理失败 {context} \r\n {e}", context, e);
        }
        return Task.CompletedTask;
    }
}
