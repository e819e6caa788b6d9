/*
 * Declares an empty _Imports class with a no-op Execute method, with missing-XML-comment warning
 * 1591 turned off.
 */
#pragma warning disable 1591

namespace Microsoft.PowerShell.Blazor.Wasm.Demo
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}

#pragma warning restore 1591
