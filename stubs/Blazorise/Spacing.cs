using System.Collections.Generic;

namespace Blazorise
{
    public interface IFluentSpacing
    {
        /// <summary>
        /// The spacing's Bootstrap classes, e.g. "px-4 py-1".
        /// </summary>
        string Class { get; }
    }

    /// <summary>
    /// Chained spacing rules: Padding.Is4.OnX.Is1.OnY gives "px-4 py-1"; a size without a side
    /// applies to all sides (Padding.Is0 gives "p-0").
    /// </summary>
    public class FluentSpacing : IFluentSpacing
    {
        private readonly string prefix;
        private readonly List<string> rules = new List<string>();
        private string size;
        private string side = string.Empty;

        public FluentSpacing(string prefix)
        {
            this.prefix = prefix;
        }

        /// <summary>
        /// Only sizes 0, 1, 4 and 5 and the x and y sides exist here; Blazorise also offers Is2,
        /// Is3 and single sides such as OnTop.
        /// </summary>
        public FluentSpacing Is0 => WithSize("0");
        public FluentSpacing Is1 => WithSize("1");
        public FluentSpacing Is4 => WithSize("4");
        public FluentSpacing Is5 => WithSize("5");
        public FluentSpacing OnX => WithSide("x");
        public FluentSpacing OnY => WithSide("y");

        public string Class => string.Join(" ", size == null ? rules : new List<string>(rules) { prefix + side + "-" + size });

        private FluentSpacing WithSize(string value)
        {
            if (size != null)
            {
                rules.Add(prefix + side + "-" + size);
            }
            size = value;
            side = string.Empty;
            return this;
        }

        private FluentSpacing WithSide(string value)
        {
            side = value;
            return this;
        }
    }

    public static class Padding
    {
        public static FluentSpacing Is0 => new FluentSpacing("p").Is0;
        public static FluentSpacing Is1 => new FluentSpacing("p").Is1;
        public static FluentSpacing Is4 => new FluentSpacing("p").Is4;
        public static FluentSpacing Is5 => new FluentSpacing("p").Is5;
    }
}
