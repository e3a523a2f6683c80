// Stand-in for the BelraNo framework (not served by any registry here): the job scheduler. Each
// registered job runs once soon after start, then daily.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BelraNo.Schedule;

public interface IJob
{
    Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken);
}

public class JobExecutingContext
{
    public string JobId { get; init; } = string.Empty;
    public DateTime OccurrenceTime { get; init; }

    public override string ToString() => $"{JobId} {OccurrenceTime:yyyy-MM-dd HH:mm:ss}";
}

public static class ScheduleServiceCollectionExtensions
{
    public static IServiceCollection AddJob<TJob>(this IServiceCollection services) where TJob : class, IJob
    {
        services.AddTransient<TJob>();
        services.AddSingleton(new JobRegistration(typeof(TJob)));
        services.AddHostedService<JobScheduler>();
        return services;
    }
}

internal record JobRegistration(Type JobType);

internal class JobScheduler(IEnumerable<JobRegistration> jobs, IServiceScopeFactory scopes, ILogger<JobScheduler> logger) : BackgroundService
{
    private static readonly TimeSpan FirstRun = TimeSpan.FromSeconds(5);

    protected override Task ExecuteAsync(CancellationToken stoppingToken) => Task.WhenAll(jobs.Select(job => Run(job.JobType, stoppingToken)));

    private async Task Run(Type jobType, CancellationToken stoppingToken)
    {
        try
        {
            for (var delay = FirstRun; ; delay = TimeSpan.FromDays(1))
            {
                await Task.Delay(delay, stoppingToken);
                using var scope = scopes.CreateScope();
                try
                {
                    var job = (IJob)scope.ServiceProvider.GetRequiredService(jobType);
                    await job.ExecuteAsync(new JobExecutingContext { JobId = jobType.Name, OccurrenceTime = DateTime.Now }, stoppingToken);
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                    logger.LogError(e, "Job {Job} failed", jobType.Name);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
