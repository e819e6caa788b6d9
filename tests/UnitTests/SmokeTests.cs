using System.Linq;
using System.Threading.Tasks;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using Xunit;

public class SmokeTests
{
    [Fact]
    public async Task Runs()
    {
        var service = new PowerShellService();
        var result = await service.InvokeScriptAsync<string>("1+1");
        Assert.Equal("2", result.Single());
    }
}
