using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.PowerShell.Blazor.Wasm.Models;

namespace Microsoft.PowerShell.Blazor.Wasm.Components
{
    public class PowerShellTable : ComponentBase
    {
        [Parameter] public string Script { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public List<IDataControlProperty> DataProperties { get; set; }
    }

    public class PowerShellList : ComponentBase
    {
        [Parameter] public string Script { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public List<IDataControlProperty> DataProperties { get; set; }
    }
}
