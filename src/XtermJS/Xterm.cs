using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Microsoft.PowerShell.Blazor.Component.XtermJS
{
    public enum CursorStyle { Block, Underline, Bar }

    public enum LogLevel { Debug, Info, Warn, Error, Off }

    public class XtermOptions
    {
        public bool CursorBlink { get; set; }
        public CursorStyle CursorStyle { get; set; }
        public LogLevel LogLevel { get; set; }
        public bool ConvertEOL { get; set; }
    }

    public class Xterm : ComponentBase
    {
        [Parameter] public string XtermId { get; set; }
        [Parameter] public XtermOptions Options { get; set; }
        [Parameter] public EventCallback<KeyboardEventArgs> OnKey { get; set; }
        [Parameter] public EventCallback OnLineFeed { get; set; }
        [Parameter] public string WelcomeMessage { get; set; }
        [Parameter] public string PromptMessage { get; set; }

        public int NumberOfColumns { get; private set; }

        public Task Write(string text) => Task.CompletedTask;

        public Task ScrollLines(int lines) => Task.CompletedTask;
    }
}
