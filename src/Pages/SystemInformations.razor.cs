/*
 * Renders the page at /SystemInformations: a fixed header bar, then a card holding a strip of four
 * tabs (powershell, dotnet, blazor, browser) above a body with four panels of the same names. Each
 * panel hosts PowerShellList or PowerShellTable components, each handed a title and a PowerShell
 * script string to show. When a tab is clicked, OnSelectedTabChanged stores the name and tells the
 * captured TabsContent to show the panel of that name. For that to work, each Tab name must equal
 * a TabPanel name, and the panel reference must already have been captured by a first render.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.PowerShell.Blazor.Wasm.Components;
using System;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/SystemInformations")]
    [Layout(typeof(Shared.MainLayout))]
    public class SystemInformations : ComponentBase
    {
        /// <summary>
        /// Starts as "powershell" so the first render highlights the PowerShell tab; it must equal
        /// one of the Tab names built below, and it is passed back to Tabs on every render.
        /// </summary>
        private string selectedTab = "powershell";
        /// <summary>
        /// Starts as the same "powershell" name as selectedTab, so the tab strip and the panel area
        /// agree on first render; it is passed back to TabsContent on every render.
        /// </summary>
        private string selectedPanel = "powershell";
        private Tabs tabs;
        private TabsContent tabsContent;

        /// <summary>
        /// Builds the whole page by hand with RenderTreeBuilder; each numeric argument is a
        /// sequence number that Blazor uses to match frames between renders. They must stay fixed
        /// and increasing in source order, so keep the existing numbers when editing and give new
        /// frames numbers that do not repeat.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The header is marked Fixed, which is why the card header further down uses sticky
            // offsets to sit below it.
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            // Child content is passed as a RenderFragment lambda; each nested lambda gets its own
            // builder, which fills that component's content when the component renders.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Bar>(3);
                header.AddAttribute(4, "Breakpoint", Breakpoint.None);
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
                                link.AddAttribute(16, "IconName", IconName.Info);
                                link.CloseComponent();
                                link.AddMarkupContent(17, "\r\n                    System Informations\r\n                ");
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
            // Literal whitespace between components is kept as markup frames so the sequence
            // numbers line up with the rest of the tree.
            builder.AddMarkupContent(18, "\r\n\r\n");
            builder.OpenComponent<LayoutContent>(19);
            builder.AddAttribute(20, "Padding", Padding.Is0.OnX);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Card>(22);
                content.AddAttribute(23, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenElement(24, "div");
                    card.AddAttribute(25, "class", "card-header");
                    // The sticky position with a top offset pins the tab header under the fixed
                    // page header while the panels scroll. The z-index keeps it drawn above the
                    // scrolled content.
                    card.AddAttribute(26, "style", "position: sticky; top: 47px; height: 50px; background: #FDFDFD; padding: 0; margin: 0; z-index: 1000; border-bottom: 0; ");
                    card.OpenComponent<Tabs>(27);
                    card.AddAttribute(28, "Class", "card-header-tabs");
                    card.AddAttribute(29, "style", "position:sticky; top: 50px;margin-bottom: 0;margin-top:0;padding-left: 25px;padding-right: 25px;");
                    card.AddAttribute(30, "FullWidth", true);
                    card.AddAttribute(31, "SelectedTab", selectedTab);
                    // Creating the callback with this as receiver makes Blazor re-render this page
                    // after OnSelectedTabChanged runs, so the new selectedTab value flows back
                    // into the SelectedTab attribute.
                    card.AddAttribute<string>(32, "SelectedTabChanged", EventCallback.Factory.Create<string>(this, OnSelectedTabChanged));
                    card.AddAttribute(33, "Items", (RenderFragment)(items =>
                    {
                        items.OpenComponent<Tab>(34);
                        // Each Tab Name here is the key matched against a TabPanel Name below and
                        // against the value passed to SelectPanel.
                        items.AddAttribute(35, "Name", "powershell");
                        items.AddAttribute(36, "ChildContent", (RenderFragment)(tab => tab.AddContent(37, "PowerShell")));
                        items.CloseComponent();
                        items.AddMarkupContent(38, "\r\n                    ");
                        items.OpenComponent<Tab>(39);
                        items.AddAttribute(40, "Name", "dotnet");
                        items.AddAttribute(41, "ChildContent", (RenderFragment)(tab => tab.AddContent(42, "DotNet")));
                        items.CloseComponent();
                        items.AddMarkupContent(43, "\r\n                    ");
                        items.OpenComponent<Tab>(44);
                        items.AddAttribute(45, "Name", "blazor");
                        items.AddAttribute(46, "ChildContent", (RenderFragment)(tab => tab.AddContent(47, "Blazor")));
                        items.CloseComponent();
                        items.AddMarkupContent(48, "\r\n                    ");
                        items.OpenComponent<Tab>(49);
                        items.AddAttribute(50, "Name", "browser");
                        items.AddAttribute(51, "ChildContent", (RenderFragment)(tab => tab.AddContent(52, "Browser")));
                        items.CloseComponent();
                    }));
                    // Reference captures must come after all attributes of the component and
                    // before it is closed. The tabs field is filled once this frame is rendered.
                    card.AddComponentReferenceCapture(53, value => tabs = (Tabs)value);
                    card.CloseComponent();
                    card.CloseElement();
                    card.AddMarkupContent(54, "\r\n        ");
                    card.OpenComponent<CardBody>(55);
                    card.AddAttribute(56, "ChildContent", (RenderFragment)(body =>
                    {
                        body.OpenComponent<TabsContent>(57);
                        // Bound two-way with SelectedPanelChanged; without the callback writing
                        // selectedPanel back, each re-render would pass the stale "powershell"
                        // value again.
                        body.AddAttribute(58, "SelectedPanel", selectedPanel);
                        body.AddAttribute<string>(59, "SelectedPanelChanged", EventCallback.Factory.Create<string>(this, OnSelectedPanelChanged));
                        body.AddAttribute(60, "ChildContent", (RenderFragment)(panels =>
                        {
                            panels.OpenComponent<TabPanel>(61);
                            panels.AddAttribute(62, "Name", "powershell");
                            panels.AddAttribute(63, "Padding", Padding.Is5.OnX);
                            panels.AddAttribute(64, "ChildContent", (RenderFragment)(panel =>
                            {
                                panel.OpenComponent<PowerShellList>(65);
                                panel.AddAttribute(66, "Title", "Version");
                                // Casting $PSVersionTable to PSCustomObject turns the table into
                                // one object whose properties the list component can show as
                                // name/value rows.
                                panel.AddAttribute(67, "Script", "[PSCustomObject]$PSVersionTable");
                                panel.CloseComponent();
                                panel.AddMarkupContent(68, "\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(69);
                                panel.AddAttribute(70, "Title", "System Variables");
                                // Get-Variable PS* matches every variable whose name starts with
                                // PS; Select-Object fixes which columns the table gets and their
                                // order.
                                panel.AddAttribute(71, "Script", "Get-Variable PS* | Select-Object Name, Description, Value, Options");
                                panel.CloseComponent();
                                panel.AddMarkupContent(72, "\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(73);
                                panel.AddAttribute(74, "Title", "Preferences Variables");
                                panel.AddAttribute(75, "Script", "Get-Variable *Preference | Select-Object Name, Value, Description, Options");
                                panel.CloseComponent();
                                panel.AddMarkupContent(76, "\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(77);
                                panel.AddAttribute(78, "Title", "Loaded Modules");
                                panel.AddAttribute(79, "Script", "Get-Module | Select-Object Name, Version, ModuleType");
                                panel.CloseComponent();
                                panel.AddMarkupContent(80, "\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(81);
                                panel.AddAttribute(82, "Title", "Available Modules");
                                panel.AddAttribute(83, "Script", "Get-Module -ListAvailable | Select-Object Name, Version, ModuleType");
                                panel.CloseComponent();
                            }));
                            panels.CloseComponent();
                            panels.AddMarkupContent(84, "\r\n                ");
                            panels.OpenComponent<TabPanel>(85);
                            panels.AddAttribute(86, "Name", "dotnet");
                            panels.AddAttribute(87, "ChildContent", (RenderFragment)(panel =>
                            {
                                panel.OpenComponent<PowerShellList>(88);
                                panel.AddAttribute(89, "Title", "Runtime Information");
                                // [ordered] keeps the keys in the written order when the hashtable
                                // becomes a PSCustomObject, so the list rows appear as written
                                // rather than in hash order.
                                panel.AddAttribute(90, "Script", "[PSCustomObject][ordered]@{ RuntimeIdentifier = [System.Runtime.InteropServices.RuntimeInformation]::RuntimeIdentifier ;FrameworkDescription = [System.Runtime.InteropServices.RuntimeInformation]::FrameworkDescription ;OSArchitecture = [System.Runtime.InteropServices.RuntimeInformation]::OSArchitecture ;OSDescription = [System.Runtime.InteropServices.RuntimeInformation]::OSDescription ;ProcessArchitecture = [System.Runtime.InteropServices.RuntimeInformation]::ProcessArchitecture ;}");
                                panel.CloseComponent();
                                panel.AddMarkupContent(91, "\r\n\r\n                    ");
                                panel.OpenComponent<PowerShellList>(92);
                                panel.AddAttribute(93, "Title", "GC Settings");
                                // Reads the garbage collector settings of the running runtime as
                                // one ordered object, shown as a single list.
                                panel.AddAttribute(94, "Script", "[PSCustomObject][ordered]@{ IsServerGC = [System.Runtime.GCSettings]::IsServerGC ;LargeObjectHeapCompactionMode = [System.Runtime.GCSettings]::LargeObjectHeapCompactionMode ;LatencyMode = [System.Runtime.GCSettings]::LatencyMode ;}");
                                panel.CloseComponent();
                                panel.AddMarkupContent(95, "\r\n\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(96);
                                panel.AddAttribute(97, "Title", "Loaded Assemblies");
                                panel.AddAttribute(98, "Script", "[appdomain]::CurrentDomain.GetAssemblies() | Select-Object @{N='Namespace';E={$_.FullName.Split(',')[0]}}, @{N='Version';E={$_.FullName.Split(',')[1].Split('=')[1]}}, IsDynamic, IsCollectible");
                                panel.CloseComponent();
                            }));
                            panels.CloseComponent();
                            panels.AddMarkupContent(99, "\r\n                ");
                            panels.OpenComponent<TabPanel>(100);
                            panels.AddAttribute(101, "Name", "blazor");
                            panels.AddAttribute(102, "ChildContent", (RenderFragment)(panel =>
                            {
                                panel.AddMarkupContent(103, "\r\n                    Blazor\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(104);
                                panel.AddAttribute(105, "Title", "WebAssembly Host Configuration");
                                // Reads the static Configuration property of the demo's Program
                                // type, so the table shows whatever configuration properties the
                                // host exposes at the time this panel renders.
                                panel.AddAttribute(106, "Script", "[Microsoft.PowerShell.Blazor.Wasm.Demo.Program]::Configuration.Properties");
                                panel.CloseComponent();
                            }));
                            panels.CloseComponent();
                            panels.AddMarkupContent(107, "\r\n                ");
                            panels.OpenComponent<TabPanel>(108);
                            panels.AddAttribute(109, "Name", "browser");
                            panels.AddAttribute(110, "ChildContent", (RenderFragment)(panel =>
                            {
                                panel.AddMarkupContent(111, "\r\n                    Browser\r\n                    ");
                                panel.OpenComponent<PowerShellTable>(112);
                                // Only a Script is passed here, so this table gets no Title
                                // attribute, unlike the others.
                                panel.AddAttribute(113, "Script", "Get-Verb");
                                panel.CloseComponent();
                            }));
                            panels.CloseComponent();
                        }));
                        // Fills tabsContent once this component renders; OnSelectedTabChanged
                        // calls through this field, so it relies on the capture having happened
                        // before any tab is clicked.
                        body.AddComponentReferenceCapture(114, value => tabsContent = (TabsContent)value);
                        body.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs when the Tabs component reports a new selection. It records the tab so the next
        /// render keeps it selected, then switches the panel area directly. For example, clicking
        /// "dotnet" sets selectedTab to "dotnet" and asks TabsContent for the panel named "dotnet".
        /// </summary>
        private void OnSelectedTabChanged(string name)
        {
            selectedTab = name;
            // Tabs and TabsContent are separate components with separate selected values, so
            // without this call the tab would change while the old panel stayed visible.
            tabsContent.SelectPanel(name);
        }

        /// <summary>
        /// Records the panel name that TabsContent reports, so the SelectedPanel value passed on
        /// the next render matches what is shown instead of resetting to the earlier panel.
        /// </summary>
        private void OnSelectedPanelChanged(string name)
        {
            selectedPanel = name;
        }
    }
}
