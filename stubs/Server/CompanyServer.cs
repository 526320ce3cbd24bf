// Stand-in for the trading company's web server, which can't be had: a small ASP.NET Core program on
// 127.0.0.1 answering the app's GET "<name>.aspx?<query>" calls with JSON arrays (see Calls.cs).
// Run alone:  dotnet run --project stubs/Server -- --urls http://127.0.0.1:5000
// In process: var (app, url) = await CompanyServer.StartAsync(port); ... await app.StopAsync();
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Server;

public static class CompanyServer
{
    public static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5000");
        var app = Build(builder);
        await app.StartAsync();
        Console.WriteLine("stand-in company server at " + string.Join(", ", app.Urls));
        await app.WaitForShutdownAsync();
    }

    /// <summary>Starts the server in this process on 127.0.0.1:port (0: a free port) and returns
    /// it with its base URL, ending in a slash. Stop it with app.StopAsync(); the data and state
    /// are static, so a later start (on the same port too) keeps registrations, carts and orders.</summary>
    public static async Task<(WebApplication App, string Url)> StartAsync(int port = 0)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(CompanyServer).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = Build(builder);
        await app.StartAsync();
        return (app, app.Urls.First().TrimEnd('/') + "/");
    }

    static WebApplication Build(WebApplicationBuilder builder)
    {
        builder.Logging.ClearProviders();
        var app = builder.Build();
        Store.Load(Path.Combine(Path.GetDirectoryName(typeof(CompanyServer).Assembly.Location)!, "company-data.json"));
        app.Run(Answer);
        return app;
    }

    /// <summary>Finds the call by its path (any case, doubled slashes as one) and writes its answer.</summary>
    static async Task Answer(HttpContext context)
    {
        var name = Regex.Replace(context.Request.Path.Value ?? "", "/{2,}", "/").Trim('/');
        if (!HttpMethods.IsGet(context.Request.Method) || !name.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase)
            || !Calls.Map.TryGetValue(name[..^5], out var call))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        object[] rows;
        lock (Store.Gate) rows = call(context.Request.Query);
        context.Response.ContentType = "application/json; charset=utf-8";
        await context.Response.WriteAsync(JsonSerializer.Serialize(rows, Store.Json));
    }
}
