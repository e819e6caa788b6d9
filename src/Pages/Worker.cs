/*
 * A Blazor page that runs a PowerShell script inside a web worker and shows what happened in two
 * lists on the page. The render tree is built by hand: a header bar, then a text input bound to
 * the script, Run and dispose buttons, and lists of assemblies and output lines. On Run, the
 * worker and then the background service are created if they don't exist yet. The service is given
 * the assembly filenames found by walking references from three root types. The script then runs
 * remotely, and each step adds a timestamped line to the output. Dispose buttons and page disposal
 * release the service or worker, so the next Run creates them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Blazorise;
using BlazorWorker.BackgroundServiceFactory;
using BlazorWorker.Core;
using BlazorWorker.WorkerBackgroundService;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.PowerShell.Blazor.Wasm.Demo.Shared;
using Microsoft.PowerShell.Blazor.Wasm.Services;

namespace Microsoft.PowerShell.Blazor.Wasm.Demo.Pages
{
    [LayoutAttribute(typeof(MainLayout))]
    [Route("/Worker")]
    public class Worker : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Injected factory; OnClick uses it to create the worker the first time it is needed.
        /// </summary>
        [Inject]
        private IWorkerFactory workerFactory { get; set; }

        /// <summary>
        /// Returning null makes Blazor leave the disabled attribute out, which enables the button.
        /// Returning "disabled" renders the attribute and disables it.
        /// </summary>
        private string canDisposeWorker
        {
            get => worker == null ? "disabled" : null;
        }

        private string canDisposeService
        {
            get => backgroundService == null ? "disabled" : null;
        }

        private string RunDisabled
        {
            get => Running ? "disabled" : null;
        }

        /// <summary>
        /// Default script text; the input's onchange binder overwrites it.
        /// </summary>
        private string script = "Get-Command -Name Get-Module";
        private IWorker worker;
        private IWorkerBackgroundService<PowerShellService> backgroundService;
        /// <summary>
        /// Assembly names ending in ".dll", gathered by UpdateDependencyTree. They are passed to
        /// the worker as DependentAssemblyFilenames and also listed on the page.
        /// </summary>
        private List<string> assemblyList = new List<string>();
        private List<string> outputList = new List<string>();

        /// <summary>
        /// True while OnClick is in progress, so RunDisabled greys out the Run button and blocks a
        /// second concurrent run.
        /// </summary>
        private bool Running = false;

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can diff frames between renders.
        /// BuildHeader uses 3 to 19 and BuildContent uses 24 to 58, so the ranges never collide.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LayoutHeader>(0);
            builder.AddAttribute(1, "Fixed", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildHeader);
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\r\n\r\n");
            builder.OpenComponent<LayoutContent>(21);
            builder.AddAttribute(22, "Padding", Padding.Is4.OnX);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildContent);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Bar>(3);
            builder.AddAttribute(4, "Breakpoint", Breakpoint.Desktop);
            builder.AddAttribute(5, "Background", Background.Light);
            builder.AddAttribute(6, "ThemeContrast", ThemeContrast.Light);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(barBuilder =>
            {
                barBuilder.OpenComponent<BarBrand>(8);
                barBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(brandBuilder =>
                {
                    brandBuilder.OpenComponent<BarItem>(10);
                    brandBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<BarLink>(12);
                        itemBuilder.AddAttribute(13, "To", "");
                        itemBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(linkBuilder =>
                        {
                            linkBuilder.OpenComponent<BarIcon>(15);
                            linkBuilder.AddAttribute(16, "IconName", IconName.Code);
                            linkBuilder.CloseComponent();
                            linkBuilder.AddMarkupContent(17, "\r\n                    Worker\r\n                ");
                        }));
                        itemBuilder.CloseComponent();
                    }));
                    brandBuilder.CloseComponent();
                }));
                barBuilder.CloseComponent();
                barBuilder.AddMarkupContent(18, "\r\n        ");
                barBuilder.OpenComponent<BarToggler>(19);
                barBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(24, "input");
            builder.AddAttribute(25, "type", "text");
            builder.AddAttribute(26, "placeholder", "scriptblock");
            builder.AddAttribute(27, "value", BindConverter.FormatValue(script));
            // The binder writes the edited text back into script when the input changes.
            // SetUpdatesAttributeName marks "value" as the attribute that this handler keeps in
            // sync.
            builder.AddAttribute(28, "onchange", EventCallback.Factory.CreateBinder(this, value => script = value, script));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n    <br>\r\n    ");

            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "disabled", RunDisabled);
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddAttribute(33, "class", "btn btn-primary");
            builder.AddContent(34, "Run");
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n    ");

            builder.OpenElement(36, "button");
            builder.AddAttribute(37, "disabled", canDisposeService);
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDisposeService));
            builder.AddAttribute(39, "class", "btn btn-secondary");
            builder.AddContent(40, "Dispose Service");
            builder.CloseElement();
            builder.AddMarkupContent(41, "&nbsp;&nbsp;\r\n    ");

            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "disabled", canDisposeWorker);
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDisposeWorker));
            builder.AddAttribute(45, "class", "btn btn-secondary");
            builder.AddContent(46, "Dispose Worker");
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n    <br>\r\n    <br>\r\n\r\n    ");

            builder.AddMarkupContent(48, "<strong>Assemblies:</strong>\r\n    <hr>\r\n    ");
            builder.OpenElement(49, "ul");
            if (assemblyList != null)
            {
                foreach (var item in assemblyList)
                {
                    // Every list item reuses the same sequence numbers and has no key, so the diff
                    // matches items by position.
                    builder.OpenElement(50, "li");
                    builder.OpenElement(51, "span");
                    builder.AddContent(52, item);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n\r\n    <br>\r\n    <br>\r\n\r\n    ");

            builder.AddMarkupContent(54, "<strong>Output:</strong>\r\n    <hr>\r\n    ");
            builder.OpenElement(55, "ul");
            if (outputList != null)
            {
                foreach (var item in outputList)
                {
                    builder.OpenElement(56, "li");
                    builder.OpenElement(57, "span");
                    builder.AddContent(58, item);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Intermediate StateHasChanged calls push progress lines to the screen before the long
        /// awaits finish. The finally block clears Running even when creation or the script throws.
        /// </summary>
        public async Task OnClick(EventArgs e)
        {
            Running = true;

            var NL = Environment.NewLine;

            try
            {
                // The worker is kept across clicks and only recreated after OnDisposeWorker sets
                // it back to null.
                if (worker == null)
                    worker = await workerFactory.CreateAsync();

                var stopwatch = new Stopwatch();
                if (backgroundService == null)
                {
                    outputList.Add($"{NL}{LogDate()} Creating background service...");
                    StateHasChanged();

                    // The dependency walk has to finish before CreateBackgroundServiceAsync,
                    // because ToArray takes a snapshot of assemblyList into the options at that
                    // moment.
                    UpdateDependencyTree(new[] { typeof(System.Management.Automation.PowerShell), typeof(ConsoleShell), typeof(PowerShellService)});
                    StateHasChanged();


                    stopwatch.Start();
                    backgroundService = await worker.CreateBackgroundServiceAsync<PowerShellService>(new WorkerInitOptions
                        {
                            DependentAssemblyFilenames = assemblyList.ToArray()
                        });
                    stopwatch.Stop();
                    outputList.Add($"{NL}{LogDate()} Background service created in {stopwatch.ElapsedMilliseconds}ms");
                    StateHasChanged();
                }

                // Copying to a local keeps the lambda from capturing the component. It also fixes
                // the text for both log lines, even if the input changes during the await.
                var localScript = this.script;
                outputList.Add($"{NL}{LogDate()} Calling InvokeScript({localScript})...");
                var result = await backgroundService.RunAsync(x => x.InvokeScriptAsync(localScript));
                outputList.Add($"{NL}{LogDate()} InvokeScript({localScript}) = {NL}{result}");
                StateHasChanged();
            }
            catch (Exception exc)
            {
                // The entry holds exc.ToString() followed by the chain of messages built by
                // GetExceptionMessages.
                outputList.Add($"{NL}Error = {NL}{exc} {NL}InnerException = {NL}{GetExceptionMessages(exc)}");
            }
            finally
            {
                Running = false;
            }
        }

        /// <summary>
        /// Each type contributes its containing assembly as a root for the reference walk.
        /// </summary>
        void UpdateDependencyTree(IList<Type> types)
        {
            foreach (var type in types)
                UpdateDependencyTree(type.Assembly);
        }

        /// <summary>
        /// Depth-first walk keyed by "&lt;name&gt;.dll". The Contains check runs before recursion,
        /// which stops both duplicates and reference cycles. For example, if A references B and C,
        /// and B references C, the list becomes A.dll, B.dll, C.dll.
        /// </summary>
        void UpdateDependencyTree(System.Reflection.Assembly assembly)
        {
            var assemblyName = assembly.GetName().Name + ".dll";
            if (!assemblyList.Contains(assemblyName))
            {
                assemblyList.Add(assemblyName);
                foreach (var referencedAssembly in assembly.GetReferencedAssemblies())
                {
                    UpdateDependencyTree(System.Reflection.Assembly.Load(referencedAssembly));
                }
            }
        }

        /// <summary>
        /// With the default empty msgs the result starts with e.Message. Each inner exception then
        /// adds "\r\nInnerException: " and its own message, recursively. For example, outer "X"
        /// wrapping inner "Y" gives "X\r\nInnerException: Y". A null exception gives an empty
        /// string.
        /// </summary>
        static string GetExceptionMessages(Exception e, string msgs = "")
        {
            if (e == null)
                return string.Empty;
            if (msgs == "")
                msgs = e.Message;
            if (e.InnerException != null)
                msgs += "\r\nInnerException: " + GetExceptionMessages(e.InnerException, "");
            return msgs;
        }

        public async Task OnDisposeService()
        {
            // Only the service is released; the worker stays, and the next Run builds a fresh
            // service inside it.
            await backgroundService.DisposeAsync();
            backgroundService = null;
        }

        public async Task OnDisposeWorker()
        {
            await worker.DisposeAsync();
            worker = null;
            // The service lives inside the worker, so its reference is cleared along with the
            // worker. The next Run then recreates both.
            backgroundService = null;
        }

        /// <summary>
        /// Leaving the page disposes the worker, and with it the service running inside it.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Guard so that leaving the page without ever running does nothing.
            if (worker != null)
                await OnDisposeWorker();
        }

        private string LogDate()
        {
            // 24-hour local time with milliseconds after a colon, for example 14:05:09:123.
            return System.DateTime.Now.ToString("HH:mm:ss:fff");
        }
    }
}
