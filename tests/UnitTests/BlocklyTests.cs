/*
 * Checks that Blockly.Compile gives no diagnostics for a null script and reports an error
 * diagnostic for a script that does not parse.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Pages;
using Xunit;

public class BlocklyTests
{
    [Fact]
    public void NullScriptHasNoDiagnostics()
    {
        Assert.Empty(Blockly.Compile(null));
    }

    [Fact]
    public void ScriptErrorIsReturned()
    {
        Assert.Contains(Blockly.Compile(CSharpScript.Create("n = ;")), d => d.Severity == DiagnosticSeverity.Error);
    }
}
