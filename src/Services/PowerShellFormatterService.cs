using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Net;
using Microsoft.PowerShell.Blazor.Wasm.Models;

namespace Microsoft.PowerShell.Blazor.Wasm.Services
{
    /// <summary>
    /// Turns result objects into what the pages show: column headers, cell text or markup, and
    /// sort order.
    /// </summary>
    public class PowerShellFormatterService
    {
        /// <summary>
        /// Without column models, the columns are the first object's own properties.
        /// </summary>
        public List<IDataControlProperty> DefaultColumns(PSObject item)
        {
            return item.Properties.Select(property => (IDataControlProperty)new DataTableControlProperty { Label = property.Name, Property = property.Name }).ToList();
        }

        public string Header(IDataControlProperty column) => column switch
        {
            DataControlProperty property => property.DisplayName,
            DataTableControlScriptProperty property => property.Label,
            DataTableControlFormatStringProperty property => property.Label,
            DataTableControlProperty property => property.Label,
            _ => null,
        };

        /// <summary>
        /// Script, format-string and link cells are markup; the others are text.
        /// </summary>
        public bool IsMarkup(IDataControlProperty column) => column is DataTableControlScriptProperty or DataTableControlFormatStringProperty
            || (column as DataControlProperty)?.ColumnDataType == DataControlColumnDataType.Link;

        public string Cell(PSObject item, IDataControlProperty column) => column switch
        {
            // The script sees the row's object as $_; all it returns is one cell.
            DataTableControlScriptProperty property => Text(ScriptBlock.Create(property.ScriptBlock).InvokeWithContext(null, new List<PSVariable> { new PSVariable("_", item) })),
            DataTableControlFormatStringProperty property => string.Format(property.FormatString, WebUtility.HtmlEncode(Text(Value(item, property.Property)))),
            DataTableControlProperty property => Text(Value(item, property.Property)),
            DataControlProperty { ColumnDataType: DataControlColumnDataType.Link } property =>
                $"<a href=\"{WebUtility.HtmlEncode(property.Link.Replace("{UriColumnValue}", PathValue(Text(Value(item, property.UriColumnName)))))}\">{WebUtility.HtmlEncode(Text(Value(item, property.Name)))}</a>",
            DataControlProperty property => Text(Value(item, property.Name)),
            _ => null,
        };

        /// <summary>
        /// Orders two rows by a sortable column: numbers and dates by their value, the rest by
        /// text. Rows without a value come first.
        /// </summary>
        public int Compare(PSObject x, PSObject y, DataControlProperty column)
        {
            object left = Value(x, column.Name), right = Value(y, column.Name);
            return column.ColumnDataType switch
            {
                DataControlColumnDataType.Numeric => Comparer<double?>.Default.Compare(As<double>(left), As<double>(right)),
                DataControlColumnDataType.DateTime => Comparer<DateTime?>.Default.Compare(As<DateTime>(left), As<DateTime>(right)),
                _ => StringComparer.OrdinalIgnoreCase.Compare(Text(left), Text(right)),
            };
        }

        /// <summary>
        /// A property's value, or null where the object has no such property or its getter fails.
        /// Names are not case-sensitive.
        /// </summary>
        private static object Value(PSObject item, string name)
        {
            try
            {
                return item.Properties[name]?.Value;
            }
            catch (GetValueException)
            {
                return null;
            }
        }

        private static string Text(object value) => value == null ? string.Empty : LanguagePrimitives.ConvertTo<string>(value);

        private static T? As<T>(object value) where T : struct => value != null && LanguagePrimitives.TryConvertTo(value, out T result) ? result : null;

        /// <summary>
        /// A path as the rest of an address: "/usr/lib" gives "usr/lib", each part escaped.
        /// </summary>
        private static string PathValue(string path) => string.Join("/", path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString));
    }
}
