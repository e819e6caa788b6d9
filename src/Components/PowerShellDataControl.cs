/*
 * Renders the output of a PowerShell script as HTML tables. The abstract base runs Script when it
 * changes, drops null results, separates ErrorRecords from the data, draws the title and the error
 * alerts, and then hands the remaining objects to BuildData. PowerShellTable draws one table with
 * a row per object and headers that sort on click. PowerShellList draws a small name/value table
 * for each object. Both take their columns from Columns and fill cells through AddCell, which asks
 * the formatter whether a cell is markup or text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.PowerShell.Blazor.Wasm.Models;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using ParameterAttribute = Microsoft.AspNetCore.Components.ParameterAttribute;

namespace Microsoft.PowerShell.Blazor.Wasm.Components
{
    /// <summary>
    /// Runs Script through the PowerShell service and keeps its result objects; the errors among
    /// them are shown as messages above the data.
    /// </summary>
    public abstract class PowerShellDataControl : ComponentBase
    {
        [Inject] protected PowerShellService PowerShellService { get; set; }
        [Inject] protected PowerShellFormatterService Formatter { get; set; }

        [Parameter] public string Script { get; set; }
        [Parameter] public string Title { get; set; }
        /// <summary>
        /// The columns (a table) or rows (a list) to show; without them, each object's own
        /// properties.
        /// </summary>
        [Parameter] public List<IDataControlProperty> DataProperties { get; set; }

        /// <summary>
        /// Replaced as a whole on each new run and never changed in place; it stays empty until the
        /// first script has run.
        /// </summary>
        protected List<PSObject> Items { get; private set; } = new List<PSObject>();
        private List<ErrorRecord> errors = new List<ErrorRecord>();
        /// <summary>
        /// The last Script that was run; it starts null, so a Script left null never runs.
        /// </summary>
        private string loadedScript;

        /// <summary>
        /// The script runs again only when it changes, not on every render of the parent.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (Script != loadedScript)
            {
                loadedScript = Script;
                // Awaiting here lets Blazor render once with empty Items and no errors, then again
                // when the task completes.
                List<PSObject> results = (await PowerShellService.InvokeScriptAsync<PSObject>(Script)).Where(item => item != null).ToList();
                // The service merges a script's error stream into its output, so errors arrive as
                // PSObjects wrapping ErrorRecord; output 1, an error, 2 gives one alert and Items
                // [1, 2].
                errors = results.Select(item => item.BaseObject).OfType<ErrorRecord>().ToList();
                Items = results.Where(item => item.BaseObject is not ErrorRecord).ToList();
            }
        }

        /// <summary>
        /// When set, DataProperties applies to every object; otherwise the columns come from the
        /// properties of the object passed in.
        /// </summary>
        protected List<IDataControlProperty> Columns(PSObject item) => DataProperties ?? Formatter.DefaultColumns(item);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Title != null)
            {
                builder.OpenElement(0, "h5");
                builder.AddContent(1, Title);
                builder.CloseElement();
            }
            // Every alert reuses sequences 2 to 4; Blazor tells repeated siblings apart by their
            // position.
            foreach (ErrorRecord error in errors)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "alert alert-danger");
                builder.AddContent(4, error.ToString());
                builder.CloseElement();
            }
            BuildData(builder);
        }

        protected abstract void BuildData(RenderTreeBuilder builder);

        /// <summary>
        /// Adds one td cell; it uses sequence through sequence + 2.
        /// </summary>
        protected void AddCell(RenderTreeBuilder builder, int sequence, PSObject item, IDataControlProperty column)
        {
            builder.OpenElement(sequence, "td");
            if (Formatter.IsMarkup(column))
            {
                // Markup goes into the page as HTML without escaping, while the text branch is
                // escaped by Blazor.
                builder.AddMarkupContent(sequence + 1, Formatter.Cell(item, column));
            }
            else
            {
                builder.AddContent(sequence + 2, Formatter.Cell(item, column));
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// One row per result object. A header of a sortable column sorts the rows by it; a second
    /// click reverses the order.
    /// </summary>
    public class PowerShellTable : PowerShellDataControl
    {
        /// <summary>
        /// The column the rows are sorted by, or null for script order; it is compared by reference
        /// against the columns of each render.
        /// </summary>
        private DataControlProperty sortColumn;
        private bool descending;

        protected override void BuildData(RenderTreeBuilder builder)
        {
            // With no objects there is nothing to take columns from, so not even a header row is
            // drawn.
            if (Items.Count == 0)
            {
                return;
            }
            // Without DataProperties, the first object's properties set the columns for all rows,
            // and a later object that lacks one of them gets an empty cell.
            List<IDataControlProperty> columns = Columns(Items[0]);
            IEnumerable<PSObject> rows = Items;
            if (sortColumn != null)
            {
                // Order is a stable sort, so rows with equal values keep script order; negating
                // the comparison reverses the order and also moves rows without a value from first
                // to last.
                rows = rows.Order(Comparer<PSObject>.Create((x, y) => (descending ? -1 : 1) * Formatter.Compare(x, y, sortColumn)));
            }

            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-sm table-striped table-hover");
            builder.OpenElement(2, "thead");
            builder.OpenElement(3, "tr");
            foreach (IDataControlProperty column in columns)
            {
                builder.OpenElement(4, "th");
                // Only DataControlProperty columns can be sortable, so the default columns never
                // are.
                if (column is DataControlProperty { Sortable: true } sortable)
                {
                    builder.AddAttribute(5, "style", "cursor: pointer");
                    // The callback is bound to this component, so after Sort runs the table
                    // renders again in the new order.
                    builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => Sort(sortable)));
                }
                builder.AddContent(7, Formatter.Header(column));
                // Reference comparison: the arrow shows only while the same column object keeps
                // being passed in.
                if (column == sortColumn)
                {
                    builder.AddMarkupContent(8, descending ? " <i class=\"fa fa-sort-down\"></i>" : " <i class=\"fa fa-sort-up\"></i>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(9, "tbody");
            foreach (PSObject row in rows)
            {
                builder.OpenElement(10, "tr");
                foreach (IDataControlProperty column in columns)
                {
                    // AddCell takes sequences 11 to 13.
                    AddCell(builder, 11, row, column);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void Sort(DataControlProperty column)
        {
            // Clicks on one column give ascending, descending, ascending; a click on a different
            // column always starts ascending.
            descending = column == sortColumn && !descending;
            sortColumn = column;
        }
    }

    /// <summary>
    /// Each result object as rows of property names and values.
    /// </summary>
    public class PowerShellList : PowerShellDataControl
    {
        protected override void BuildData(RenderTreeBuilder builder)
        {
            foreach (PSObject item in Items)
            {
                builder.OpenElement(0, "table");
                builder.AddAttribute(1, "class", "table table-sm");
                builder.OpenElement(2, "tbody");
                foreach (IDataControlProperty row in Columns(item))
                {
                    builder.OpenElement(3, "tr");
                    builder.OpenElement(4, "th");
                    builder.AddContent(5, Formatter.Header(row));
                    builder.CloseElement();
                    // AddCell takes sequences 6 to 8, after the header cell.
                    AddCell(builder, 6, item, row);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
