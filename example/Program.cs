/*
 * Registers the Ms module, builds the host, adds its pipeline, then runs it.
 */
using BelraNo;
using BelraNo.Ms;

var builder = WebApplication.CreateBuilder(args);
builder.AddMkApp(new MsAppModuleStartup());

var app = builder.Build();
app.UseMkApp();
app.Run();

public partial class Program;
