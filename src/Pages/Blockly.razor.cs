/*
 * A Blazor page hosts a Blockly block editor, and its header buttons run the diagram, show it as
 * XML, or show it as C# text. The first render captures three element references: the editor div,
 * a hidden toolbox definition and a hidden start program. OnAfterRenderAsync passes them to the
 * JavaScript side, which builds the workspace. Every button handler then pulls the current diagram
 * as XML through JS interop and parses it with IronBlock. Run evaluates the parsed blocks and
 * collects printed text into Output. GetCode turns the parsed blocks into a normalized C# syntax
 * tree and wraps it in a Roslyn script. The two view flags choose which modal the render tree
 * draws.
 */
using Blazorise;
using IronBlock;
using IronBlock.Blocks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    /// <summary>
    /// Routable page under the main layout, with a render tree written by hand in BuildRenderTree.
    /// </summary>
    [Route("/Blockly")]
    [Layout(typeof(MainLayout))]
    public class Blockly : ComponentBase
    {
        /// <summary>
        /// The IconName is cast from a raw number instead of a named member, and it is passed
        /// unchanged to the BarIcon in the brand link.
        /// </summary>
        private const IconName BlocklyIcon = (IconName)146;

        /// <summary>
        /// Supplied by dependency injection, and used for every call into the Blockly JavaScript
        /// functions.
        /// </summary>
        [Inject] IJSRuntime jsRuntime { get; set; }
        /// <summary>
        /// Used only by GenerateScript to download framework assemblies by relative path.
        /// </summary>
        [Inject] HttpClient httpClient { get; set; }
        /// <summary>
        /// Holds the last diagram XML fetched from the browser; GetXML and GetCode both overwrite
        /// it, and the XML modal displays it.
        /// </summary>
        private string XMLText = "";
        private string CodeText = "";
        /// <summary>
        /// Newline-joined printed lines from the last Run, rendered inside the pre element.
        /// </summary>
        private string Output = "";
        /// <summary>
        /// Filled in by the element reference captures during rendering, so these are usable only
        /// after the first render has completed.
        /// </summary>
        private ElementReference blocklyDiv;
        private ElementReference toolbox;
        private ElementReference startBlocks;
        /// <summary>
        /// At most one of these flags is true after any handler runs, because each handler sets
        /// both, so at most one modal is drawn at a time.
        /// </summary>
        private bool ViewXML = false;
        private bool ViewCode = false;

        /// <summary>
        /// Sequence numbers are fixed constants tied to source position, which Blazor uses to match
        /// frames between renders; each must stay unique and keep its place, even inside
        /// conditional branches.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Bar>(3);
                header.AddAttribute(4, "Breakpoint", Breakpoint.Desktop);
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
                            // An empty To value makes the brand link point at the app's base path.
                            item.AddAttribute(13, "To", "");
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                            {
                                link.OpenComponent<BarIcon>(15);
                                link.AddAttribute(16, "IconName", BlocklyIcon);
                                link.CloseComponent();
                                link.AddMarkupContent(17, "\r\n                    Blockly\r\n                ");
                            }));
                            item.CloseComponent();
                        }));
                        brand.CloseComponent();
                    }));
                    bar.CloseComponent();
                    bar.AddMarkupContent(18, "\r\n        ");
                    bar.OpenComponent<BarItem>(19);
                    bar.AddAttribute(20, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenElement(21, "button");
                        buttons.AddAttribute(22, "class", "btn btn-primary");
                        // The Run button reuses the ViewCode flag for its disabled state, so it is
                        // disabled while the code modal is open.
                        buttons.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Run));
                        buttons.AddAttribute(24, "disabled", ViewCode);
                        buttons.AddContent(25, "Run");
                        buttons.CloseElement();
                        buttons.AddMarkupContent(26, "\r\n            ");
                        buttons.OpenElement(27, "button");
                        buttons.AddAttribute(28, "class", "btn btn-primary");
                        // A component-bound EventCallback re-renders the page after the handler
                        // finishes, and that render is how the modal becomes visible.
                        buttons.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetXML));
                        buttons.AddAttribute(30, "disabled", ViewXML);
                        buttons.AddContent(31, "View XML");
                        buttons.CloseElement();
                        buttons.AddMarkupContent(32, "\r\n            ");
                        buttons.OpenElement(33, "button");
                        buttons.AddAttribute(34, "class", "btn btn-primary");
                        buttons.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetCode));
                        buttons.AddAttribute(36, "disabled", ViewCode);
                        buttons.AddContent(37, "View C# Code");
                        buttons.CloseElement();
                    }));
                    bar.CloseComponent();
                    bar.AddMarkupContent(38, "\r\n        ");
                    // BarToggler is placed after the items it collapses on narrow screens, below
                    // the Desktop breakpoint set above.
                    bar.OpenComponent<BarToggler>(39);
                    bar.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(40, "\r\n\r\n");
            builder.OpenComponent<LayoutContent>(41);
            builder.AddAttribute(42, "Padding", Padding.Is4.OnX);
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(44, "div");
                content.AddAttribute(45, "style", "display: inline-block; height: 300px; width: 100%");
                // Fixed-height container where the JavaScript side draws the workspace; its
                // reference exists only after this frame is rendered.
                content.AddElementReferenceCapture(46, value => blocklyDiv = value);
                content.CloseElement();
                content.AddMarkupContent(47, "\r\n    ");
                content.AddMarkupContent(48, "<h3>Output: </h3>\r\n    ");
                content.OpenElement(49, "pre");
                // AddContent renders Output as encoded text, so printed strings cannot inject
                // markup.
                content.AddContent(50, Output);
                content.CloseElement();
                // Modal drawn inline with display:block instead of through a script-driven dialog;
                // it exists only while ViewXML is true.
                if (ViewXML)
                {
                    content.OpenElement(51, "div");
                    content.AddAttribute(52, "class", "modal");
                    content.AddAttribute(53, "tabindex", "-1");
                    content.AddAttribute(54, "style", "display:block;background-color:gainsboro");
                    content.AddAttribute(55, "role", "dialog");
                    content.OpenElement(56, "div");
                    content.AddAttribute(57, "class", "modal-dialog");
                    content.OpenElement(58, "div");
                    content.AddAttribute(59, "class", "modal-content");
                    content.OpenElement(60, "div");
                    content.AddAttribute(61, "class", "modal-header");
                    content.AddMarkupContent(62, "<h3 class=\"modal-title\">View XML</h3>\r\n                        \r\n                        ");
                    content.OpenElement(63, "button");
                    content.AddAttribute(64, "type", "button");
                    content.AddAttribute(65, "class", "close");
                    content.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopup));
                    content.AddMarkupContent(67, "<span aria-hidden=\"true\">X</span>");
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(68, "\r\n                    ");
                    content.OpenElement(69, "div");
                    content.AddAttribute(70, "class", "modal-body");
                    content.OpenElement(71, "textarea");
                    // A disabled textarea keeps the XML read-only while still allowing long
                    // content to scroll.
                    content.AddAttribute(72, "disabled", "disabled");
                    content.AddAttribute(73, "style", "display: inline-block; height: 480px; width: 100%;");
                    content.AddContent(74, XMLText);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
                // Same modal structure as the XML view, with its own sequence numbers, and showing
                // CodeText.
                if (ViewCode)
                {
                    content.OpenElement(75, "div");
                    content.AddAttribute(76, "class", "modal");
                    content.AddAttribute(77, "tabindex", "-1");
                    content.AddAttribute(78, "style", "display:block;background-color:gainsboro");
                    content.AddAttribute(79, "role", "dialog");
                    content.OpenElement(80, "div");
                    content.AddAttribute(81, "class", "modal-dialog");
                    content.OpenElement(82, "div");
                    content.AddAttribute(83, "class", "modal-content");
                    content.OpenElement(84, "div");
                    content.AddAttribute(85, "class", "modal-header");
                    content.AddMarkupContent(86, "<h3 class=\"modal-title\">View Code</h3>\r\n                        \r\n                        ");
                    content.OpenElement(87, "button");
                    content.AddAttribute(88, "type", "button");
                    content.AddAttribute(89, "class", "close");
                    content.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopup));
                    content.AddMarkupContent(91, "<span aria-hidden=\"true\">X</span>");
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(92, "\r\n                    ");
                    content.OpenElement(93, "div");
                    content.AddAttribute(94, "class", "modal-body");
                    content.OpenElement(95, "textarea");
                    content.AddAttribute(96, "disabled", "disabled");
                    content.AddAttribute(97, "style", "display: inline-block; height: 480px; width: 100%;");
                    content.AddContent(98, CodeText);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
                // Hidden toolbox definition handed to the JavaScript side by reference; the
                // %{BKY_...} colours are Blockly message references that Blockly resolves itself.
                content.OpenElement(99, "xml");
                content.AddAttribute(100, "xmlns", "https://developers.google.com/blockly/xml");
                content.AddAttribute(101, "style", "display: none");
                content.AddElementReferenceCapture(102, value => toolbox = value);
                content.AddMarkupContent(103, "<category name=\"Logic\" colour=\"%{BKY_LOGIC_HUE}\"><block type=\"controls_if\"></block>\r\n            <block type=\"logic_compare\"></block>\r\n            <block type=\"logic_operation\"></block>\r\n            <block type=\"logic_negate\"></block>\r\n            <block type=\"logic_boolean\"></block></category>\r\n        ");
                // The repeat block comes with a number block preset to 10 attached to TIMES, so it
                // is usable as soon as it is dragged out.
                content.AddMarkupContent(104, "<category name=\"Loops\" colour=\"%{BKY_LOOPS_HUE}\"><block type=\"controls_repeat_ext\"><value name=\"TIMES\"><block type=\"math_number\"><field name=\"NUM\">10</field></block></value></block>\r\n            <block type=\"controls_whileUntil\"></block></category>\r\n        ");
                content.AddMarkupContent(105, "<category name=\"Math\" colour=\"%{BKY_MATH_HUE}\"><block type=\"math_number\"><field name=\"NUM\">123</field></block>\r\n            <block type=\"math_arithmetic\"></block>\r\n            <block type=\"math_single\"></block></category>\r\n        ");
                content.AddMarkupContent(106, "<category name=\"Text\" colour=\"%{BKY_TEXTS_HUE}\"><block type=\"text\"></block>\r\n            <block type=\"text_length\"></block>\r\n            <block type=\"text_print\"></block>\r\n            <block type=\"text_prompt_ext\"><value name=\"TEXT\"><block type=\"text\"></block></value></block></category>\r\n        <sep></sep>\r\n        <category name=\"Variables\" custom=\"VARIABLE\" colour=\"%{BKY_VARIABLES_HUE}\"></category>\r\n        <category name=\"Functions\" custom=\"PROCEDURE\" colour=\"%{BKY_PROCEDURES_HUE}\"></category>");
                content.CloseElement();
                content.AddMarkupContent(107, "\r\n\r\n    ");
                content.OpenElement(108, "xml");
                content.AddAttribute(109, "xmlns", "https://developers.google.com/blockly/xml");
                content.AddAttribute(110, "style", "display: none");
                // Hidden start program loaded into the new workspace.
                content.AddElementReferenceCapture(111, value => startBlocks = value);
                content.AddMarkupContent(112, "<variables><variable id=\"~kJbZ`y-lliSTC6sw2A6\">n</variable></variables>\r\n        ");
                // Sets n to 1, then repeats 4 times: print n, then set n to n + 1. Run therefore
                // yields four lines, one per pass, with n going 1, 2, 3, 4.
                content.AddMarkupContent(113, "<block type=\"variables_set\" id=\"set_n_initial\" inline=\"true\" x=\"20\" y=\"20\"><field name=\"VAR\" id=\"~kJbZ`y-lliSTC6sw2A6\">n</field>\r\n            <value name=\"VALUE\"><block type=\"math_number\" id=\"_kK+DXHB*8,OLm{4-jOe\"><field name=\"NUM\">1</field></block></value>\r\n            <next><block type=\"controls_repeat_ext\" id=\"repeat\" inline=\"true\"><value name=\"TIMES\"><block type=\"math_number\" id=\"K3^#nAy~lxtrhUl#2T{B\"><field name=\"NUM\">4</field></block></value>\r\n                    <statement name=\"DO\"><block type=\"text_print\" id=\"-KXHAx](KV-qmA[_}~uq\"><value name=\"TEXT\"><block type=\"variables_get\" id=\"x`fF-ca~6ZmjAE1](tt)\"><field name=\"VAR\" id=\"~kJbZ`y-lliSTC6sw2A6\">n</field></block></value>\r\n                            <next><block type=\"variables_set\" id=\"/]^d{RkBSg7196Fgeng|\"><field name=\"VAR\" id=\"~kJbZ`y-lliSTC6sw2A6\">n</field>\r\n                                    <value name=\"VALUE\"><block type=\"math_arithmetic\" id=\"O`Yn9;s/8q^$T0R-BZA4\"><field name=\"OP\">ADD</field>\r\n                                            <value name=\"A\"><block type=\"variables_get\" id=\"~b9dR+EbL-mXJxcU*(`=\"><field name=\"VAR\" id=\"~kJbZ`y-lliSTC6sw2A6\">n</field></block></value>\r\n                                            <value name=\"B\"><block type=\"math_number\" id><field name=\"NUM\">1</field></block></value></block></value></block></next></block></statement></block></next></block>");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Element references are empty until the first render, so the workspace can only be
        /// created here; the firstRender guard keeps later re-renders from creating it again.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if(firstRender)
            {
                await DemoWorkspace(jsRuntime, this.blocklyDiv, this.toolbox, this.startBlocks);
            }
        }
        /// <summary>
        /// Clears both flags so the next render omits both modals.
        /// </summary>
        private void ClosePopup()
        {
            ViewXML = false;
            ViewCode = false;
        }
        /// <summary>
        /// The flags are set before the await, so the modal can render with the previous XMLText
        /// until the interop call returns and a second render fills it in.
        /// </summary>
        private async Task GetXML()
        {
            ViewXML = true;
            ViewCode = false;
            XMLText = await GetXML(jsRuntime);
        }
        /// <summary>
        /// CodeText is cleared first so that the modal, shown while the awaits run, does not show
        /// the code from an earlier view.
        /// </summary>
        private async Task GetCode()
        {
            ViewXML = false;
            ViewCode = true;
            CodeText = "";
            XMLText = await GetXML(jsRuntime);
            // A fresh parser with the standard blocks is built on every call; unlike Run, it has
            // no custom print block, because nothing is evaluated here.
            var parser = new Parser().AddStandardBlocks();
            var block = parser.Parse(XMLText);
            // Generate turns the parsed blocks into a Roslyn syntax tree instead of running them.
            var syntaxTree = block.Generate();
            // NormalizeWhitespace re-formats the tree with four-space indentation, and
            // ToFullString returns the source text including trivia.
            var code = syntaxTree.NormalizeWhitespace("    ").ToFullString();
            // The script is built from this same string, so script.Code shows the generated text;
            // the script itself is never compiled or run here.
            var script = await GenerateScript(code);
            CodeText = script.Code;
        }
        // Run the code of the Blockly diagram and output the results
        private async Task Run()
        {
            // Output is reset first so that a failing parse or evaluation leaves the output empty
            // instead of showing the previous run.
            Output = "";
            var xml = await GetXML(jsRuntime);
            // Created per run, so the printed lines start empty each time.
            CustomPrintBlock printBlock = new CustomPrintBlock();
            // AddBlock replaces the standard text_print handler with the collecting block, and
            // this must happen before Parse so that parsed print blocks use it.
            var parser = new Parser().AddStandardBlocks().AddBlock("text_print", printBlock);
            var block = parser.Parse(xml);
            // Evaluation runs synchronously on the UI thread, so a long or endless loop in the
            // diagram blocks the page.
            block.Evaluate();
            // Each print call becomes one line; with the start program this gives four lines.
            Output = string.Join('\n', printBlock.Text);
        }
        /// <summary>
        /// Passes the three captured elements to the JavaScript createDemoWorkspace function, which
        /// must be loaded on the page before the first render finishes.
        /// </summary>
        internal static ValueTask<object> DemoWorkspace(
            IJSRuntime jsRuntime,
            ElementReference blocklyDiv,
            ElementReference toolbox,
            ElementReference startBlocks)
        {
            return jsRuntime.InvokeAsync<object>(
            "BlocklyFunctions.createDemoWorkspace",
            blocklyDiv, toolbox, startBlocks);
        }
        /// <summary>
        /// Asks the JavaScript side to serialize the current workspace, and returns it as the XML
        /// string that Parser.Parse expects.
        /// </summary>
        internal static ValueTask<string> GetXML(
            IJSRuntime jsRuntime)
        {
            return jsRuntime.InvokeAsync<string>(
            "BlocklyFunctions.getXML");
        }
        /// <summary>
        /// Print block that records text instead of writing it anywhere, so Run can show prints in
        /// the page.
        /// </summary>
        internal class CustomPrintBlock : IBlock
        {
            /// <summary>
            /// One entry per evaluated print, in evaluation order.
            /// </summary>
            public List<string> Text { get; set; } = new List<string>();
            public override object Evaluate(Context context)
            {
                // Evaluates the input named TEXT, if one exists; a missing input or a null result
                // is recorded as an empty string, and any other value through ToString.
                Text.Add((Values.FirstOrDefault(x => x.Name == "TEXT")?.Evaluate(context) ?? "").ToString());
                // Delegating to the base keeps the normal block flow, which includes moving on to
                // the next block in the chain.
                return base.Evaluate(context);
            }
        }
        /// <summary>
        /// Returns the script's compile diagnostics, and turns a compilation error exception into
        /// its diagnostics so that callers always get a sequence back.
        /// </summary>
        public static IEnumerable<Diagnostic> Compile(Script<object> script)
        {
            // A null script yields no diagnostics instead of throwing.
            if (script == default) return Enumerable.Empty<Diagnostic>();

            try
            {
                return script.Compile();
            }
            catch (CompilationErrorException ce)
            {
                return ce.Diagnostics;
            }
        }
        /// <summary>
        /// Builds a script from code, with a few default namespace imports and two framework
        /// assemblies added as metadata references.
        /// </summary>
        public async Task<Script<object>> GenerateScript(string code)
        {
            var imports = new List<string> { "System", "System.Linq", "System.Math" };
            // Assembly names without extension; each is downloaded from the app's _framework
            // folder.
            var dlls = new List<string> { "System.Linq.Expressions", "Microsoft.CSharp" };
            var references = new List<PortableExecutableReference>();
            foreach (var dll in dlls)
            {
                // Each assembly is first copied into memory, so the reference is built from a
                // seekable stream.
                using (MemoryStream memstream = new())
                {
                    using (var stream = await httpClient.GetStreamAsync($"_framework/{dll}.dll"))
                    {
                        await stream.CopyToAsync(memstream);
                        // After CopyToAsync the position is at the end, so it is rewound; without
                        // this, CreateFromStream would start reading at the end.
                        memstream.Seek(0, SeekOrigin.Begin);
                    }
                    references.Add(MetadataReference.CreateFromStream(memstream));
                }
            }
            // The downloaded references are added on top of ScriptOptions.Default.
            var options = ScriptOptions.Default.WithImports(imports).AddReferences(references);
            return CSharpScript.Create(code, options);
        }
    }
}
