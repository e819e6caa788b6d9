// Stand-in for the Blazorise component library (Blazorise, Blazorise.Bootstrap and
// Blazorise.Icons.FontAwesome), which the registry does not serve. It holds only the members this
// app calls and renders Bootstrap 4 markup with Font Awesome 5 icons.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    /// <summary>
    /// One element with its classes, style and child content; each component names its tag and
    /// classes.
    /// </summary>
    public abstract class BaseComponent : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected virtual string Tag => "div";
        protected abstract string ClassNames { get; }
        protected virtual string StyleNames => null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, Tag);
            builder.AddAttribute(1, "class", ClassNames);
            builder.AddAttribute(2, "style", StyleNames);
            BuildContent(builder);
            builder.CloseElement();
        }

        protected virtual void BuildContent(RenderTreeBuilder builder)
        {
            builder.AddContent(3, ChildContent);
        }

        /// <summary>
        /// Renders a component's content inside a cascading value of itself, so that its parts
        /// can reach it.
        /// </summary>
        protected void AddCascadingContent<T>(RenderTreeBuilder builder, T value, RenderFragment content)
        {
            builder.OpenComponent<CascadingValue<T>>(4);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ChildContent", content);
            builder.CloseComponent();
        }

        protected static string Join(params string[] names) => string.Join(" ", System.Array.FindAll(names, name => !string.IsNullOrEmpty(name)));
    }
}
