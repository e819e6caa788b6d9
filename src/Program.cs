/*
 * Starts a Blazor WebAssembly app: CreateHost registers logging, the Blazorise UI libraries, an
 * HttpClient, the scoped PowerShell services and a worker factory, then builds the host. It
 * publishes the host configuration through a static field and awaits PowerShellService
 * initialization before returning, so Main runs the host only after that setup has finished.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Components.WebAssembly.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using Blazorise;
using Blazorise.Icons.FontAwesome;
using Blazorise.Bootstrap;
using BlazorWorker.Core;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo
{
    public class Program
    {
        /// <summary>
        /// Static so that code outside dependency injection can read the host configuration; it
        /// stays null until CreateHost has built the host.
        /// </summary>
        public static IConfiguration Configuration;

        public static async Task Main(string[] args)
        {
            var host = await CreateHost(args);
            await host.RunAsync();
        }

        public static async Task<WebAssemblyHost> CreateHost(string[] args) {
            WebAssemblyHostBuilder builder = WebAssemblyHostBuilder.CreateDefault(args);

            builder.Services.AddLogging(logger => {
            });

            builder.Services.AddScoped<LazyAssemblyLoader>();
            
            // https://blazorise.com/docs/installation/standalone/wasm
            builder.Services.AddBlazorise(options => { options.ChangeTextOnKeyPress = true; }).AddBootstrapProviders().AddFontAwesomeIcons();

            builder.RootComponents.Add<App>("app");

            // Relative request URIs resolve against the address the app was served from.
            builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
            builder.Services.AddScoped<PowerShellFileSystemService>();
            builder.Services.AddScoped<PowerShellHostService>();
            builder.Services.AddScoped<PowerShellRunspaceService>();
            builder.Services.AddScoped<PowerShellFormatterService>();
            builder.Services.AddScoped<PowerShellService>();
            builder.Services.AddWorkerFactory();

            WebAssemblyHost host = builder.Build();

            // Configuration has to be set prior to PowerShellService.Initialize()
            Configuration = host.Configuration;

            host.Services.UseBootstrapProviders();
            host.Services.UseFontAwesomeIcons();

            PowerShellService pss = host.Services.GetRequiredService<PowerShellService>();

            // If initialization throws, the exception propagates out of Main and the host never
            // starts running.
            await pss.InitializeAsync();

            return host;
        }
    }
}
