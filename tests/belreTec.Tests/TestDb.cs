// Shared test setup: the program's services on a bunit context, against the database of src/appsettings.json.
using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using belreTec.Shared;

// The test classes share one database, so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace belreTec.Tests;

public static class TestDb
{
    public static readonly IConfiguration Config = new ConfigurationBuilder().AddJsonFile("appsettings.json").AddEnvironmentVariables().Build();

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

    /// <summary>Renders a page inside the program's layout, which points the services at the session's year first.</summary>
    public static IRenderedComponent<MainLayout> RenderPage<TPage>(this BunitContext ctx) where TPage : IComponent
    {
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.JSInterop.Setup<int[]>("getBrowserDimension").SetResult(new[] { 900, 1600 });
        return ctx.Render<MainLayout>(p => p.Add(x => x.Body, b => { b.OpenComponent<TPage>(0); b.CloseComponent(); }));
    }

    /// <summary>Runs statements on the session's year through the program's ISqlDB (the tests' clean-up).</summary>
    public static async Task RunSql(params string[] statements)
    {
        using var ctx = NewContext();
        var db = ctx.Services.GetRequiredService<valbemexBlazor.ISqlDB>();
        await db.SetJS(ctx.JSInterop.JSRuntime);
        foreach (string cSql in statements) await db.UpdateSqlAsync(cSql);
    }

    /// <summary>Fires a click or change again when a render in between replaced the element's handler.</summary>
    public static void Fire(Action act)
    {
        for (int i = 0; ; i++)
            try { act(); return; }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (i < 40) { Thread.Sleep(50); }
    }
}
