using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// Prepares PowerShell's home folder ($PSHOME) in the browser's in-memory file system: the
    /// settings file and the manifests of the built-in modules, fetched from the app's Modules
    /// folder.
    /// </summary>
    public class PowerShellFileSystemService
    {
        public const string HomeDirectory = "/PowerShell/";

        private static readonly string[] ModuleNames =
        {
            "Microsoft.PowerShell.Host", "Microsoft.PowerShell.Management", "Microsoft.PowerShell.Security", "Microsoft.PowerShell.Utility",
        };

        private readonly HttpClient httpClient;

        public PowerShellFileSystemService(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Must run before PowerShell is first used: assemblies have no location in the browser, so
        /// PowerShell takes its home from the application base directory set here.
        /// </summary>
        public async Task PrepareHomeAsync()
        {
            Directory.CreateDirectory(HomeDirectory);
            AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", HomeDirectory);
            // Script block logging would write to the system log, which the browser does not have.
            await File.WriteAllTextAsync(Path.Combine(HomeDirectory, "powershell.config.json"),
                "{\"PowerShellPolicies\":{\"ScriptBlockLogging\":{\"EnableScriptBlockLogging\":false}}}");
            foreach (string name in ModuleNames)
            {
                string folder = Directory.CreateDirectory(Path.Combine(HomeDirectory, "Modules", name)).FullName;
                await File.WriteAllBytesAsync(Path.Combine(folder, name + ".psd1"), await httpClient.GetByteArrayAsync($"Modules/{name}/{name}.psd1"));
            }
        }
    }
}
