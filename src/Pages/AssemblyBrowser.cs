/*
 * Renders a browser over the assemblies loaded in the current app domain, using PowerShell scripts
 * that PowerShellTable and PowerShellList components run and display. The route parameters
 * AssemblyName and TypeName choose one of three views: every assembly, one assembly's details and
 * exported types, or all properties of one exported type. A breadcrumb trail appears whenever an
 * assembly is selected. Route values reach the scripts only after passing through Quote, which
 * makes them fit inside single-quoted PowerShell literals.
 */
using System.Collections.Generic;
using System.Management.Automation.Language;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazorise;
using Microsoft.PowerShell.Blazor.Wasm.Components;
using Microsoft.PowerShell.Blazor.Wasm.Models;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    /// <summary>
    /// Each route template adds one segment, so /AssemblyBrowser/System.Linq sets AssemblyName and
    /// leaves TypeName null, and no route sets TypeName without AssemblyName.
    /// </summary>
    [Route("/AssemblyBrowser")]
    [Route("/AssemblyBrowser/{AssemblyName}")]
    [Route("/AssemblyBrowser/{AssemblyName}/{TypeName}")]
    [Layout(typeof(Shared.MainLayout))]
    public class AssemblyBrowser : ComponentBase
    {
        /// <summary>
        /// Null on the bare /AssemblyBrowser route, which makes the page show the full assembly
        /// table.
        /// </summary>
        [Parameter]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Non-null only on the three-segment route, where it selects the single-type view.
        /// </summary>
        [Parameter]
        public string TypeName { get; set; }

        /// <summary>
        /// Columns for the table of all assemblies; the Name script uses -f to insert the simple
        /// name twice, so System.Linq becomes &lt;a
        /// href='AssemblyBrowser/System.Linq'&gt;System.Linq&lt;/a&gt;, a relative link to that
        /// assembly's page.
        /// </summary>
        List<IDataControlProperty> assembliesDataProperties = new List<IDataControlProperty> {
            new DataTableControlScriptProperty {
                Label        = "Name",
                ScriptBlock  = "\"<a href='AssemblyBrowser/{0}'>{0}</a>\" -f $_.GetName().Name"
            },
            new DataTableControlScriptProperty {
                Label        = "Version",
                ScriptBlock  = "$_.GetName().Version"
            },
            new DataTableControlProperty {
                Label = "IsDynamic",
                Property = "IsDynamic"
            },
        };

        /// <summary>
        /// Same fields as the list above, but Name is plain text because this list is shown on the
        /// assembly's own page.
        /// </summary>
        List<IDataControlProperty> assemblyDataProperties = new List<IDataControlProperty> {
            new DataTableControlScriptProperty {
                Label        = "Name",
                ScriptBlock  = "$_.GetName().Name"
            },
            new DataTableControlScriptProperty {
                Label        = "Version",
                ScriptBlock  = "$_.GetName().Version"
            },
            new DataTableControlProperty {
                Label = "IsDynamic",
                Property = "IsDynamic"
            },
        };

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in a script, so a'b
        /// becomes a''b; null passes through and then interpolates as an empty string.
        /// </summary>
        private static string Quote(string value) =>
            value is null ? null : CodeGeneration.EscapeSingleQuotedStringContent(value);

        /// <summary>
        /// Sequence numbers are fixed literals that follow source order, so the renderer can match
        /// frames between renders even when branches below appear or disappear; each nested
        /// RenderFragment lambda writes through its own builder parameter.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            // The header nests LayoutHeader, Bar, BarBrand, BarItem and BarLink, each closed in
            // reverse order of opening.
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
                            // Returns to the top-level assembly list from any view.
                            item.AddAttribute(13, "To", "AssemblyBrowser");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", IconName.Braille);
                                link.CloseComponent();
                                link.AddMarkupContent(17, "\r\n                    Assembly Browser\r\n                ");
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
            builder.AddAttribute(20, "Padding", Padding.Is4.OnX.Is1.OnY);
            // Everything inside this fragment depends on the route parameters and is rebuilt when
            // they change.
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
            {
                // Breadcrumbs are skipped on the top-level list, where they would only repeat the
                // header link.
                if (AssemblyName is not null)
                {
                    content.OpenComponent<Breadcrumb>(22);
                    content.AddAttribute(23, "ChildContent", (RenderFragment)(crumbs =>
                    {
                        crumbs.OpenComponent<BreadcrumbItem>(24);
                        crumbs.AddAttribute(25, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BreadcrumbLink>(26);
                            // An empty target resolves to the app's base address.
                            item.AddAttribute(27, "To", "");
                            item.AddAttribute(28, "ChildContent", (RenderFragment)(link => link.AddContent(29, "Home")));
                            item.CloseComponent();
                        }));
                        crumbs.CloseComponent();
                        crumbs.AddMarkupContent(30, "\r\n            ");

                        crumbs.OpenComponent<BreadcrumbItem>(31);
                        crumbs.AddAttribute(32, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BreadcrumbLink>(33);
                            item.AddAttribute(34, "To", "AssemblyBrowser");
                            item.AddAttribute(35, "ChildContent", (RenderFragment)(link => link.AddContent(36, "Assembly Browser")));
                            item.CloseComponent();
                        }));
                        crumbs.CloseComponent();
                        crumbs.AddMarkupContent(37, "\r\n            ");

                        crumbs.OpenComponent<BreadcrumbItem>(38);
                        // The assembly crumb is marked active only when it is the last crumb,
                        // which is when no type is selected.
                        crumbs.AddAttribute(39, "Active", TypeName is null);
                        crumbs.AddAttribute(40, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BreadcrumbLink>(41);
                            item.AddAttribute(42, "To", "AssemblyBrowser/" + AssemblyName);
                            item.AddAttribute(43, "ChildContent", (RenderFragment)(link => link.AddContent(44, AssemblyName)));
                            item.CloseComponent();
                        }));
                        crumbs.CloseComponent();

                        // The type crumb is added only on the three-segment route and is always
                        // active since it is the deepest level.
                        if (TypeName is not null)
                        {
                            crumbs.OpenComponent<BreadcrumbItem>(45);
                            crumbs.AddAttribute(46, "Active", true);
                            crumbs.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<BreadcrumbLink>(48);
                                item.AddAttribute(49, "To", "AssemblyBrowser/" + AssemblyName + "/" + TypeName);
                                item.AddAttribute(50, "ChildContent", (RenderFragment)(link => link.AddContent(51, TypeName)));
                                item.CloseComponent();
                            }));
                            crumbs.CloseComponent();
                        }
                    }));
                    content.CloseComponent();
                }

                // Because TypeName is never set without AssemblyName, these three branches cover
                // every route: nothing selected, assembly only, and assembly plus type.
                if (AssemblyName is null && TypeName is null)
                {
                    content.OpenComponent<PowerShellTable>(52);
                    // Lists every loaded assembly with no filtering; the Name column turns each
                    // row into a link to the next level.
                    content.AddAttribute(53, "Script", "[System.AppDomain]::CurrentDomain.GetAssemblies()");
                    content.AddAttribute(54, "DataProperties", assembliesDataProperties);
                    content.CloseComponent();
                }
                else if (TypeName is null)
                {
                    content.OpenComponent<PowerShellList>(55);
                    content.AddAttribute(56, "Title", "Assembly Details");
                    // Full names have the form Name, Version=..., so the pattern anchors at the
                    // start and requires a comma after the name; System.Linq matches System.Linq,
                    // Version=... but not System.Linq.Expressions, Version=.... Only the first
                    // match is kept.
                    content.AddAttribute(57, "Script", $@"[System.AppDomain]::CurrentDomain.GetAssemblies() |
                                                 Where-Object FullName -match '^{Quote(AssemblyName)},' |
                                                 Select-Object -First 1");
                    content.AddAttribute(58, "DataProperties", assemblyDataProperties);
                    content.CloseComponent();

                    // No DataProperties are passed here, unlike the other two views.
                    content.OpenComponent<PowerShellTable>(59);
                    content.AddAttribute(60, "Title", "Exported Types");
                    // Repeats the lookup above, then -ExpandProperty flattens the ExportedTypes
                    // collection so each type becomes its own row instead of one row holding a
                    // collection.
                    content.AddAttribute(61, "Script", $@"[System.AppDomain]::CurrentDomain.GetAssemblies() |
                                                  Where-Object FullName -match '^{Quote(AssemblyName)},' |
                                                  Select-Object -First 1 |
                                                  Select-Object -ExpandProperty ExportedTypes");
                    content.CloseComponent();
                }
                else
                {
                    content.OpenComponent<PowerShellList>(62);
                    content.AddAttribute(63, "Title", "Type Details");
                    // Finds the assembly as in the other views, then picks the exported type whose
                    // FullName equals TypeName with PowerShell's case-insensitive -eq, and
                    // Select-Object -Property * copies every property of that type into the list.
                    content.AddAttribute(64, "Script", $@"[System.AppDomain]::CurrentDomain.GetAssemblies() |
                                                 Where-Object FullName -match '^{Quote(AssemblyName)},' |
                                                 Select-Object -First 1 |
                                                 Select-Object -ExpandProperty ExportedTypes |
                                                 Where-Object FullName -eq '{Quote(TypeName)}' |
                                                 Select-Object -First 1 |
                                                 Select-Object -Property *");
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
