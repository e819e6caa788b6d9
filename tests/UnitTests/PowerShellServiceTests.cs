/*
 * Runs PowerShellService against the app's one runspace and checks how that runspace is set up,
 * what the arguments of the full InvokeScriptAsync overload do, and how script errors come back.
 * Test parallelization is off, so the tests use the shared runspace one at a time. Variables and
 * history left by one script stay for the scripts after it.
 */
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using Xunit;

// The app has one runspace, which runs one script at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PowerShellServiceTests
{
    private readonly PowerShellService service = new PowerShellService();

    [Fact]
    public async Task TheRunspaceOpensOnceWithItsHostAndTheBuiltInModulesInItsHome()
    {
        // A second runspace service returns the same runspace after InitializeAsync, so the
        // runspace is shared across service instances.
        Runspace first = await new PowerShellRunspaceService(new PowerShellHostService(), new PowerShellFileSystemService()).GetRunspaceAsync();
        await service.InitializeAsync();
        Assert.Same(first, await new PowerShellRunspaceService(new PowerShellHostService(), new PowerShellFileSystemService()).GetRunspaceAsync());
        Assert.Equal(new[] { "PowerShell Blazor WebAssembly Host" }, await service.InvokeScriptAsync<string>("$Host.Name"));
        Assert.Contains("\"EnableScriptBlockLogging\":false", File.ReadAllText("/PowerShell/powershell.config.json"));
        // Order() sorts both lists, so the checks hold whatever order the files or modules are
        // found in. The module folder holds only the four built-in manifests, and Get-Module
        // -ListAvailable finds exactly those four modules.
        Assert.Equal(new[] { "Microsoft.PowerShell.Host.psd1", "Microsoft.PowerShell.Management.psd1", "Microsoft.PowerShell.Security.psd1", "Microsoft.PowerShell.Utility.psd1" },
            Directory.GetFiles("/PowerShell/Modules", "*", SearchOption.AllDirectories).Select(Path.GetFileName).Order());
        Assert.Equal(new[] { "Microsoft.PowerShell.Host", "Microsoft.PowerShell.Management", "Microsoft.PowerShell.Security", "Microsoft.PowerShell.Utility" },
            (await service.InvokeScriptAsync<string>("(Get-Module -ListAvailable).Name")).Order());
    }

    [Fact]
    public async Task TheInvokeArgumentsAreTheInputTheSettingsTheCallbackAndTheScope()
    {
        var input = new PSDataCollection<int> { 1, 2 };
        // Completing the collection lets $input end after 1 and 2 instead of waiting for more
        // items.
        input.Complete();
        bool called = false;
        // The arguments are the input, null settings, the callback and true. The next lines show
        // that true runs the script in a local scope: $local is gone afterwards, while $global,
        // set through the one-argument overload, stays.
        Assert.Equal(new[] { "10", "20" }, await service.InvokeScriptAsync<int, string>("$input | ForEach-Object { $_ * 10 }; $local = 1", input, null, _ => called = true, true));
        Assert.True(called);
        await service.InvokeScriptAsync<string>("$global = 1");
        Assert.Equal(new[] { "False", "True" }, await service.InvokeScriptAsync<string>("$null -ne $local; $null -ne $global"));
        // With AddToHistory set, the script's text is recorded, so the last entry from Get-History
        // is that text.
        await service.InvokeScriptAsync<PSObject, string>("'remembered'", null, new PSInvocationSettings { AddToHistory = true }, null, false);
        Assert.Equal("'remembered'", (await service.InvokeScriptAsync<string>("(Get-History)[-1].CommandLine")).Single());
    }

    [Fact]
    public async Task AFailingScriptGivesItsErrorAsOutputAndTheNextScriptRuns()
    {
        // A failing command's message comes back as an output line and the script goes on to
        // output 'after'. A parse error and a throw also come back as their messages.
        Assert.Equal(new[] { "Cannot find path '/nope' because it does not exist.", "after" }, await service.InvokeScriptAsync<string>("Get-Item /nope; 'after'"));
        Assert.Contains("You must provide a value expression", (await service.InvokeScriptAsync<string>("1 +* 2")).Single());
        Assert.Equal(new[] { "boom" }, await service.InvokeScriptAsync<string>("throw 'boom'"));
        // The overload without a type argument returns one formatted string: a table with a
        // CommandType and Name header, dashes under it and a Cmdlet row for Get-Module.
        Assert.Matches(@"^\s+CommandType +Name[\s\S]+\n-+ +-+[\s\S]+\nCmdlet +Get-Module ", await service.InvokeScriptAsync("Get-Command -Name Get-Module"));
    }
}
