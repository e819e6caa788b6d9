/*
 * Renders a color picker with one row for each entry in ThemeColors.Items and one clickable square
 * for each of its shades, painted with that shade's value. Clicking a square assigns Value. The
 * setter then re-renders, so the matching square gets the "selected" class, and raises
 * ValueChanged for two-way binding with the parent. An inline style block sizes the squares.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazorise;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Shared
{
    public class ThemeColorSelector : ComponentBase
    {

        private string _value;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    .app-theme-color-item {\r\n        display: table-cell;\r\n        width: 36px;\r\n        height: 36px;\r\n        vertical-align: top;\r\n        text-align: center;\r\n        color: white;\r\n        cursor: pointer;\r\n    }\r\n\r\n        .app-theme-color-item .material-icons {\r\n            display: flex;\r\n            height: 100%;\r\n            align-items: center;\r\n            justify-content: center;\r\n        }\r\n\r\n        .app-theme-color-item.selected { \r\n            /* border: 1px solid black; */\r\n        }\r\n</style>\r\n\r\n");
            builder.OpenElement(1, "div");
            foreach (ThemeColor themeColor in ThemeColors.Items.Values)
            {
                // The same sequence numbers repeat on every loop pass. Blazor then matches the
                // squares between renders by their position.
                builder.OpenElement(2, "div");
                foreach (ThemeColorShade shade in themeColor.Shades.Values)
                {
                    // The local copy gives each click lambda its own shade value to pass to
                    // OnClick.
                    string color = shade.Value;
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", ClassNames(color));
                    builder.AddAttribute(5, "style", "background: " + color);
                    builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(color)));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        [Parameter]
        public string Value {
            get => _value;
            set
            {
                // Nothing happens when the value is unchanged. This stops a parent that binds
                // ValueChanged back into Value from raising the event again for the same color.
                if (value != _value)
                {
                    _value = value;
                    StateHasChanged();
                    // The returned task is discarded, so the setter does not wait for the parent's
                    // handler to finish.
                    _ = ValueChanged.InvokeAsync(value);
                }
            }
        }

        /// <summary>
        /// A square gets "app-theme-color-item selected" when its color string equals Value
        /// exactly, and only "app-theme-color-item" otherwise.
        /// </summary>
        private string ClassNames(string value) => "app-theme-color-item" + (value == Value ? " selected" : "");

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        private Task OnClick(string value)
        {
            Value = value;
            return Task.CompletedTask;
        }
    }
}
