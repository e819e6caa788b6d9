/*
 * Describes a column or row for the data controls. The interface has no members and only marks the
 * four shapes the formatter accepts: a plain property, a script, a format string applied to a
 * property, or a full model with sorting and link settings. The formatter chooses headers, cells
 * and markup by type.
 */
namespace Microsoft.PowerShell.Blazor.Wasm.Models
{
    public interface IDataControlProperty
    {
    }

    public class DataTableControlProperty : IDataControlProperty
    {
        public string Label { get; set; }
        public string Property { get; set; }
    }

    public class DataTableControlScriptProperty : IDataControlProperty
    {
        public string Label { get; set; }
        public string ScriptBlock { get; set; }
    }

    public class DataTableControlFormatStringProperty : IDataControlProperty
    {
        public string Label { get; set; }
        public string Property { get; set; }
        public string FormatString { get; set; }
    }

    public enum DataControlColumnDataType { Text, Numeric, Link, DateTime }

    public class DataControlProperty : IDataControlProperty
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool Sortable { get; set; }
        public bool Filterable { get; set; }
        public DataControlColumnDataType ColumnDataType { get; set; }
        /// <summary>
        /// For Link columns, this property's value is path-escaped and put in place of
        /// {UriColumnValue} in Link; the Name property's value is shown as the link text.
        /// </summary>
        public string UriColumnName { get; set; }
        public string Link { get; set; }
    }
}
