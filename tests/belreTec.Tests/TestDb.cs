// Shared test setup: the program's services on a bunit context, against the database of src/appsettings.json.
using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace belreTec.Tests;

public static class TestDb
{
    public static readonly IConfiguration Config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();

    /// <summary>A context with Program.AddServices; getSessionValue answers the Session values of appsettings.json.</summary>
    public static BunitContext NewContext()
    {
        var ctx = new BunitContext();
        ctx.Services.AddSingleton(Config);
        Program.AddServices(ctx.Services);
        foreach (IConfigurationSection item in Config.GetSection("Session").GetChildren())
            ctx.JSInterop.Setup<string>("getSessionValue", item.Key).SetResult(item.Value);
        return ctx;
    }
}
