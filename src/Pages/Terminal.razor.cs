/*
 * Renders a terminal page: a fixed header, an Xterm terminal filling the content area, and a fixed
 * footer bar. Each key the terminal reports reaches OnKeyPressAsync, which keeps the typed command
 * in _currentLine and echoes every accepted character back with _terminal.Write. On Enter the
 * buffered text is run through PowerShellService, and the formatted output plus a new prompt is
 * written back. Tab asks PowerShell's CommandCompletion for a single match. _terminal is set only
 * by the reference capture during rendering, so the key handlers rely on the first render having
 * completed.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.PowerShell.Blazor.Component.XtermJS;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;
using Microsoft.PowerShell.Blazor.Wasm.Services;
using System;
using System.Collections.Generic;
using System.Management.Automation;
namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [Route("/")]
    [Route("/Terminal")]
    [Layout(typeof(MainLayout))]
    public class Terminal : ComponentBase
    {
        /// <summary>
        /// Supplied by dependency injection when the component is created; used only by the Enter
        /// branch to run the typed line.
        /// </summary>
        [Inject]
        private PowerShellService PowerShellService { get; set; }

        /// <summary>
        /// Holds the command typed since the last prompt. Every branch that echoes text to the
        /// terminal also appends it here, so the buffer and the visible line stay in step; Enter
        /// and Ctrl+C reset it.
        /// </summary>
        private System.Text.StringBuilder _currentLine = new System.Text.StringBuilder();

        /// <summary>
        /// ConvertEOL makes the terminal treat a bare "\n" as carriage return plus line feed, so
        /// writes such as "\n&gt; " start the prompt at column 0.
        /// </summary>
        public XtermOptions _options = new XtermOptions
        {
            CursorBlink = true,
            CursorStyle = CursorStyle.Underline,
            LogLevel = LogLevel.Error,
            ConvertEOL = true,
        };

        private Xterm _terminal;

        /// <summary>
        /// Sequence numbers passed to the builder are fixed per source position and unique within
        /// this method, which Blazor's diff relies on to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Bar>(3);
                header.AddAttribute(4, "Breakpoint", Blazorise.Breakpoint.Desktop);
                header.AddAttribute(5, "Background", Background.Light);
                header.AddAttribute(6, "ThemeContrast", ThemeContrast.Light);
                header.AddAttribute(7, "ChildContent", (RenderFragment)(bar =>
                {
                    bar.OpenComponent<BarBrand>(8);
                    bar.AddAttribute(9, "ChildContent", (RenderFragment)(brand =>
                    {
                        brand.OpenComponent<BarItem>(10);
                        brand.AddAttribute(11, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BarLink>(12);
                            item.AddAttribute(13, "To", "terminal");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", "fa-terminal");
                                link.CloseComponent();
                                link.AddMarkupContent(17, " Terminal\r\n                ");
                            }));
                            item.CloseComponent();
                        }));
                        brand.CloseComponent();
                    }));
                    bar.CloseComponent();
                    bar.AddMarkupContent(18, "\r\n        ");
                    bar.OpenComponent<BarToggler>(19);
                    bar.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\r\n\r\n");

            builder.OpenComponent<LayoutContent>(21);
            builder.AddAttribute(22, "Padding", Padding.Is0);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                // The #PSTerminal rule targets the element whose XtermId is set just below,
                // stretching it to fill the flex layout.
                content.AddMarkupContent(24, "<style>\r\n        #PSTerminal {\r\n            flex: 1;\r\n            height: 100%;\r\n            background: #000;\r\n        }\r\n\r\n        div.terminal.xterm {\r\n            padding: 10px;\r\n        }\r\n    </style>\r\n    ");
                content.OpenComponent<Xterm>(25);
                content.AddAttribute(26, "XtermId", "PSTerminal");
                content.AddAttribute(27, "Options", _options);
                content.AddAttribute(28, "OnKey", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyPressAsync));
                content.AddAttribute(29, "OnLineFeed", EventCallback.Factory.Create(this, OnLineFeed));
                content.AddAttribute(30, "WelcomeMessage", "PowerShell " + typeof(PSVersionInfo).Assembly.GetName().Version.ToString(3) + "\nCopyright (c) Example Vendor. All rights reserved.");
                content.AddAttribute(31, "PromptMessage", "> ");
                // Runs when the Xterm instance is created during rendering; until then _terminal
                // is null.
                content.AddComponentReferenceCapture(32, value => _terminal = (Xterm)value);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(33, "\r\n\r\n");

            builder.OpenComponent<LayoutFooter>(34);
            builder.AddAttribute(35, "Fixed", true);
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<Bar>(37);
                footer.AddAttribute(38, "Breakpoint", Blazorise.Breakpoint.Desktop);
                footer.AddAttribute(39, "Background", Background.Light);
                footer.AddAttribute(40, "ThemeContrast", ThemeContrast.Light);
                footer.AddAttribute(41, "ChildContent", (RenderFragment)(bar =>
                {
                    bar.OpenComponent<BarMenu>(42);
                    bar.AddAttribute(43, "ChildContent", (RenderFragment)(menu =>
                    {
                        menu.OpenComponent<BarStart>(44);
                        menu.AddAttribute(45, "ChildContent", (RenderFragment)(start =>
                        {
                            start.OpenComponent<BarItem>(46);
                            start.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<Button>(48);
                                item.AddAttribute(49, "Color", Color.Primary);
                                item.AddAttribute(50, "ChildContent", (RenderFragment)(button =>
                                {
                                    button.OpenComponent<Icon>(51);
                                    button.AddAttribute(52, "Name", "fa-clipboard");
                                    button.CloseComponent();
                                    button.AddMarkupContent(53, " Copy Clipboard\r\n                    ");
                                }));
                                item.CloseComponent();
                            }));
                            start.CloseComponent();
                            start.AddMarkupContent(54, "\r\n                ");
                            start.OpenComponent<BarItem>(55);
                            start.AddAttribute(56, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<Button>(57);
                                item.AddAttribute(58, "Color", Color.Danger);
                                item.AddAttribute(59, "ChildContent", (RenderFragment)(button =>
                                {
                                    button.OpenComponent<Icon>(60);
                                    button.AddAttribute(61, "Name", "fa-clipboard");
                                    button.CloseComponent();
                                    button.AddMarkupContent(62, " Clear\r\n                    ");
                                }));
                                item.CloseComponent();
                            }));
                            start.CloseComponent();
                        }));
                        menu.CloseComponent();
                        menu.AddMarkupContent(63, "\r\n            ");
                        menu.OpenComponent<BarEnd>(64);
                        menu.AddAttribute(65, "ChildContent", (RenderFragment)(end =>
                        {
                            end.OpenComponent<BarItem>(66);
                            end.AddAttribute(67, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<BarLink>(68);
                                item.AddAttribute(69, "To", "https://github.com/xtermjs/xterm.js");
                                item.AddAttribute(70, "ChildContent", (RenderFragment)(link =>
                                {
                                    link.AddContent(71, "xterm.js");
                                }));
                                item.CloseComponent();
                            }));
                            end.CloseComponent();
                        }));
                        menu.CloseComponent();
                    }));
                    bar.CloseComponent();
                }));
                footer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Receives every key the terminal reports and decides whether to edit the line buffer,
        /// complete, run, or ignore it. Each branch writes to the terminal only what it changed in
        /// _currentLine.
        /// </summary>
        private async System.Threading.Tasks.Task OnKeyPressAsync(KeyboardEventArgs keyPress)
        {
            switch(keyPress.Key)
            {
                case "Tab":
                    // Completion is computed at the cursor, which is always the end of the buffer
                    // because no cursor-movement keys are handled.
                    CommandCompletion tabResults = CommandCompletion.CompleteInput(_currentLine.ToString(), _currentLine.Length, null);
                    // Zero or several matches write nothing, so Tab does not cycle through
                    // candidates.
                    if(tabResults.CompletionMatches.Count == 1)
                    {
                        // Drops the part of the match that replaces text already typed and adds a
                        // trailing space. For "Get-ChildItem -Pa" the replaced text is "-Pa"
                        // (length 3), so the match "-Path" yields "th ". Math.Min keeps Substring
                        // in range when the match is shorter than the replaced text.
                        string completion = tabResults.CompletionMatches[0].CompletionText.Substring(Math.Min(tabResults.ReplacementLength, tabResults.CompletionMatches[0].CompletionText.Length)) + " ";
                        // Any result type besides a command or parameter name leaves the line
                        // unchanged.
                        switch(tabResults.CompletionMatches[0].ResultType)
                        {
                            case CompletionResultType.Command:
                                _currentLine.Append(completion);
                                await _terminal.Write(completion);
                                break;
                            case CompletionResultType.ParameterName:
                                _currentLine.Append(completion);
                                await _terminal.Write(completion);
                                break;
                        }
                    }
                    break;
                case "Enter":
                    if (_currentLine.Length > 0)
                    {
                        // The typed line is embedded in a script piped to Out-String with the
                        // terminal's column count, so objects are formatted into one string
                        // wrapped to fit the terminal width; results[0] is that string.
                        PSDataCollection<string> results = await PowerShellService.InvokeScriptAsync<PSObject, string>($"{_currentLine} | Out-String -Width {_terminal.NumberOfColumns}", null, null, null, true);
                        // With no result only the new prompt is written, and the buffer is
                        // cleared.
                        await _terminal.Write("\n" + (results.Count > 0 ? results[0] : "") + "\n> ");
                        _currentLine.Clear();
                    }
                    else
                    {
                        // An empty line runs nothing and just starts a new prompt.
                        await _terminal.Write("\n> ");
                    }
                    break;
                case "Backspace":
                    // The length check keeps Backspace from erasing the prompt once the buffer is
                    // empty.
                    if(_currentLine.Length > 0)
                    {
                        _currentLine.Remove(_currentLine.Length - 1, 1);
                        // Moves the cursor back, overwrites the character with a space, and moves
                        // back again, erasing it on screen.
                        await _terminal.Write("\b \b");
                    }
                    break;
                default:
                    // ToLower accepts both "c" and "C", so Ctrl+Shift+C also cancels. The line is
                    // discarded without being run.
                    if(keyPress.CtrlKey && keyPress.Key.ToLower() == "c")
                    {
                        _currentLine.Clear();
                        await _terminal.Write("^C\n> ");
                    }
                    // A non-printing key such as ArrowLeft or Escape has a name longer than one
                    // character and is not typed.
                    else if (!(keyPress.AltKey || keyPress.CtrlKey || keyPress.MetaKey) && keyPress.Key.Length == 1)
                    {
                        // Only single-character keys pressed without modifiers reach here, so each
                        // appended character is exactly what was echoed.
                        _currentLine.Append(keyPress.Key);
                        await _terminal.Write(keyPress.Key);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called by the terminal on each line feed; scrolls the view by one line to keep the
        /// newest output visible.
        /// </summary>
        private System.Threading.Tasks.Task OnLineFeed()
        {
            return _terminal.ScrollLines(1);
        }
    }
}
