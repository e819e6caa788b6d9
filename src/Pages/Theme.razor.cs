/*
 * Builds the Theme page by hand as a render tree. A fixed, light header bar holds a brand link
 * with a desktop icon and the word Theme, followed by a toggler. Padded content below it holds a
 * ThemeColorSelector. The selector reads its value from the cascaded theme on each render, and its
 * ValueChanged is handled by OnPrimaryColorChanged, which edits that same theme object.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    /// <summary>
    /// Shows the colour selector; a clicked shade becomes the primary colour of the app's theme,
    /// which App's ThemeProvider hands down.
    /// </summary>
    [Route("/Theme")]
    [Layout(typeof(MainLayout))]
    public class Theme : ComponentBase
    {
        /// <summary>
        /// Supplied by an ancestor, and the render reads it without a null check, so the page needs
        /// a cascading Theme above it.
        /// </summary>
        [CascadingParameter] private Blazorise.Theme AppTheme { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            // Each nested RenderFragment lambda gets its own builder, but the sequence numbers
            // keep counting up across all of them.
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
                            item.AddAttribute(13, "To", "");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", IconName.Desktop);
                                link.CloseComponent();
                                // The surrounding whitespace is emitted as is, and in HTML it
                                // collapses to single spaces around the text.
                                link.AddMarkupContent(17, "\r\n                    Theme\r\n                ");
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
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ThemeColorSelector>(24);
                // Reading the value on every render keeps the selector in step with the theme
                // after a change.
                content.AddAttribute(25, "Value", AppTheme.ColorOptions.Primary);
                // Creating the callback with this page as receiver makes the page render again
                // after each change.
                content.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, OnPrimaryColorChanged));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void OnPrimaryColorChanged(string color)
        {
            // Both option sets receive the shade before any notice goes out, so listeners see one
            // complete change.
            AppTheme.ColorOptions.Primary = color;
            AppTheme.BackgroundOptions.Primary = color;
            // Until this call the new shade exists only in memory; it raises the theme's change
            // notice, which the providing ThemeProvider handles by restyling the app.
            AppTheme.ThemeHasChanged();
        }
    }
}
