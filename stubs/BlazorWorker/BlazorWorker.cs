// Stand-in for the Tewr.BlazorWorker package, which the registry does not serve. It holds only the
// members this app calls. A worker here runs in the page's own .NET runtime, on the page's thread,
// instead of in a Web Worker: a service is an instance created in the page and its calls are made
// directly rather than serialized to another runtime.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using BlazorWorker.WorkerBackgroundService;
using Microsoft.Extensions.DependencyInjection;

namespace BlazorWorker.Core
{
    public class WorkerInitOptions
    {
        /// <summary>
        /// File names of the assemblies the worker loads before it creates a service, e.g.
        /// "System.Management.Automation.dll".
        /// </summary>
        public string[] DependentAssemblyFilenames { get; set; } = Array.Empty<string>();
    }

    public interface IWorker : IAsyncDisposable
    {
        /// <summary>
        /// Services created in this worker; disposing the worker disposes them.
        /// </summary>
        ICollection<IAsyncDisposable> Services { get; }
    }

    public interface IWorkerFactory
    {
        Task<IWorker> CreateAsync();
    }

    internal class Worker : IWorker
    {
        public ICollection<IAsyncDisposable> Services { get; } = new List<IAsyncDisposable>();

        public async ValueTask DisposeAsync()
        {
            foreach (IAsyncDisposable service in new List<IAsyncDisposable>(Services))
            {
                await service.DisposeAsync();
            }
        }
    }

    internal class WorkerFactory : IWorkerFactory
    {
        public Task<IWorker> CreateAsync() => Task.FromResult<IWorker>(new Worker());
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddWorkerFactory(this IServiceCollection services) => services.AddTransient<IWorkerFactory, WorkerFactory>();
    }
}

namespace BlazorWorker.WorkerBackgroundService
{
    public interface IWorkerBackgroundService<T> : IAsyncDisposable where T : class
    {
        /// <summary>
        /// Evaluates the expression against the service instance and returns its result.
        /// </summary>
        Task<TResult> RunAsync<TResult>(Expression<Func<T, Task<TResult>>> function);
    }

    internal class WorkerBackgroundService<T> : IWorkerBackgroundService<T> where T : class
    {
        private readonly Core.IWorker worker;
        private T instance;

        public WorkerBackgroundService(Core.IWorker worker, T instance)
        {
            this.worker = worker;
            this.instance = instance;
            worker.Services.Add(this);
        }

        public async Task<TResult> RunAsync<TResult>(Expression<Func<T, Task<TResult>>> function)
        {
            ObjectDisposedException.ThrowIf(instance == null, this);
            return await function.Compile()(instance);
        }

        public async ValueTask DisposeAsync()
        {
            if (instance is IAsyncDisposable asyncDisposable)
            {
                await asyncDisposable.DisposeAsync();
            }
            (instance as IDisposable)?.Dispose();
            instance = null;
            worker.Services.Remove(this);
        }
    }
}

namespace BlazorWorker.BackgroundServiceFactory
{
    public static class WorkerBackgroundServiceExtensions
    {
        /// <summary>
        /// Loads the dependent assemblies and creates the service with its parameterless
        /// constructor, as a worker does: services of the page's dependency injection are not
        /// used.
        /// </summary>
        public static Task<IWorkerBackgroundService<T>> CreateBackgroundServiceAsync<T>(this Core.IWorker worker, Core.WorkerInitOptions options) where T : class, new()
        {
            foreach (string fileName in options.DependentAssemblyFilenames)
            {
                Assembly.Load(Path.GetFileNameWithoutExtension(fileName));
            }
            return Task.FromResult<IWorkerBackgroundService<T>>(new WorkerBackgroundService<T>(worker, new T()));
        }
    }
}
