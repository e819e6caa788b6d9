/*
 * Wraps an xterm.js terminal for Blazor. The component renders only an empty div. After the first
 * render, it asks the JavaScript side to open a terminal in that div, passing the options and a
 * reference back to itself. It then keeps the returned terminal object, reads its width, and
 * writes the welcome and prompt text. Callers write through Write and ScrollLines, and
 * DisposeAsync releases both the terminal and the reference.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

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

    /// <summary>
    /// An xterm.js terminal in a div with the id XtermId, opened after the first render by
    /// wwwroot/js/xterm.js, which raises OnKey and OnLineFeed through a DotNetObjectReference.
    /// </summary>
    public class Xterm : ComponentBase, IAsyncDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Parameter] public string XtermId { get; set; }
        [Parameter] public XtermOptions Options { get; set; }
        [Parameter] public EventCallback<KeyboardEventArgs> OnKey { get; set; }
        [Parameter] public EventCallback OnLineFeed { get; set; }
        [Parameter] public string WelcomeMessage { get; set; }
        [Parameter] public string PromptMessage { get; set; }

        /// <summary>
        /// Read once, when the terminal opens; it is 0 before that.
        /// </summary>
        public int NumberOfColumns { get; private set; }

        /// <summary>
        /// Lets the script call RaiseKeyAsync and RaiseLineFeedAsync on this instance; it is
        /// released in DisposeAsync.
        /// </summary>
        private DotNetObjectReference<Xterm> _reference;

        /// <summary>
        /// The xterm.js Terminal object; Write and ScrollLines call its methods of the same name.
        /// </summary>
        private IJSObjectReference _terminal;

        /// <summary>
        /// Usable only after the first render has opened the terminal, because _terminal is null
        /// before that and the call fails.
        /// </summary>
        public Task Write(string text) => _terminal.InvokeVoidAsync("write", text).AsTask();

        public Task ScrollLines(int lines) => _terminal.InvokeVoidAsync("scrollLines", lines).AsTask();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", XtermId);
            builder.CloseElement();
        }

        /// <summary>
        /// Opening has to wait until after rendering, because xterm.js needs the div to exist in
        /// the page.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Null Options gives no blink, no end-of-line conversion, a block cursor and debug
                // logging, since the enum fields default to their first members.
                XtermOptions options = Options ?? new XtermOptions();
                _reference = DotNetObjectReference.Create(this);
                // xterm.js spells convertEol so, and takes the enums as lower-case names.
                _terminal = await JSRuntime.InvokeAsync<IJSObjectReference>("xtermInterop.open", XtermId, new
                {
                    cursorBlink = options.CursorBlink,
                    cursorStyle = options.CursorStyle.ToString().ToLowerInvariant(),
                    logLevel = options.LogLevel.ToString().ToLowerInvariant(),
                    convertEol = options.ConvertEOL,
                }, _reference);
                NumberOfColumns = await _terminal.GetValueAsync<int>("cols");
                // writeln ends the welcome text with a line break so the prompt starts on a new
                // line; the prompt uses write, which leaves the cursor after it.
                await _terminal.InvokeVoidAsync("writeln", WelcomeMessage);
                await Write(PromptMessage);
            }
        }

        /// <summary>
        /// With no handler set, the default OnKey makes this a completed call that does nothing.
        /// </summary>
        [JSInvokable]
        public Task RaiseKeyAsync(KeyboardEventArgs key) => OnKey.InvokeAsync(key);

        [JSInvokable]
        public Task RaiseLineFeedAsync() => OnLineFeed.InvokeAsync();

        /// <summary>
        /// The JavaScript terminal is disposed before its handle is released, because a released
        /// handle can no longer be called.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (_terminal != null)
            {
                await _terminal.InvokeVoidAsync("dispose");
                await _terminal.DisposeAsync();
            }
            // Still null if the component never rendered.
            _reference?.Dispose();
        }
    }
}
