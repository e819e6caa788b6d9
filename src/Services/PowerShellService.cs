using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;

namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// Runs scripts in the app's runspace. A script's errors are part of its output, so a failing
    /// script shows why it failed instead of ending the caller.
    /// </summary>
    public class PowerShellService
    {
        private readonly PowerShellRunspaceService runspaceService;

        /// <summary>
        /// For an instance made without dependency injection, such as a worker's: it shares the
        /// runspace that the app has opened.
        /// </summary>
        public PowerShellService() : this(new PowerShellRunspaceService(new PowerShellHostService(), new PowerShellFileSystemService()))
        {
        }

        public PowerShellService(PowerShellRunspaceService runspaceService)
        {
            this.runspaceService = runspaceService;
        }

        public Task InitializeAsync() => runspaceService.GetRunspaceAsync();

        /// <summary>
        /// Runs a script with the engine's invoke arguments: the objects piped into it, its
        /// invocation settings, a callback for when it has finished, and whether it runs in a
        /// scope of its own. Output is converted to TOutput.
        /// </summary>
        public Task<PSDataCollection<TOutput>> InvokeScriptAsync<TInput, TOutput>(string script, PSDataCollection<TInput> input, PSInvocationSettings settings, AsyncCallback callback, bool useLocalScope)
        {
            return InvokeAsync<TInput, TOutput>(powerShell => powerShell.AddScript(script, useLocalScope), input, settings, callback);
        }

        /// <summary>
        /// Runs a script in the global scope, so that what it defines stays for the next script.
        /// </summary>
        public async Task<IEnumerable<T>> InvokeScriptAsync<T>(string script)
        {
            return await InvokeScriptAsync<PSObject, T>(script, null, null, null, false);
        }

        /// <summary>
        /// Runs a script and returns its output formatted as PowerShell shows it on a console.
        /// </summary>
        public async Task<string> InvokeScriptAsync(string script)
        {
            return string.Concat(await InvokeAsync<PSObject, string>(powerShell => powerShell.AddScript(script).AddCommand("Out-String"), null, null, null));
        }

        private async Task<PSDataCollection<TOutput>> InvokeAsync<TInput, TOutput>(Action<System.Management.Automation.PowerShell> addCommands, PSDataCollection<TInput> input, PSInvocationSettings settings, AsyncCallback callback)
        {
            var output = new PSDataCollection<TOutput>();
            using var powerShell = System.Management.Automation.PowerShell.Create();
            powerShell.Runspace = await runspaceService.GetRunspaceAsync();
            addCommands(powerShell);
            powerShell.Commands.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);
            try
            {
                await powerShell.InvokeAsync(input, output, settings, callback, null);
            }
            catch (RuntimeException exception)
            {
                // Parse errors and terminating errors end the script; they are its last output.
                output.Add(LanguagePrimitives.ConvertTo<TOutput>(exception.ErrorRecord));
            }
            return output;
        }
    }
}
