using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    /// <summary>
    /// The app's colours and shapes, applied by a ThemeProvider. After changing a theme that is
    /// already shown, call ThemeHasChanged so that its providers apply it again.
    /// </summary>
    public class Theme
    {
        public ThemeBreakpointOptions BreakpointOptions { get; set; }
        public ThemeColorOptions ColorOptions { get; set; }
        public ThemeBackgroundOptions BackgroundOptions { get; set; }
        public ThemeTextColorOptions TextColorOptions { get; set; }
        public ThemeInputOptions InputOptions { get; set; }
        public bool IsGradient { get; set; }
        public bool IsRounded { get; set; } = true;

        public event Action Changed;

        public void ThemeHasChanged() => Changed?.Invoke();
    }

    public class ThemeBreakpointOptions
    {
    }

    /// <summary>
    /// Only Primary exists here; Blazorise's ThemeColorOptions also holds Secondary, Success,
    /// Danger and the other theme colours.
    /// </summary>
    public class ThemeColorOptions
    {
        public string Primary { get; set; }
    }

    public class ThemeBackgroundOptions
    {
        public string Primary { get; set; }
    }

    public class ThemeTextColorOptions
    {
    }

    public class ThemeInputOptions
    {
        public string CheckColor { get; set; }
    }

    /// <summary>
    /// Writes the theme as a style sheet over Bootstrap's own colours and hands the theme down to
    /// its content.
    /// </summary>
    public class ThemeProvider : ComponentBase, IDisposable
    {
        private Theme subscribed;

        [Parameter] public Theme Theme { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void OnParametersSet()
        {
            if (subscribed != Theme)
            {
                Dispose();
                subscribed = Theme;
                subscribed.Changed += OnThemeChanged;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "style");
            builder.AddContent(1, StyleSheet());
            builder.CloseElement();
            builder.OpenComponent<CascadingValue<Theme>>(2);
            builder.AddAttribute(3, "Value", Theme);
            builder.AddAttribute(4, "ChildContent", ChildContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Only the primary colours, the check colour, gradients and square corners are written
        /// here; Blazorise's ThemeProvider styles far more of Bootstrap from the theme.
        /// </summary>
        private string StyleSheet()
        {
            var css = new List<string>();
            string color = Theme.ColorOptions?.Primary, background = Theme.BackgroundOptions?.Primary, check = Theme.InputOptions?.CheckColor;
            if (color != null)
            {
                css.Add($".btn-primary,.btn-primary:hover{{background-color:{color};border-color:{color}}} .text-primary{{color:{color}!important}} a,.btn-link{{color:{color}}}");
            }
            if (background != null)
            {
                css.Add($".bg-primary{{background-color:{background}!important}}");
            }
            if (check != null)
            {
                css.Add($"input[type=checkbox],input[type=radio]{{accent-color:{check}}}");
            }
            if (Theme.IsGradient)
            {
                css.Add(".btn-primary,.bg-primary{background-image:linear-gradient(180deg,rgba(255,255,255,.15),rgba(255,255,255,0))!important}");
            }
            if (!Theme.IsRounded)
            {
                css.Add(".btn,.card,.form-control,.breadcrumb,.dropdown-menu,.nav-tabs .nav-link{border-radius:0!important}");
            }
            return string.Join("\n", css);
        }

        private void OnThemeChanged() => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            if (subscribed != null)
            {
                subscribed.Changed -= OnThemeChanged;
            }
        }
    }

    public class ThemeColorShade
    {
        public string Value { get; set; }
    }

    public class ThemeColor
    {
        public Dictionary<string, ThemeColorShade> Shades { get; } = new Dictionary<string, ThemeColorShade>();
    }

    /// <summary>
    /// A palette to pick theme colours from: each base colour with nine shades, 100 to 400 mixed
    /// towards white, 500 the colour itself, 600 to 900 mixed towards black.
    /// </summary>
    public static class ThemeColors
    {
        private static readonly string[] BaseColors =
        {
            "Red:#F44336", "Pink:#E91E63", "Purple:#9C27B0", "Indigo:#3F51B5", "Blue:#2196F3", "LightBlue:#03A9F4", "Cyan:#00BCD4",
            "Teal:#009688", "Green:#4CAF50", "Lime:#CDDC39", "Amber:#FFC107", "Orange:#FF9800", "Brown:#795548", "Grey:#9E9E9E", "BlueGrey:#607D8B",
        };

        public static Dictionary<string, ThemeColor> Items { get; } = BaseColors.Select(item => item.Split(':')).ToDictionary(item => item[0], item => CreateColor(item[1]));

        private static ThemeColor CreateColor(string value)
        {
            var color = new ThemeColor();
            var rgb = Enumerable.Range(0, 3).Select(i => int.Parse(value.Substring(1 + 2 * i, 2), NumberStyles.HexNumber)).ToArray();
            for (int shade = 1; shade <= 9; shade++)
            {
                // 100 is 80% white, 500 the colour, 900 is 40% black.
                double weight = (5 - shade) * 0.2, target = shade < 5 ? 255 : 0;
                weight = Math.Abs(shade < 5 ? weight : weight / 2);
                color.Shades[(shade * 100).ToString()] = new ThemeColorShade
                {
                    Value = "#" + string.Concat(rgb.Select(c => ((int)Math.Round(c + (target - c) * weight)).ToString("X2"))),
                };
            }
            return color;
        }
    }
}
