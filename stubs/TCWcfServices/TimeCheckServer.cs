// Stand-in for the TimeCheck server (TCWcfServices.svc), not the real one: start-up, routing and query parsing.
using System.Text;

namespace TCWcfServices;

public static class TimeCheckServer
{
    // args: --urls <address> (as any ASP.NET Core app), --seed <path> (default: seed.json beside the assembly),
    // --outbox <dir> (where mail goes; default: TCWcfServices-outbox under the temp folder).
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning); // not every request line (a photo is megabytes)
        builder.WebHost.ConfigureKestrel(k =>
        {
            // The app sends a profile photo as base64 in the query, so a request line may run to megabytes.
            k.Limits.MaxRequestLineSize = 32 << 20;
            k.Limits.MaxRequestHeadersTotalSize = 33 << 20;
            k.Limits.MaxRequestBufferSize = 64 << 20;
        });
        string seed = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
        string outbox = builder.Configuration["outbox"] ?? Path.Combine(Path.GetTempPath(), "TCWcfServices-outbox");
        var state = new TimeCheckState(File.ReadAllText(seed), outbox);

        var app = builder.Build();
        app.MapGet("/TCWcfServices.svc/{operation}/json", async context =>
        {
            string operation = (string)context.Request.RouteValues["operation"]!;
            string? body = state.Handle(operation, new Query(context.Request.QueryString.Value));
            if (body == null)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.Body.WriteAsync(Encoding.UTF8.GetBytes(body));
        });
        return app;
    }
}

// The raw query string as the app builds it: the app encodes only the free-text values, so the others come raw
// (a '+' stays a '+'); names are matched without regard to case (the app spells the same parameter many ways).
public class Query
{
    readonly Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);

    public Query(string? raw)
    {
        foreach (string pair in (raw ?? "").TrimStart('?').Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string name = Uri.UnescapeDataString(eq < 0 ? pair : pair[..eq]);
            values.TryAdd(name, eq < 0 ? "" : Uri.UnescapeDataString(pair[(eq + 1)..]));
        }
    }

    public string this[string name] => values.TryGetValue(name, out var v) ? v : "";

    public bool Has(string name) => values.ContainsKey(name);
}
