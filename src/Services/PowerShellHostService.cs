using System;
using System.Globalization;
using System.Management.Automation.Host;

namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// The host of the app's runspace, seen by scripts as $Host. It has no interactive user
    /// interface: pages show what scripts return, not what they write to the host.
    /// </summary>
    public class PowerShellHostService : PSHost
    {
        private readonly Guid instanceId = Guid.NewGuid();

        public override string Name => "PowerShell Blazor WebAssembly Host";

        public override Version Version => typeof(PSHost).Assembly.GetName().Version;

        public override Guid InstanceId => instanceId;

        public override PSHostUserInterface UI => null;

        public override CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

        public override CultureInfo CurrentUICulture => CultureInfo.CurrentUICulture;

        /// <summary>
        /// A page cannot be ended from a script, so exit requests are ignored.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
        }

        public override void EnterNestedPrompt() => throw new NotSupportedException("Nested prompts need an interactive host.");

        public override void ExitNestedPrompt() => throw new NotSupportedException("Nested prompts need an interactive host.");

        public override void NotifyBeginApplication()
        {
        }

        public override void NotifyEndApplication()
        {
        }
    }
}
