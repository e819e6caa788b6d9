using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// Prepares PowerShell's home folder ($PSHOME) in the browser's in-memory file system: the
    /// settings file and the manifests of the built-in modules, which the app carries as resources
    /// named "Modules/&lt;module&gt;/&lt;module&gt;.psd1".
    /// </summary>
    public class PowerShellFileSystemService
    {
        public const string HomeDirectory = "/PowerShell/";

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
            var assembly = typeof(PowerShellFileSystemService).Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.StartsWith("Modules/"))
                {
                    string file = Path.Combine(HomeDirectory, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    using Stream resource = assembly.GetManifestResourceStream(name);
                    using FileStream stream = File.Create(file);
                    await resource.CopyToAsync(stream);
                }
            }
        }
    }
}
