/*
 * An empty class that only carries the MainLayout layout attribute; its constructor and Execute do
 * nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [LayoutAttribute(typeof(MainLayout))]
    public class _Imports
    {
        public _Imports()
        {
        }

        protected void Execute()
        {
        }
    }
}
