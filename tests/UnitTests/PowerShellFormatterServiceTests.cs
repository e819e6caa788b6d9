/*
 * Checks how PowerShellFormatterService turns a row object into a table cell for script,
 * format-string, link and text columns. It also checks whether a column's cells are treated as
 * markup, and how two rows are ordered by a column's data type. Each row is a PSObject built by
 * Item, with one named value and a Source of ModA.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;
using Microsoft.PowerShell.Blazor.Wasm.Models;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using Xunit;

public class PowerShellFormatterServiceTests
{
    private readonly PowerShellFormatterService formatter = new PowerShellFormatterService();

    /// <summary>
    /// The Source property supplies the script column's second format argument.
    /// </summary>
    private static PSObject Item(string name, object value)
    {
        var item = new PSObject();
        item.Properties.Add(new PSNoteProperty(name, value));
        item.Properties.Add(new PSNoteProperty("Source", "ModA"));
        return item;
    }

    [Fact]
    public async Task AScriptCellRunsWithTheRowAsItsObject()
    {
        // Script cells run in the app's runspace on the calling thread, as in the browser.
        Runspace.DefaultRunspace = await new PowerShellRunspaceService(new PowerShellHostService(), new PowerShellFileSystemService()).GetRunspaceAsync();
        // The -f operator fills {0} with the row's Name and {1} with its Source, which gives
        // ModuleBrowser/ModA/Get-Thing.
        var column = new DataTableControlScriptProperty { Label = "Name", ScriptBlock = "\"<a href='ModuleBrowser/{1}/{0}'>{0}</a>\" -f $_.Name, $_.Source" };
        Assert.Equal("<a href='ModuleBrowser/ModA/Get-Thing'>Get-Thing</a>", formatter.Cell(Item("Name", "Get-Thing"), column));
        Assert.True(formatter.IsMarkup(column));
    }

    [Fact]
    public void AFormatCellPutsTheEncodedValueIntoTheMarkup()
    {
        var column = new DataTableControlFormatStringProperty { Label = "Name", Property = "Name", FormatString = "<a href='ModuleBrowser/{0}'>{0}</a>" };
        // The ampersand is encoded as &amp; in both places where the format string uses {0}, while
        // the format string's own markup stays as written.
        Assert.Equal("<a href='ModuleBrowser/A&amp;B'>A&amp;B</a>", formatter.Cell(Item("Name", "A&B"), column));
    }

    [Fact]
    public void ALinkCellPutsTheRowsPathIntoTheLinkAndOtherCellsAreText()
    {
        var link = new DataControlProperty { Name = "FullName", ColumnDataType = DataControlColumnDataType.Link, UriColumnName = "fullname", Link = "FileSystem/{UriColumnValue}" };
        // The link's path escapes the space as %20 while the link text keeps it; the text column
        // returns "/usr/<b>" unencoded and is not markup.
        Assert.Equal("<a href=\"FileSystem/usr/my%20dir\">/usr/my dir</a>", formatter.Cell(Item("FullName", "/usr/my dir"), link));
        var text = new DataControlProperty { Name = "FullName", ColumnDataType = DataControlColumnDataType.Text };
        Assert.Equal("/usr/<b>", formatter.Cell(Item("FullName", "/usr/<b>"), text));
        Assert.False(formatter.IsMarkup(text));
    }

    [Fact]
    public void RowsSortAsNumbersDatesOrTextWithMissingValuesFirst()
    {
        // Math.Sign reduces the comparer's result to -1, 0 or 1, so only the direction of the
        // order is checked.
        int Compare(object x, object y, DataControlColumnDataType type) =>
            Math.Sign(formatter.Compare(Item("Value", x), Item("Value", y), new DataControlProperty { Name = "Value", ColumnDataType = type }));
        Assert.Equal(-1, Compare(9, 10, DataControlColumnDataType.Numeric));
        Assert.Equal(-1, Compare(null, 0, DataControlColumnDataType.Numeric));
        Assert.Equal(-1, Compare(new DateTime(2020, 12, 1), new DateTime(2021, 2, 1), DataControlColumnDataType.DateTime));
        // As text, "9" sorts after "10", and "a" sorts before "B", so text order here is not by
        // raw character code.
        Assert.Equal(1, Compare("9", "10", DataControlColumnDataType.Text));
        Assert.Equal(-1, Compare("a", "B", DataControlColumnDataType.Link));
    }
}
