using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    public class Breadcrumb : BaseComponent
    {
        protected override string Tag => "ol";
        protected override string ClassNames => "breadcrumb";
    }

    public class BreadcrumbItem : BaseComponent
    {
        [Parameter] public bool Active { get; set; }

        protected override string Tag => "li";
        protected override string ClassNames => Join("breadcrumb-item", Active ? "active" : null);
    }

    public class BreadcrumbLink : BaseComponent
    {
        [Parameter] public string To { get; set; }

        protected override string Tag => "a";
        protected override string ClassNames => null;

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddAttribute(7, "href", To);
            builder.AddContent(8, ChildContent);
        }
    }

    public class Card : BaseComponent
    {
        protected override string ClassNames => "card";
    }

    public class CardBody : BaseComponent
    {
        protected override string ClassNames => "card-body";
    }

    public class Button : BaseComponent
    {
        [Inject] private IClassProvider ClassProvider { get; set; }

        [Parameter] public Color Color { get; set; }

        protected override string Tag => "button";
        protected override string ClassNames => Join("btn", Color == Color.None ? null : "btn-" + ClassProvider.Color(Color));

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddAttribute(7, "type", "button");
            builder.AddContent(8, ChildContent);
        }
    }

    public class Icon : ComponentBase
    {
        [Inject] private IIconProvider IconProvider { get; set; }

        /// <summary>
        /// An IconName, an icon font class such as "fa-list", or a RenderFragment drawing the
        /// icon itself.
        /// </summary>
        [Parameter] public object Name { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            BuildIcon(builder, IconProvider, Name, null);
        }

        internal static void BuildIcon(RenderTreeBuilder builder, IIconProvider iconProvider, object name, string style)
        {
            builder.OpenElement(0, name is RenderFragment ? "span" : "i");
            builder.AddAttribute(1, "class", iconProvider.IconClass(name));
            builder.AddAttribute(2, "style", style);
            builder.AddContent(3, name as RenderFragment);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The tab strip. A click on a tab selects it and reports it through SelectedTabChanged; the
    /// panels are a separate TabsContent.
    /// </summary>
    public class Tabs : BaseComponent
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public bool FullWidth { get; set; }
        [Parameter] public string SelectedTab { get; set; }
        [Parameter] public EventCallback<string> SelectedTabChanged { get; set; }
        [Parameter] public RenderFragment Items { get; set; }

        protected override string Tag => "ul";
        protected override string ClassNames => Join("nav nav-tabs", FullWidth ? "nav-fill" : null, Class);
        protected override string StyleNames => Style;

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            AddCascadingContent(builder, this, Items);
        }

        internal async Task SelectTab(string name)
        {
            SelectedTab = name;
            await SelectedTabChanged.InvokeAsync(name);
            StateHasChanged();
        }
    }

    public class Tab : BaseComponent
    {
        [CascadingParameter] private Tabs Tabs { get; set; }

        [Parameter] public string Name { get; set; }

        protected override string Tag => "li";
        protected override string ClassNames => "nav-item";

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "a");
            builder.AddAttribute(8, "class", Join("nav-link", Tabs.SelectedTab == Name ? "active" : null));
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => Tabs.SelectTab(Name)));
            builder.AddContent(10, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Holds the tab panels and shows the one named by SelectedPanel.
    /// </summary>
    public class TabsContent : BaseComponent
    {
        [Parameter] public string SelectedPanel { get; set; }
        [Parameter] public EventCallback<string> SelectedPanelChanged { get; set; }

        protected override string ClassNames => "tab-content";

        protected override void BuildContent(RenderTreeBuilder builder)
        {
            AddCascadingContent(builder, this, ChildContent);
        }

        public async Task SelectPanel(string name)
        {
            SelectedPanel = name;
            await SelectedPanelChanged.InvokeAsync(name);
            StateHasChanged();
        }
    }

    public class TabPanel : BaseComponent
    {
        [CascadingParameter] private TabsContent TabsContent { get; set; }

        [Parameter] public string Name { get; set; }
        [Parameter] public IFluentSpacing Padding { get; set; }

        protected override string ClassNames => Join("tab-pane", TabsContent.SelectedPanel == Name ? "active show" : null, Padding?.Class);
    }
}
