/*
 * Renders a settings page that has only the fixed header bar, with an icon link and a toggler,
 * followed by an empty padded content area. It has no state, parameters or event handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazorise;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/Settings")]
    [Layout(typeof(Shared.MainLayout))]
    public class Settings : ComponentBase
    {
        /// <summary>
        /// The sequence numbers follow the same header layout as the other pages, but Blazor only
        /// needs them to be unique and stable within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            // Fixed keeps the header in place while the page scrolls.
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Bar>(3);
                // Breakpoint.Desktop sets the width at which the bar expands. Below that width,
                // the BarToggler added after the brand collapses and expands the bar.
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
                            item.AddAttribute(13, "To", "");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", (IconName)307);
                                link.CloseComponent();
                                link.AddMarkupContent(17, "\r\n                    Settings\r\n                ");
                            }));
                            item.CloseComponent();
                        }));
                        brand.CloseComponent();
                    }));
                    bar.CloseComponent();
                    bar.AddMarkupContent(18, "\r\n        ");
                    bar.OpenComponent<BarToggler>(19);
                    bar.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\r\n\r\n");
            builder.OpenComponent<LayoutContent>(21);
            // Only horizontal padding is set and no ChildContent is passed, so the content area
            // renders empty.
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.CloseComponent();
        }
    }
}
