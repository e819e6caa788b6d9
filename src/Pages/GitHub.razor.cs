/*
 * Renders the page at the /GitHub route inside the shared main layout: a fixed header with a light
 * navigation bar whose brand link shows an icon and the label GitHub, then a content area with
 * horizontal padding. The render tree is built by hand, and each ChildContent is a private method
 * passed as a RenderFragment. Control runs from BuildRenderTree down through the header bar, its
 * content, the brand item and the link, and ends at the icon and label.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/GitHub")]
    [LayoutAttribute(typeof(Microsoft.PowerShell.Blazor.Wasm.Demo.Shared.MainLayout))]
    public class GitHub : ComponentBase
    {
        /// <summary>
        /// The enum is built from a raw number, not a named member, and passed unchanged to the bar
        /// icon.
        /// </summary>
        private const IconName HeaderIcon = (IconName)146;

        /// <summary>
        /// Sequence numbers are fixed literals at each call site, and Blazor's diffing uses them to
        /// match frames between renders, so they must stay constant. The content area gets padding
        /// but no child content, so it renders empty.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderHeaderBar);
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\r\n\r\n");
            builder.OpenComponent<LayoutContent>(21);
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.CloseComponent();
        }

        private void RenderHeaderBar(RenderTreeBuilder builder)
        {
            // The Desktop breakpoint and the BarToggler added beside the brand together set how
            // the bar collapses on narrower screens.
            builder.OpenComponent<Bar>(3);
            builder.AddAttribute(4, "Breakpoint", Breakpoint.Desktop);
            builder.AddAttribute(5, "Background", Background.Light);
            builder.AddAttribute(6, "ThemeContrast", ThemeContrast.Light);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderBarContent);
            builder.CloseComponent();
        }

        private void RenderBarContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BarBrand>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderBrand);
            builder.CloseComponent();
            builder.AddMarkupContent(18, "\r\n        ");
            builder.OpenComponent<BarToggler>(19);
            builder.CloseComponent();
        }

        private void RenderBrand(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BarItem>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderBrandLink);
            builder.CloseComponent();
        }

        private void RenderBrandLink(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BarLink>(12);
            builder.AddAttribute(13, "To", "");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderBrandLinkContent);
            builder.CloseComponent();
        }

        private void RenderBrandLinkContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BarIcon>(15);
            builder.AddAttribute(16, "IconName", HeaderIcon);
            builder.CloseComponent();
            // The whitespace around the label is rendered as written.
            builder.AddMarkupContent(17, "\r\n                    GitHub\r\n                ");
        }
    }
}
