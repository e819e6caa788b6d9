/*
 * Renders only the routed content, with no surrounding markup, as the outermost layout for
 * MainLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Shared
{
    public class RootLayout: LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Body);
        }
    }
}
