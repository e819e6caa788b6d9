using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace Blazorise
{
    /// <summary>
    /// A Bootstrap navbar, or with BarMode.VerticalInline a sidebar. Hiding a sidebar (Visible
    /// false) draws it narrow, icons only, with BarCollapseMode.Small, and removes it with Hide.
    /// Below Breakpoint a sidebar is drawn narrow; below NavigationBreakpoint it hides itself after
    /// each navigation.
    /// </summary>
    public class Bar : BaseComponent, System.IDisposable
    {
        [Inject] private IClassProvider ClassProvider { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Parameter] public BarMode Mode { get; set; }
        [Parameter] public BarCollapseMode CollapseMode { get; set; }
        [Parameter] public Breakpoint Breakpoint { get; set; }
        [Parameter] public Breakpoint NavigationBreakpoint { get; set; }
        [Parameter] public ThemeContrast ThemeContrast { get; set; }
        [Parameter] public Background Background { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

        internal bool Vertical => Mode != BarMode.Horizontal;

        protected override string Tag => "nav";

        protected override string ClassNames => Vertical
            ? Join("sidebar", ClassProvider.ThemeContrast(ThemeContrast), ClassProvider.Background(Background),
                Breakpoint == Breakpoint.None ? null : "sidebar-expand-" + ClassProvider.Breakpoint(Breakpoint),
                Visible ? null : CollapseMode == BarCollapseMode.Small ? "sidebar-small" : "d-none")
            : Join("navbar", Breakpoint == Breakpoint.None ? "navbar-expand" : "navbar-expand-" + ClassProvider.Breakpoint(Breakpoint),
                ClassProvider.ThemeContrast(ThemeContrast), ClassProvider.Background(Background));

        protected override void OnInitialized()
        {
            NavigationManager.LocationChanged += OnLocationChanged;
        }

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            AddCascadingContent(builder, this, ChildContent);
        }

        internal Task Toggle() => SetVisible(!Visible);

        private async Task SetVisible(bool visible)
        {
            Visible = visible;
            await VisibleChanged.InvokeAsync(visible);
            StateHasChanged();
        }

        private async void OnLocationChanged(object sender, LocationChangedEventArgs e)
        {
            if (Vertical && Visible && NavigationBreakpoint != Breakpoint.None
                && await JSRuntime.InvokeAsync<bool>("blazorise.isNarrowerThan", NavigationBreakpoint == Breakpoint.Tablet ? 768 : 992))
            {
                await InvokeAsync(() => SetVisible(false));
            }
        }

        public void Dispose()
        {
            NavigationManager.LocationChanged -= OnLocationChanged;
        }
    }

    public class BarBrand : BaseComponent
    {
        [Parameter] public string Class { get; set; }

        protected override string ClassNames => Join("navbar-brand", Class);
    }

    public class BarItem : BaseComponent
    {
        [Parameter] public string Style { get; set; }

        protected override string ClassNames => "nav-item";
        protected override string StyleNames => Style;
    }

    public class BarLink : BaseComponent
    {
        [Parameter] public string To { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public EventCallback Clicked { get; set; }

        protected override string Tag => "a";
        /// <summary>
        /// The class is always just nav-link, so no link is ever shown as active here; Blazorise's
        /// BarLink adds active to the link that matches the current address.
        /// </summary>
        protected override string ClassNames => "nav-link";
        protected override string StyleNames => Style;

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddAttribute(7, "href", To);
            if (Clicked.HasDelegate)
            {
                builder.AddAttribute(8, "onclick", Clicked);
            }
            builder.AddContent(9, ChildContent);
        }
    }

    public class BarIcon : ComponentBase
    {
        [Inject] private IIconProvider IconProvider { get; set; }

        /// <summary>
        /// An IconName, an icon font class such as "fa-list", or a RenderFragment drawing the
        /// icon itself.
        /// </summary>
        [Parameter] public object IconName { get; set; }
        [Parameter] public string Style { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            Icon.BuildIcon(builder, IconProvider, IconName, Style);
        }
    }

    public class BarToggler : BaseComponent
    {
        [CascadingParameter] private Bar Bar { get; set; }

        protected override string Tag => "button";
        protected override string ClassNames => "navbar-toggler";

        /// <summary>
        /// ChildContent is never rendered, so the button always shows the default toggler icon;
        /// Blazorise's BarToggler renders given child content in place of that icon.
        /// </summary>
        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, Bar.Toggle));
            builder.AddMarkupContent(9, "<span class=\"navbar-toggler-icon\"></span>");
        }
    }

    public class BarMenu : BaseComponent
    {
        [CascadingParameter] private Bar Bar { get; set; }

        protected override string ClassNames => Bar.Vertical ? "sidebar-menu" : Join("collapse navbar-collapse", Bar.Visible ? "show" : null);
    }

    public class BarStart : BaseComponent
    {
        protected override string ClassNames => "navbar-nav mr-auto";
    }

    public class BarEnd : BaseComponent
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public string Style { get; set; }

        protected override string ClassNames => Join("navbar-nav", Class);
        protected override string StyleNames => Style;
    }

    /// <summary>
    /// A dropdown whose toggle opens and closes its menu.
    /// </summary>
    public class BarDropdown : BaseComponent
    {
        internal bool Open { get; private set; }

        protected override string ClassNames => Join("dropdown", Open ? "show" : null);

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            AddCascadingContent(builder, this, ChildContent);
        }

        internal void Toggle()
        {
            Open = !Open;
            StateHasChanged();
        }
    }

    public class BarDropdownToggle : BaseComponent
    {
        [CascadingParameter] private BarDropdown Dropdown { get; set; }

        protected override string Tag => "a";
        protected override string ClassNames => "nav-link dropdown-toggle";

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, Dropdown.Toggle));
            builder.AddContent(8, ChildContent);
        }
    }

    public class BarDropdownMenu : BaseComponent
    {
        [CascadingParameter] private BarDropdown Dropdown { get; set; }

        protected override string ClassNames => Join("dropdown-menu", Dropdown.Open ? "show" : null);
    }

    public class BarDropdownItem : BaseComponent
    {
        [Parameter] public string To { get; set; }

        protected override string Tag => "a";
        protected override string ClassNames => "dropdown-item";

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddAttribute(7, "href", To);
            builder.AddContent(8, ChildContent);
        }
    }
}
