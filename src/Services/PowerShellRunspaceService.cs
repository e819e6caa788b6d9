using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;

namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// Opens the one runspace of the app, on the browser's only thread. It is opened once, by
    /// whichever instance asks first, and is never closed: closing waits on other threads.
    /// </summary>
    public class PowerShellRunspaceService
    {
        private static Task<Runspace> runspace;

        private readonly PowerShellHostService host;
        private readonly PowerShellFileSystemService fileSystem;

        public PowerShellRunspaceService(PowerShellHostService host, PowerShellFileSystemService fileSystem)
        {
            this.host = host;
            this.fileSystem = fileSystem;
        }

        public Task<Runspace> GetRunspaceAsync() => runspace ??= OpenAsync();

        private async Task<Runspace> OpenAsync()
        {
            // The telemetry channel's background loop would block the only thread.
            Environment.SetEnvironmentVariable("POWERSHELL_TELEMETRY_OPTOUT", "1");
            await fileSystem.PrepareHomeAsync();
            // Engine logging goes to the system log through a native library the browser lacks.
            typeof(PSObject).Assembly.GetType("System.Management.Automation.MshLog")
                .GetMethod("SetDummyLog", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { "Microsoft.PowerShell" });

            InitialSessionState initialSessionState = InitialSessionState.CreateDefault();
            initialSessionState.ThreadOptions = PSThreadOptions.UseCurrentThread;
            Runspace opened = RunspaceFactory.CreateRunspace(host, initialSessionState);
            opened.ThreadOptions = PSThreadOptions.UseCurrentThread;
            opened.Open();

            // PowerShell's native library resolver throws for assemblies without a location, and
            // throwing inside the runtime's callback ends the runtime; without it a missing native
            // library is a DllNotFoundException, which PowerShell handles.
            typeof(AssemblyLoadContext).GetField("_resolvingUnmanagedDll", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(AssemblyLoadContext.Default, null);
            // Command completion from C# runs in the default runspace.
            Runspace.DefaultRunspace = opened;
            return opened;
        }
    }
}
