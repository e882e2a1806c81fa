using Blazored.Toast;
using DataAccessLib;
using belreTec.Model;
using valbemexBlazor;
using valbemexCommon.Model;

var builder = WebApplication.CreateBuilder(args);
// The libraries' static files (the framework script, the toasts' css) are served from the build output in every environment.
builder.WebHost.UseStaticWebAssets();
Program.AddServices(builder.Services);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.MapStaticAssets();
app.UseAntiforgery();
app.MapRazorComponents<belreTec.App>().AddInteractiveServerRenderMode();
// The program has no page at its root: the root address opens the first page of the menu.
app.MapGet("/", () => Results.Redirect("accheadmst"));
app.Run();

public partial class Program
{
    /// <summary>The services the pages inject; the tests register the same.</summary>
    public static void AddServices(IServiceCollection services)
    {
        services.AddScoped<Sql_DB>();
        services.AddScoped<ISqlDB>(sp => sp.GetRequiredService<Sql_DB>());
        services.AddScoped<ISqlDataAccess>(sp => sp.GetRequiredService<Sql_DB>());
        services.AddScoped<ICommon_Service, Common_Service>();
        services.AddScoped<IAccount_Services, Account_Services>();
        services.AddBlazoredToast();
        services.AddLocalization();
    }
}
