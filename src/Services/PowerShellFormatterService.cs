namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// Turns result objects into what the pages show.
    /// </summary>
    public class PowerShellFormatterService
    {
    }
}
