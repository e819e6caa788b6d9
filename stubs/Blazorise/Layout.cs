using Microsoft.AspNetCore.Components;

namespace Blazorise
{
    /// <summary>
    /// A flex column of header, content and footer; with Sider set, a row whose first part is the
    /// sidebar.
    /// </summary>
    public class Layout : BaseComponent
    {
        [Parameter] public bool Sider { get; set; }

        protected override string ClassNames => Join("layout", Sider ? "layout-has-sider" : null);
    }

    public class LayoutSider : BaseComponent
    {
        protected override string Tag => "aside";
        protected override string ClassNames => "layout-sider";
    }

    public class LayoutSiderContent : BaseComponent
    {
        protected override string ClassNames => "layout-sider-content";
    }

    /// <summary>
    /// A fixed header stays at the top of the page while the content scrolls.
    /// </summary>
    public class LayoutHeader : BaseComponent
    {
        [Parameter] public bool Fixed { get; set; }

        protected override string Tag => "header";
        protected override string ClassNames => Join("layout-header", Fixed ? "layout-fixed" : null);
    }

    public class LayoutContent : BaseComponent
    {
        [Parameter] public IFluentSpacing Padding { get; set; }

        protected override string Tag => "main";
        protected override string ClassNames => Join("layout-content", Padding?.Class);
    }

    /// <summary>
    /// A fixed footer stays at the bottom of the page while the content scrolls.
    /// </summary>
    public class LayoutFooter : BaseComponent
    {
        [Parameter] public bool Fixed { get; set; }

        protected override string Tag => "footer";
        protected override string ClassNames => Join("layout-footer", Fixed ? "layout-fixed" : null);
    }
}
