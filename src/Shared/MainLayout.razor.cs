/*
 * Lays out the app as a Blazorise Layout with a sider, placing LeftSideBarLayout in the sider and
 * the routed page in an inner Layout beside it. The Layout attribute nests this whole layout
 * inside RootLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Shared
{
    [Layout(typeof(RootLayout))]
    public class MainLayout: LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Blazorise.Layout>(0);
            // Sider is set to true so the outer Layout arranges its LayoutSider child as a side
            // column next to the inner Layout.
            builder.AddAttribute(1, "Sider", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<Blazorise.LayoutSider>(3);
                layout.AddAttribute(4, "ChildContent", (RenderFragment)(sider =>
                {
                    sider.OpenComponent<Blazorise.LayoutSiderContent>(5);
                    sider.AddAttribute(6, "ChildContent", (RenderFragment)(siderContent =>
                    {
                        siderContent.OpenComponent<LeftSideBarLayout>(7);
                        siderContent.CloseComponent();
                    }));
                    sider.CloseComponent();
                }));
                layout.CloseComponent();
                layout.AddMarkupContent(8, "\r\n    ");
                layout.OpenComponent<Blazorise.Layout>(9);
                layout.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                {
                    // Body is the page the router picked, so every page appears to the right of
                    // the sidebar.
                    content.AddContent(11, Body);
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
