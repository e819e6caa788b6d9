using System;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;

namespace Blazorise
{
    public class BlazoriseOptions
    {
        public bool ChangeTextOnKeyPress { get; set; }
    }

    /// <summary>
    /// Turns the component options into the CSS framework's class names.
    /// </summary>
    public interface IClassProvider
    {
        string Breakpoint(Breakpoint breakpoint);
        string Background(Background background);
        string ThemeContrast(ThemeContrast contrast);
        string Color(Color color);
    }

    /// <summary>
    /// Turns an icon name into the icon font's class names.
    /// </summary>
    public interface IIconProvider
    {
        string IconClass(object name);
    }

    public static class Config
    {
        public static IServiceCollection AddBlazorise(this IServiceCollection services, Action<BlazoriseOptions> configure)
        {
            var options = new BlazoriseOptions();
            configure(options);
            return services.AddSingleton(options);
        }
    }
}

namespace Blazorise.Bootstrap
{
    public class BootstrapClassProvider : IClassProvider
    {
        public string Breakpoint(Breakpoint breakpoint) => breakpoint switch
        {
            Blazorise.Breakpoint.Tablet => "md",
            Blazorise.Breakpoint.Desktop => "lg",
            _ => null,
        };

        public string Background(Background background) => background == Blazorise.Background.Light ? "bg-light" : null;

        public string ThemeContrast(ThemeContrast contrast) => contrast == Blazorise.ThemeContrast.Light ? "navbar-light" : null;

        public string Color(Color color) => color == Blazorise.Color.None ? null : color.ToString().ToLowerInvariant();
    }

    public static class Config
    {
        public static IServiceCollection AddBootstrapProviders(this IServiceCollection services) => services.AddSingleton<IClassProvider, BootstrapClassProvider>();

        public static IServiceProvider UseBootstrapProviders(this IServiceProvider serviceProvider)
        {
            // Fails at start-up, not at the first render, when the providers were not added.
            serviceProvider.GetRequiredService<IClassProvider>();
            return serviceProvider;
        }
    }
}

namespace Blazorise.Icons.FontAwesome
{
    /// <summary>
    /// IconName values become Font Awesome names (InfoCircle gives "fa fa-info-circle"); a string
    /// such as "fa-list" is used as the icon's name, and one with a space ("fab fa-buffer") as its
    /// whole class. Values outside IconName have no icon.
    /// </summary>
    public class FontAwesomeIconProvider : IIconProvider
    {
        public string IconClass(object name) => name switch
        {
            IconName iconName when Enum.IsDefined(iconName) => "fa fa-" + Regex.Replace(iconName.ToString(), "(?<!^)([A-Z])", "-$1").ToLowerInvariant(),
            string text when text.Contains(' ') => text,
            string text => "fa " + text,
            _ => null,
        };
    }

    public static class Config
    {
        public static IServiceCollection AddFontAwesomeIcons(this IServiceCollection services) => services.AddSingleton<IIconProvider, FontAwesomeIconProvider>();

        public static IServiceProvider UseFontAwesomeIcons(this IServiceProvider serviceProvider)
        {
            serviceProvider.GetRequiredService<IIconProvider>();
            return serviceProvider;
        }
    }
}
