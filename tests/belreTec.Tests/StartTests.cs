/*
 * Checks that the services registered by TestDb.NewContext satisfy every injected property of
 * every routed component, and that rendering a page inside MainLayout points the data services at
 * the seeded year database and company.
 */
using System.Reflection;
using belreTec.Model;
using Bunit;
using DataAccessLib;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using valbemexCommon.Model;
using Xunit;

namespace belreTec.Tests;

public class StartTests
{
    [Fact]
    public void EveryPageGetsItsInjectedServices()
    {
        using var ctx = TestDb.NewContext();
        var pages = typeof(Program).Assembly.GetTypes().Where(t => t.GetCustomAttributes<RouteAttribute>().Any()).ToList();
        // The count of routed pages is fixed here, so adding or removing a page fails the test
        // until the number is updated.
        Assert.Equal(21, pages.Count);
        // Non-public properties are included as well; GetRequiredService throws for an
        // unregistered type, so a missing registration fails at this call.
        foreach (var prop in pages.SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                                  .Where(p => p.IsDefined(typeof(InjectAttribute))))
            Assert.NotNull(ctx.Services.GetRequiredService(prop.PropertyType));
    }

    [Fact]
    public async Task LayoutPointsTheServicesAtTheSeededYearAndCompany()
    {
        using var ctx = TestDb.NewContext();
        // Any page will do, because the layout is what sets YearDB.
        var cut = ctx.RenderPage<belreTec.Pages.Reports.RptTarij>();
        // The layout sets YearDB asynchronously, so the check is retried on each render until it
        // passes.
        cut.WaitForAssertion(() => Assert.Equal("acc2026", ctx.Services.GetRequiredService<ISqlDataAccess>().YearDB));
        var cash = await ctx.Services.GetRequiredService<IAccount_Services>().GetAccList(AccTypes.Cash, "");
        Assert.Contains(cash, a => a.ACC_NAME == "Cash");
        var company = await ctx.Services.GetRequiredService<ICommon_Service>().GetCompanyList(null);
        Assert.Equal("belreTec Demo Company", company[0].CMP_NAME);
    }
}
