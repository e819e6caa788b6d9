/*
 * Renders the Query and Worker pages with bUnit against the same services Program.cs registers,
 * then checks how the pages answer script runs and dispose clicks. The constructor registers every
 * service before a test renders a page. The Worker test drives one page through runs and
 * disposals, checking after each step which dispose buttons are disabled.
 */
using System.Linq;
using System.Threading.Tasks;
using Blazorise;
using Blazorise.Bootstrap;
using Blazorise.Icons.FontAwesome;
using BlazorWorker.Core;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Pages;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using Xunit;

/// <summary>
/// Pages rendered with the services Program.cs registers.
/// </summary>
public class PagesTests : BunitContext
{
    public PagesTests()
    {
        Services.AddBlazorise(options => { }).AddBootstrapProviders().AddFontAwesomeIcons();
        Services.AddScoped<PowerShellFileSystemService>();
        Services.AddScoped<PowerShellHostService>();
        Services.AddScoped<PowerShellRunspaceService>();
        Services.AddScoped<PowerShellFormatterService>();
        Services.AddScoped<PowerShellService>();
        Services.AddWorkerFactory();
        // Loose mode makes JavaScript interop calls from the pages return defaults instead of
        // failing the render, as no browser is present.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public async Task QueryJoinsTheOutputsWithNewLines()
    {
        Render<Query>();
        // Each output becomes one line, with no trailing new line, and an empty array gives an
        // empty string.
        Assert.Equal("1\n2", await Query.InvokeScriptAsyncFromJS("1; 2"));
        Assert.Equal("", await Query.InvokeScriptAsyncFromJS("@()"));
    }

    [Fact]
    public void WorkerDisposeButtonsFollowTheServiceAndTheWorker()
    {
        var page = Render<Worker>();
        // Gives the texts of the disabled secondary buttons, which the assertions below expect to
        // be the two dispose buttons.
        string[] Disabled() => page.FindAll("button.btn-secondary").Where(button => button.HasAttribute("disabled")).Select(button => button.TextContent).ToArray();
        void Run(int outputs)
        {
            page.Find("button.btn-primary").Click();
            // Each run adds one list item containing ") = ", so after the nth run the count is n.
            page.WaitForAssertion(() => Assert.Equal(outputs, page.FindAll("li").Count(item => item.TextContent.Contains(") = "))));
        }
        Assert.Equal(new[] { "Dispose Service", "Dispose Worker" }, Disabled());
        Run(1);
        Assert.Empty(Disabled());
        page.FindAll("button.btn-secondary")[0].Click();
        Assert.Equal(new[] { "Dispose Service" }, Disabled());
        Run(2);
        Assert.Empty(Disabled());
        page.FindAll("button.btn-secondary")[1].Click();
        Assert.Equal(new[] { "Dispose Service", "Dispose Worker" }, Disabled());
        Run(3);
        // The three runs, with the service and then the worker disposed between them, show three
        // "Creating background service" lines.
        Assert.Equal(3, page.FindAll("li").Count(item => item.TextContent.Contains("Creating background service")));
    }
}
