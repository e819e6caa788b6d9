/*
 * Renders a PowerShell module browser whose view depends on the route. With no parameters it lists
 * installed modules, with a module name it lists that module's commands, and with both a module
 * and a command name it shows that command's help. The ModuleName and CommandName route parameters
 * pick the branch and build the breadcrumb trail. Each branch passes a PowerShell script string to
 * a table or list component that runs it. Links inside the module and command tables point back
 * into these same routes, so clicking a row goes one level deeper.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Blazorise;
using System.Collections.Generic;
using System.Management.Automation.Language;
using Microsoft.PowerShell.Blazor.Wasm.Components;
using Microsoft.PowerShell.Blazor.Wasm.Models;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    /// <summary>
    /// The three routes fill the parameters from left to right. A parameter missing from the
    /// matched route stays null, which is what the render logic tests for.
    /// </summary>
    [Route("/ModuleBrowser")]
    [Route("/ModuleBrowser/{ModuleName}")]
    [Route("/ModuleBrowser/{ModuleName}/{CommandName}")]
    [Layout(typeof(Shared.MainLayout))]
    public class ModuleBrowser : ComponentBase
    {
        /// <summary>
        /// Columns for the module table. The {0} placeholder appears in both the href and the link
        /// text, so a module named Foo would link to ModuleBrowser/Foo, which matches the second
        /// route.
        /// </summary>
        private List<IDataControlProperty> moduleDataProperties = new()
        {
            new DataTableControlFormatStringProperty(){
                Label = "Name",
                Property = "Name",
                FormatString = "<a href='ModuleBrowser/{0}'>{0}</a>"
            },
            new DataTableControlProperty(){
                Label = "Version",
                Property = "Version"
            },
            new DataTableControlProperty(){
                Label = "ModuleType",
                Property = "ModuleType"
            }
        };

        /// <summary>
        /// Columns for the command table. The Name column uses a PowerShell script instead of a
        /// single property so it can combine two fields. -f fills {0} with $_.Name and {1} with
        /// $_.Source, so a command Get-Foo from module Bar becomes a link to
        /// ModuleBrowser/Bar/Get-Foo, matching the third route.
        /// </summary>
        private List<IDataControlProperty> commandDataProperties = new()
        {
            new DataTableControlScriptProperty(){
                Label = "Name",
                ScriptBlock = "\"<a href='ModuleBrowser/{1}/{0}'>{0}</a>\" -f $_.Name, $_.Source"
            },
            new DataTableControlProperty(){
                Label = "CommandType",
                Property = "CommandType"
            },
            new DataTableControlProperty(){
                Label = "Version",
                Property = "Version"
            },
            new DataTableControlProperty(){
                Label = "Source",
                Property = "Source"
            }
        };

        [Parameter]
        public string ModuleName { get; set; }
        [Parameter]
        public string CommandName { get; set; }

        /// <summary>
        /// Builds the render tree by hand. The integer passed with each call is a sequence number
        /// that Blazor's diff uses to match output across renders, so each must stay fixed to its
        /// source position and unique within this method.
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
                            item.AddAttribute(13, "To", "ModuleBrowser");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", "fab fa-buffer");
                                link.CloseComponent();
                                link.AddMarkupContent(17, " Module Browser");
                            }));
                            item.CloseComponent();
                        }));
                        brand.CloseComponent();
                    }));
                    bar.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(18, "\r\n\r\n");
            builder.OpenComponent<LayoutContent>(19);
            // Blazorise fluent spacing: horizontal padding 4 and vertical padding 1.
            builder.AddAttribute(20, "Padding", Padding.Is4.OnX.Is1.OnY);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
            {
                // The breadcrumb appears only once a module is chosen; the top-level module list
                // has no trail.
                if (ModuleName != null)
                {
                    content.OpenComponent<Breadcrumb>(22);
                    content.AddAttribute(23, "ChildContent", (RenderFragment)(crumbs =>
                    {
                        crumbs.OpenComponent<BreadcrumbItem>(24);
                        crumbs.AddAttribute(25, "ChildContent", (RenderFragment)(crumb =>
                        {
                            crumb.OpenComponent<BreadcrumbLink>(26);
                            crumb.AddAttribute(27, "To", "");
                            crumb.AddAttribute(28, "ChildContent", (RenderFragment)(link => link.AddContent(29, "Home")));
                            crumb.CloseComponent();
                        }));
                        crumbs.CloseComponent();
                        crumbs.AddMarkupContent(30, "\r\n            ");

                        crumbs.OpenComponent<BreadcrumbItem>(31);
                        crumbs.AddAttribute(32, "ChildContent", (RenderFragment)(crumb =>
                        {
                            crumb.OpenComponent<BreadcrumbLink>(33);
                            crumb.AddAttribute(34, "To", "ModuleBrowser");
                            crumb.AddAttribute(35, "ChildContent", (RenderFragment)(link => link.AddContent(36, "Module Browser")));
                            crumb.CloseComponent();
                        }));
                        crumbs.CloseComponent();
                        crumbs.AddMarkupContent(37, "\r\n            ");

                        crumbs.OpenComponent<BreadcrumbItem>(38);
                        // The module crumb is the active item only when no command is selected;
                        // otherwise the command crumb after it takes that role.
                        crumbs.AddAttribute(39, "Active", CommandName == null);
                        crumbs.AddAttribute(40, "ChildContent", (RenderFragment)(crumb =>
                        {
                            crumb.OpenComponent<BreadcrumbLink>(41);
                            crumb.AddAttribute(42, "To", "ModuleBrowser/" + ModuleName);
                            crumb.AddAttribute(43, "ChildContent", (RenderFragment)(link => link.AddContent(44, ModuleName)));
                            crumb.CloseComponent();
                        }));
                        crumbs.CloseComponent();

                        if (CommandName != null)
                        {
                            crumbs.OpenComponent<BreadcrumbItem>(45);
                            crumbs.AddAttribute(46, "Active", true);
                            crumbs.AddAttribute(47, "ChildContent", (RenderFragment)(crumb =>
                            {
                                crumb.OpenComponent<BreadcrumbLink>(48);
                                crumb.AddAttribute(49, "To", "ModuleBrowser/" + ModuleName + "/" + CommandName);
                                crumb.AddAttribute(50, "ChildContent", (RenderFragment)(link => link.AddContent(51, CommandName)));
                                crumb.CloseComponent();
                            }));
                            crumbs.CloseComponent();
                        }
                    }));
                    content.CloseComponent();
                }

                // Exactly one of three views renders. Each uses its own sequence numbers (52, 55,
                // 58), so moving between routes makes the diff replace the component rather than
                // reuse it with new parameters.
                if (ModuleName == null && CommandName == null)
                {
                    content.OpenComponent<PowerShellTable>(52);
                    content.AddAttribute(53, "Script", "Get-Module -ListAvailable");
                    content.AddAttribute(54, "DataProperties", moduleDataProperties);
                    content.CloseComponent();
                }
                else if (CommandName == null)
                {
                    content.OpenComponent<PowerShellTable>(55);
                    // EscapeSingleQuotedStringContent escapes single-quote characters (a plain '
                    // becomes ''), so a module name such as O'Mod stays one literal, 'O''Mod',
                    // inside the surrounding quotes.
                    content.AddAttribute(56, "Script", "Get-Command -Module '" + CodeGeneration.EscapeSingleQuotedStringContent(ModuleName) + "'");
                    content.AddAttribute(57, "DataProperties", commandDataProperties);
                    content.CloseComponent();
                }
                else
                {
                    content.OpenComponent<PowerShellList>(58);
                    // Same escaping for the command name. Select-Object puts the named properties
                    // first and * then adds the remaining ones. -EA 0 sets the error action to
                    // SilentlyContinue, so non-terminating errors from the selection are not
                    // reported.
                    content.AddAttribute(59, "Script", "Get-Help -Name '" + CodeGeneration.EscapeSingleQuotedStringContent(CommandName) + "' | Select-Object Name, Category, ModuleName,PSSnapIn, Synopsis, * -EA 0");
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
