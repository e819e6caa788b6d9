/*
 * Routable placeholder page under the main layout, rendered by hand: a fixed header bar with an
 * icon and the title Bookmarks, a toggler, and an empty padded content area.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/Bookmarks")]
    [Layout(typeof(MainLayout))]
    public class Bookmarks : ComponentBase
    {
        /// <summary>
        /// The IconName is cast from a raw number, and it is passed as-is to the BarIcon in the
        /// brand.
        /// </summary>
        private const IconName BookmarksIcon = (IconName)32;

        /// <summary>
        /// Empty parameterless constructor; Blazor needs one to create the routed component.
        /// </summary>
        public Bookmarks()
        {

        }

        /// <summary>
        /// Uses the same header structure and sequence numbers as the other pages; each number must
        /// stay unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Bar>(3);
                header.AddAttribute(4, "Breakpoint", Breakpoint.Desktop);
                header.AddAttribute(5, "Background", Background.Light);
                header.AddAttribute(6, "ThemeContrast", ThemeContrast.Light);
                header.AddAttribute(7, "ChildContent", (RenderFragment)(bar =>
                {
                    bar.OpenComponent<BarBrand>(8);
                    bar.AddAttribute(9, "ChildContent", (RenderFragment)(brand =>
                    {
                        brand.OpenComponent<BarItem>(10);
                        brand.AddAttribute(11, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BarLink>(12);
                            // An empty To value points the brand link at the app's base path.
                            item.AddAttribute(13, "To", "");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", BookmarksIcon);
                                link.CloseComponent();
                                link.AddMarkupContent(17, "\r\n                    Bookmarks\r\n                ");
                            }));
                            item.CloseComponent();
                        }));
                        brand.CloseComponent();
                    }));
                    bar.CloseComponent();
                    bar.AddMarkupContent(18, "\r\n        ");
                    // Toggler for collapsing the bar on narrow screens.
                    bar.OpenComponent<BarToggler>(19);
                    bar.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\r\n\r\n");
            // Content area with horizontal padding only; no ChildContent is added, so it renders
            // empty.
            builder.OpenComponent<LayoutContent>(21);
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.CloseComponent();
        }
    }
}
