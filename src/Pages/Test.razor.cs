/*
 * Renders a test page with a header bar and a red focusable box that logs each key pressed inside
 * it. The box's keydown handler receives keys pressed both on the box itself and in the text input
 * nested in it, since the event bubbles from the input to the container. The handler only writes
 * the key name to the console.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;
using System;
using System.Threading.Tasks;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/Test")]
    [Layout(typeof(MainLayout))]
    public class Test : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Bar>(3);
                header.AddAttribute(4, "Breakpoint", Blazorise.Breakpoint.Desktop);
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
                                link.AddAttribute(16, "IconName", IconName.Dashboard);
                                link.CloseComponent();
                                link.AddMarkupContent(17, "\r\n                    Test\r\n                ");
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
            // Is4.OnX applies the padding only to the left and right sides.
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(24, "div");
                // A tabindex of 0 makes the div focusable so it can receive keydown events itself,
                // not only those bubbling from the input.
                content.AddAttribute(25, "tabindex", "0");
                content.AddAttribute(26, "id", "test-container-keydown");
                content.AddAttribute(27, "style", "height:100px;background-color: red");
                // Blazor wires this callback to the browser's keydown event on the div; it fires
                // for keys typed in the inner input as well.
                content.AddAttribute(28, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownPress));
                content.AddMarkupContent(29, "\r\n        test container key down\r\n        <input type=\"text\" placeholder=\"Enter text to fire OnKeyDown of the container\">");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes the key name, for example "a" or "Enter", to the console; in Blazor WebAssembly
        /// this shows in the browser's developer console.
        /// </summary>
        private async Task OnKeyDownPress(KeyboardEventArgs keyPress)
        {
            System.Console.WriteLine(keyPress.Key);
            // Nothing here is asynchronous; awaiting the completed task only satisfies the async
            // signature.
            await Task.CompletedTask;
        }
    }
}
