/*
 * Runs as a scheduled job that deletes read member-message rows whose last update falls before a
 * cutoff. The cutoff is today's midnight shifted by a configured number of days. The options are
 * read through IOptionsMonitor, so each run uses the current setting. Failures are logged and not
 * rethrown.
 */
using BelraNo.Ms.Data.Entitys;
using BelraNo.Schedule;
using SqlSugar;

namespace BelraNo.Ms.Jobs;

public class MsMessageClearJob : IJob
{
    private readonly ILogger<MsMessageClearJob> _logger;
    private readonly IOptionsMonitor<MsSettingsOptions> _msAppOptions;
    private readonly ISqlSugarClient _dbClient;



    public MsMessageClearJob(ILogger<MsMessageClearJob> logger, IOptionsMonitor<MsSettingsOptions> msAppOptions, ISqlSugarClient dbClient)
    {
        _logger = logger;
        _msAppOptions = msAppOptions;
        _dbClient = dbClient;
    }

    public Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        // Date drops the time of day. For example, a MemberMessageExpiration of -30 makes the
        // cutoff midnight thirty days ago.
        var dateTime = DateTime.Now.Date;
        try
        {
            // Only rows with IsRead == 1 are removed, so unread messages stay however old they
            // are. The delete runs synchronously.
            _dbClient.Deleteable<MsMemberMessageEntity>()
                .Where(a => a.UpdatedAt < dateTime.AddDays(_msAppOptions.CurrentValue.MemberMessageExpiration) && a.IsRead == 1)
                .ExecuteCommand();

            _logger.LogInformation("日志文件清理 {context}", context);
        }
        catch (Exception e)
        {
            // The exception is swallowed, so the completed task below is still returned to the
            // scheduler.
            _logger.LogError("日志文件清理失败 {context} \r\n {e}", context, e);
        }

        return Task.CompletedTask;
    }
}
