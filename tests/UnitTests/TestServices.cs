using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.PowerShell.Blazor.Wasm.Services;

/// <summary>
/// The services as Program.cs joins them, with the app's Modules folder served from the
/// PowerShell SDK package, as the app's host page serves it.
/// </summary>
public static class TestServices
{
    public static readonly HttpClient HttpClient = new HttpClient(new ModulesHandler()) { BaseAddress = new Uri("http://app/") };

    public static PowerShellService CreatePowerShellService() =>
        new PowerShellService(new PowerShellRunspaceService(new PowerShellHostService(), new PowerShellFileSystemService(HttpClient)));

    private class ModulesHandler : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
            string file = Path.Combine(packages, "microsoft.powershell.sdk/7.6.10/contentFiles/any/any/runtimes/unix/lib/net10.0") + request.RequestUri.AbsolutePath;
            return Task.FromResult(File.Exists(file)
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(File.ReadAllBytes(file)) }
                : new HttpResponseMessage(HttpStatusCode.NotFound));
        }
    }
}
