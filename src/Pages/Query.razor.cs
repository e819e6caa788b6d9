/*
 * Provides a page where the user types PowerShell into one text box, presses Run and sees the text
 * output in a second box; Clear empties both. OnInitialized copies the injected PowerShellService
 * into a static property because the JS-callable entry point is static and has no instance to
 * receive injection. The Run button and JavaScript both go through the same static
 * InvokeScriptAsync, which joins the string results with newlines. The static service is shared by
 * all instances and must be set by a page initialization before any call from JS.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using System.Threading.Tasks;
using System.Management.Automation;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using Blazorise;

#nullable enable
namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/Query")]
    [Layout(typeof(Shared.MainLayout))]
    public class Query : ComponentBase
    {
        /// <summary>
        /// To call InvokeScriptAsync method from JS, we need to have
        /// static method in dotnet.
        /// The injected service is kept here so that
        /// the static methods can reach it.
        /// </summary>
        private static PowerShellService PSService { get; set; }

        /// <summary>
        /// Filled by dependency injection before OnInitialized runs, which then copies it into the
        /// static PSService.
        /// </summary>
        [Inject] private PowerShellService PowerShellService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Collected Query field value
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// What we will put in HTML
        /// </summary>
        public string QueryBuilder { get; set; } = "$PSVersionTable | Out-String";

        /// <summary>
        /// Results string
        /// </summary>
        public string Results { get; set; }

        /// <summary>
        /// Hand-built render tree; the sequence numbers must stay fixed to their source positions
        /// for Blazor's diff.
        /// </summary>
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
                                link.AddAttribute(16, "IconName", (IconName)146);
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
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(24, "div");
                content.AddAttribute(25, "class", "form-row");

                content.OpenElement(26, "div");
                content.AddAttribute(27, "class", "form-group col-md-6");
                content.AddMarkupContent(28, "<label for=\"exampleFormControlTextarea1\">Query</label>\r\n            ");
                content.OpenElement(29, "textarea");
                content.AddAttribute(30, "class", "form-control");
                content.AddAttribute(31, "id", "queryBuilder");
                content.AddAttribute(32, "style", "width:100%; height:300px; overflow-y:auto; font-family:Consolas; font-size:0.9em;");
                // Two-way binding for the query box. Its value is rendered from QueryBuilder, and
                // oninput writes every keystroke back, so QueryBuilder is current whenever Run is
                // clicked. SetUpdatesAttributeName tells the renderer that this event changes the
                // value attribute, so the next diff does not overwrite what the user typed.
                content.AddAttribute(33, "value", BindConverter.FormatValue(QueryBuilder));
                content.AddAttribute(34, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => QueryBuilder = value, QueryBuilder));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.AddMarkupContent(35, "\r\n            <br>\r\n            ");
                content.OpenElement(36, "button");
                content.AddAttribute(37, "class", "btn btn-primary");
                content.AddAttribute(38, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, InvokeScriptFromClick));
                content.AddContent(39, "Run");
                content.CloseElement();
                content.AddMarkupContent(40, "\r\n            ");
                content.OpenElement(41, "button");
                content.AddAttribute(42, "class", "btn btn-danger");
                content.AddAttribute(43, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ClearQuery));
                content.AddContent(44, "Clear");
                content.CloseElement();
                content.CloseElement();

                content.AddMarkupContent(45, "\r\n        ");
                content.OpenElement(46, "div");
                content.AddAttribute(47, "class", "form-group col-md-6");
                content.AddMarkupContent(48, "<label for=\"exampleFormControlTextarea1\">Results</label>\r\n            ");
                content.OpenElement(49, "textarea");
                content.AddAttribute(50, "class", "form-control");
                content.AddAttribute(51, "id", "results");
                content.AddAttribute(52, "style", "width:100%; height:300px; overflow-y:auto; font-family:Consolas; font-size:0.9em;");
                // The results box binds on onchange rather than oninput, so edits made there reach
                // Results only when the box loses focus. The next Run or Clear overwrites them
                // either way.
                content.AddAttribute(53, "value", BindConverter.FormatValue(Results));
                content.AddAttribute(54, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Results = value, Results));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.CloseElement();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each initialization replaces the static reference, so with several instances the last
        /// one initialized is used. JS calls need this to have run at least once.
        /// </summary>
        protected override void OnInitialized()
        {
            PSService = this.PowerShellService;
        }

        /// <summary>
        /// Calling this method returns string results of PowerShell code.
        /// </summary>
        private static async Task<string> InvokeScriptAsync(string code)
        {
            // Awaits the service's string-typed invocation and joins the items with \n. Two
            // results, "a" and "b", become "a\nb", and an empty result set gives an empty string.
            var results = await PSService
                .InvokeScriptAsync<string>(code);

            return string.Join("\n", results);
        }

        /// <summary>
        /// Clears all of the string fields
        /// and everything on UI.
        /// </summary>
        private void ClearQuery()
        {
            // The chained assignment sets QueryBuilder, then Results, then Code to the empty
            // string. Blazor re-renders after the event handler, so both text boxes are emptied.
            Code = Results = QueryBuilder = string.Empty;
        }

        /// <summary>
        /// Runs on button click binding. Executes <see cref="InvokeScriptAsync"/>
        /// </summary>
        private async Task InvokeScriptFromClick()
        {
            // The query is captured into Code before QueryBuilder is cleared, because the script
            // still has to run after the box is emptied.
            Code = QueryBuilder;
            // Both boxes are cleared first. Because the handler is async, Blazor re-renders when
            // it first yields at the await, so the empty boxes show while the script runs and the
            // output appears once it finishes.
            QueryBuilder = Results = string.Empty;

            Results = await InvokeScriptAsync(Code);
        }

        /// <summary>
        /// Invokes PowerShell code.
        /// This method is exported to JS under the name InvokeScriptAsync.
        /// </summary>
        [JSInvokable("InvokeScriptAsync")]
        public static async Task<string> InvokeScriptAsyncFromJS(string code)
        {
            // Called from JavaScript under the identifier InvokeScriptAsync. It relies on
            // PSService having been set by a Query page's OnInitialized.
            return await InvokeScriptAsync(code);
        }


    }

}
