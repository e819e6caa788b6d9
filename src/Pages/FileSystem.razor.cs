/*
 * A routable Blazor page that lists a directory by running a PowerShell Get-ChildItem script, with
 * its render tree built by hand in C#. The catch-all route puts the rest of the URL into Path.
 * Script turns Path into a quoted absolute path, and the page passes that script and a fixed
 * column list to PowerShellTable. When Path is set, a breadcrumb trail is built from its
 * slash-separated segments, and each segment links to the path up to and including it. The header
 * bar links back to the root listing.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Language;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazorise;
using Microsoft.PowerShell.Blazor.Wasm.Components;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    /// <summary>
    /// The bare route leaves Path null, which lists the root. The {*Path} catch-all captures
    /// everything after /FileSystem/, including further slashes.
    /// </summary>
    [Route("/FileSystem")]
    [Route("/FileSystem/{*Path}")]
    [Layout(typeof(MainLayout))]
    public class FileSystem : ComponentBase
    {
        [Parameter]
        public string Path { get; set; }

        public string Script 
        {
            get
            {
                // Path is escaped for a single-quoted PowerShell literal, so a quote in a name
                // cannot end the literal early: a'b becomes '/a''b'. A null Path becomes empty,
                // giving Get-ChildItem -Path '/' -Force. -Force includes hidden items in the
                // listing.
                return $"Get-ChildItem -Path '/{CodeGeneration.EscapeSingleQuotedStringContent(Path ?? string.Empty)}' -Force";
            }
        }

        /// <summary>
        /// Columns for the table, in display order. The FullName column is shown as a link:
        /// UriColumnName names the column whose value fills the {UriColumnValue} placeholder in
        /// Link. Because of this, clicking a name routes back into this page through the catch-all
        /// route.
        /// </summary>
        private List<Models.IDataControlProperty> dataProperties = new List<Models.IDataControlProperty>()
        { 
            new Models.DataControlProperty() { Name = "Mode", DisplayName = "Mode", Sortable = true, Filterable = false, ColumnDataType = Models.DataControlColumnDataType.Text },
            new Models.DataControlProperty() { Name = "Length", DisplayName = "Size", Sortable = true, Filterable = false, ColumnDataType = Models.DataControlColumnDataType.Numeric },
            new Models.DataControlProperty() 
            { 
                Name = "FullName", 
                DisplayName = "Name", 
                Sortable = true, 
                Filterable = false, 
                ColumnDataType = Models.DataControlColumnDataType.Link, 
                UriColumnName = "fullname",
                Link = "FileSystem/{UriColumnValue}"
            },
            new Models.DataControlProperty() { Name = "CreationTime", DisplayName = "CreationTime", Sortable = true, Filterable = false, ColumnDataType = Models.DataControlColumnDataType.DateTime },
            new Models.DataControlProperty() { Name = "LastWriteTime", DisplayName = "LastWriteTime", Sortable = true, Filterable = false, ColumnDataType = Models.DataControlColumnDataType.DateTime },
        };

        /// <summary>
        /// Every frame gets a literal sequence number tied to its position in the source, and the
        /// renderer uses these numbers to match frames between renders. Each Open call must be
        /// paired with a Close call on the same builder, inside the same fragment.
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
                        brand.AddAttribute(11, "ChildContent", (RenderFragment)(barItem =>
                        {
                            barItem.OpenComponent<BarLink>(12);
                            barItem.AddAttribute(13, "To", "FileSystem");
                            barItem.AddAttribute(14, "ChildContent", (RenderFragment)(barLink =>
                            {
                                barLink.OpenComponent<BarIcon>(15);
                                barLink.AddAttribute(16, "IconName", IconName.Folder);
                                barLink.CloseComponent();
                                barLink.AddMarkupContent(17, "\r\n                    FileSystem\r\n                ");
                            }));
                            barItem.CloseComponent();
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
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX.Is1.OnY);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                // The breadcrumb is built only on the catch-all route, where Path is not null. The
                // root listing shows just the table.
                if (Path != null)
                {
                    content.OpenComponent<Breadcrumb>(24);
                    content.AddAttribute(25, "ChildContent", (RenderFragment)(breadcrumb =>
                    {
                        breadcrumb.OpenComponent<BreadcrumbItem>(26);
                        breadcrumb.AddAttribute(27, "ChildContent", (RenderFragment)(homeItem =>
                        {
                            homeItem.OpenComponent<BreadcrumbLink>(28);
                            // An empty To links to the application's base address.
                            homeItem.AddAttribute(29, "To", "");
                            homeItem.AddAttribute(30, "ChildContent", (RenderFragment)(homeLink => homeLink.AddContent(31, "Home")));
                            homeItem.CloseComponent();
                        }));
                        breadcrumb.CloseComponent();
                        breadcrumb.AddMarkupContent(32, "\r\n        ");

                        breadcrumb.OpenComponent<BreadcrumbItem>(33);
                        breadcrumb.AddAttribute(34, "ChildContent", (RenderFragment)(rootItem =>
                        {
                            rootItem.OpenComponent<BreadcrumbLink>(35);
                            rootItem.AddAttribute(36, "To", "FileSystem");
                            rootItem.AddAttribute(37, "ChildContent", (RenderFragment)(rootLink => rootLink.AddContent(38, "File System")));
                            rootItem.CloseComponent();
                        }));
                        breadcrumb.CloseComponent();

                        // Example: Path "usr/local/bin" splits into usr, local and bin. After each
                        // step tempPath is "usr/", then "usr/local/", then "usr/local/bin" once
                        // the last segment is trimmed. The links are therefore FileSystem/usr/,
                        // FileSystem/usr/local/ and FileSystem/usr/local/bin.
                        var splittedPath = Path.Split("/");
                        var tempPath = string.Empty;

                        for (int i = 0; i < splittedPath.Length; i++)
                        {
                            tempPath += splittedPath[i] + "/";
                            if (i == (splittedPath.Length - 1))
                            {
                                // Only the last segment is trimmed, so every link except the last
                                // keeps its trailing slash.
                                tempPath = tempPath.TrimEnd('/');
                            }

                            // These per-iteration copies are needed. The lambdas below run later,
                            // when the fragment renders, and by then tempPath and i have moved on.
                            // Capturing the copies keeps each item's name and target.
                            var segmentName = splittedPath[i];
                            var segmentPath = tempPath;

                            // The same sequence numbers are reused on each loop pass. This is
                            // allowed, and the renderer then matches these items by their order.
                            breadcrumb.OpenComponent<BreadcrumbItem>(39);
                            breadcrumb.AddAttribute(40, "ChildContent", (RenderFragment)(segmentItem =>
                            {
                                segmentItem.OpenComponent<BreadcrumbLink>(41);
                                segmentItem.AddAttribute(42, "To", "FileSystem/" + segmentPath);
                                segmentItem.AddAttribute(43, "ChildContent", (RenderFragment)(segmentLink => segmentLink.AddContent(44, segmentName)));
                                segmentItem.CloseComponent();
                            }));
                            breadcrumb.CloseComponent();
                        }
                    }));
                    content.CloseComponent();
                }

                // The table always renders, receiving the script text and the column definitions.
                // Script is read again on every render, so navigating to a new Path passes the new
                // command.
                content.OpenComponent<PowerShellTable>(45);
                content.AddAttribute(46, "Script", Script);
                content.AddAttribute(47, "DataProperties", dataProperties);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
