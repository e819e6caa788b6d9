/*
 * Builds a Blazorise vertical sidebar by hand with a RenderTreeBuilder. It contains a brand link
 * with a logo image, a toggle link, a column of navigation links, an "Experimental" dropdown, and
 * an end group of links. Whether the sidebar shows is held in siderVisible. The Bar reads it
 * through Visible and writes it back through VisibleChanged, and ToggleSidebar flips it. The
 * repeated item shapes come from AddBarItem and AddDropdownItem, which take a base sequence number
 * and add fixed offsets. Each call site therefore reserves a block of numbers, and the next
 * literal number starts after that block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazorise;
using Blazorise.Icons.FontAwesome;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Shared
{
    public class LeftSideBarLayout: LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Bar>(0);
            builder.AddAttribute(1, "Mode", BarMode.VerticalInline);
            builder.AddAttribute(2, "CollapseMode", BarCollapseMode.Small);
            builder.AddAttribute(3, "Breakpoint", Breakpoint.Desktop);
            builder.AddAttribute(4, "NavigationBreakpoint", Breakpoint.Tablet);
            builder.AddAttribute(5, "ThemeContrast", ThemeContrast.Light);
            builder.AddAttribute(6, "Background", Background.Light);
            builder.AddAttribute(7, "Visible", this.siderVisible);
            // Writing the Bar's own visibility changes back here keeps siderVisible in step when
            // the Bar collapses or expands itself, so the next render does not push a stale value
            // back into Visible. Passing this as receiver makes the callback re-render this
            // component after it runs.
            builder.AddAttribute(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { this.siderVisible = value; }));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<BarBrand>(10);
                bar.AddAttribute(11, "Class", "bg-secondary");
                bar.AddAttribute(12, "ChildContent", (RenderFragment)(brand =>
                {
                    brand.OpenComponent<BarItem>(13);
                    brand.AddAttribute(14, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<BarLink>(15);
                        item.AddAttribute(16, "To", "");
                        item.AddAttribute(17, "Style", "color: #FFF;font-weight:900;");
                        item.AddAttribute(18, "ChildContent", (RenderFragment)(link =>
                        {
                            // This BarIcon sits inside the brand link, ahead of the " PowerShell"
                            // text that follows it.
                            link.OpenComponent<BarIcon>(19);
                            // The icon is a RenderFragment drawing the logo image rather than an
                            // icon-font name.
                            link.AddAttribute(20, "IconName", this.customIcon);
                            link.AddAttribute(21, "Style", "margin: 3px;");
                            link.CloseComponent();
                            link.AddMarkupContent(22, " PowerShell\r\n        ");
                        }));
                        item.CloseComponent();
                    }));
                    brand.CloseComponent();
                }));
                bar.CloseComponent();
                bar.AddMarkupContent(23, "\r\n\r\n    ");
                bar.OpenComponent<BarMenu>(24);
                bar.AddAttribute(25, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<BarStart>(26);
                    menu.AddAttribute(27, "ChildContent", (RenderFragment)(start =>
                    {
                        start.OpenComponent<BarItem>(28);
                        start.AddAttribute(29, "Style", "background: var(--b-bar-item-dark-hover-background, rgba(0, 0, 0, 0.3));");
                        start.AddAttribute(30, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BarLink>(31);
                            // Clicking this link runs ToggleSidebar, which inverts siderVisible
                            // and re-renders, so the Bar receives the new Visible value.
                            item.AddAttribute(32, "Clicked", EventCallback.Factory.Create(this, this.ToggleSidebar));
                            item.AddAttribute(33, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(34);
                                // Icon names are given either as Font Awesome class strings like
                                // this one or as Blazorise IconName values. Both are passed
                                // through the IconName attribute unchanged.
                                link.AddAttribute(35, "IconName", "fa-arrows-alt-h");
                                link.CloseComponent();
                                link.AddContent(36, " Toogle SideBar");
                            }));
                            item.CloseComponent();
                        }));
                        start.CloseComponent();
                        start.AddMarkupContent(37, "\r\n            ");
                        // AddBarItem uses numbers 38 to 45 here (base plus offsets 0 to 7), so the
                        // whitespace markup that follows takes 46. Every later call keeps the same
                        // eight-number stride, e.g. 47 to 54, then markup at 55. This keeps
                        // numbers rising and distinct within this builder, which the Blazor diff
                        // relies on to match frames between renders.
                        AddBarItem(start, 38, "Terminal", "fa-terminal", " Terminal");
                        start.AddMarkupContent(46, "\r\n            ");
                        AddBarItem(start, 47, "Editor", IconName.Edit, " Editor");
                        start.AddMarkupContent(55, "\r\n            ");
                        AddBarItem(start, 56, "FileSystem", IconName.Folder, " File System");
                        start.AddMarkupContent(64, "\r\n            ");
                        AddBarItem(start, 65, "ModuleBrowser", "fa-list", " Module Browser");
                        start.AddMarkupContent(73, "\r\n            ");
                        AddBarItem(start, 74, "AssemblyBrowser", "fa-cubes", " Assembly Browser");
                        start.AddMarkupContent(82, "\r\n            \r\n            ");
                        AddBarItem(start, 83, "SystemInformations", IconName.InfoCircle, " System Informations");
                        start.AddMarkupContent(91, "\r\n            ");
                        AddBarItem(start, 92, "Help", "fa-life-ring", " Help");
                        start.AddMarkupContent(100, "\r\n            ");
                        start.OpenComponent<BarItem>(101);
                        start.AddAttribute(102, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BarDropdown>(103);
                            item.AddAttribute(104, "ChildContent", (RenderFragment)(dropdown =>
                            {
                                dropdown.OpenComponent<BarDropdownToggle>(105);
                                dropdown.AddAttribute(106, "ChildContent", (RenderFragment)(toggle =>
                                {
                                    toggle.OpenComponent<BarIcon>(107);
                                    toggle.AddAttribute(108, "IconName", "fa-vial");
                                    toggle.CloseComponent();
                                    toggle.AddContent(109, " Experimental");
                                }));
                                dropdown.CloseComponent();
                                dropdown.AddMarkupContent(110, "\r\n                    ");
                                dropdown.OpenComponent<BarDropdownMenu>(111);
                                dropdown.AddAttribute(112, "ChildContent", (RenderFragment)(dropdownMenu =>
                                {
                                    // Each AddDropdownItem call takes six numbers (base plus
                                    // offsets 0 to 5). For example, 113 to 118 are used here and
                                    // the markup after it uses 119. The last call at 141 ends at
                                    // 146, and the menu's next number is 147.
                                    AddDropdownItem(dropdownMenu, 113, "Query", IconName.Search, " Query");
                                    dropdownMenu.AddMarkupContent(119, "\r\n                        ");
                                    AddDropdownItem(dropdownMenu, 120, "Test", IconName.Flask, " Test");
                                    dropdownMenu.AddMarkupContent(126, "\r\n                        ");
                                    AddDropdownItem(dropdownMenu, 127, "GitHub", "fa-github", " GitHub");
                                    dropdownMenu.AddMarkupContent(133, "\r\n                        ");
                                    AddDropdownItem(dropdownMenu, 134, "Blockly", IconName.PuzzlePiece, " Blockly");
                                    dropdownMenu.AddMarkupContent(140, "\r\n                        ");
                                    AddDropdownItem(dropdownMenu, 141, "Worker", IconName.Gavel, " Worker");
                                }));
                                dropdown.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        start.CloseComponent();
                    }));
                    menu.CloseComponent();
                    menu.AddMarkupContent(147, "\r\n        ");
                    menu.OpenComponent<BarEnd>(148);
                    menu.AddAttribute(149, "Class", "bg-secondary");
                    menu.AddAttribute(150, "Style", "color: #FFF;");
                    menu.AddAttribute(151, "ChildContent", (RenderFragment)(end =>
                    {
                        // The end group uses its own fragment builder, yet the numbering continues
                        // from 152. It uses 152 to 159, then markup at 160, then 161 to 168.
                        AddBarItem(end, 152, "Theme", IconName.Desktop, " Theme");
                        end.AddMarkupContent(160, "\r\n            ");
                        AddBarItem(end, 161, "Settings", IconName.Wrench, " Settings");
                    }));
                    menu.CloseComponent();
                }));
                bar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Supplies the brand icon as markup for an 18 by 18 pixel image instead of an icon name.
        /// The sequence number 1 only has to be unique inside this fragment.
        /// </summary>
        private RenderFragment customIcon = (builder) =>
        {
            builder.AddMarkupContent(1, @"<img src=""/logo.png"" style=""width:18px; height: 18px"">");
        };

        private bool siderVisible = true;
        private bool uiElementsVisible = true;
        /// <summary>
        /// Inverts the sidebar's visibility. StateHasChanged makes the component render again, so
        /// the Bar gets the updated Visible value.
        /// </summary>
        private void ToggleSidebar()
        {
            this.siderVisible = !this.siderVisible;
            this.StateHasChanged();
        }

        /// <summary>
        /// Emits a BarItem wrapping a BarLink to the route in "to", with an icon followed by text.
        /// It uses sequence through sequence + 7, so callers must leave eight numbers free.
        /// iconName is typed object so both strings and IconName values fit.
        /// </summary>
        private static void AddBarItem(RenderTreeBuilder builder, int sequence, string to, object iconName, string text)
        {
            builder.OpenComponent<BarItem>(sequence);
            builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<BarLink>(sequence + 2);
                item.AddAttribute(sequence + 3, "To", to);
                item.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(link =>
                {
                    link.OpenComponent<BarIcon>(sequence + 5);
                    link.AddAttribute(sequence + 6, "IconName", iconName);
                    link.CloseComponent();
                    link.AddContent(sequence + 7, text);
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a BarDropdownItem that carries the route itself, with no inner BarLink, and holds
        /// an icon and text. It uses sequence through sequence + 5, so callers leave six numbers
        /// free.
        /// </summary>
        private static void AddDropdownItem(RenderTreeBuilder builder, int sequence, string to, object iconName, string text)
        {
            builder.OpenComponent<BarDropdownItem>(sequence);
            builder.AddAttribute(sequence + 1, "To", to);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<BarIcon>(sequence + 3);
                item.AddAttribute(sequence + 4, "IconName", iconName);
                item.CloseComponent();
                item.AddContent(sequence + 5, text);
            }));
            builder.CloseComponent();
        }
    }
}
