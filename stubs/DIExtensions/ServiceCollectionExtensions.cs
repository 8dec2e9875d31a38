// Replacement for the base library's registration helpers; no registry serves that library.
using Microsoft.Extensions.DependencyInjection;

namespace Sellerix.DIExtensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers every concrete class of T's assembly that implements T, scoped, under its interfaces.
    /// </summary>
    public static void RegisterAllByInterface<T>(this IServiceCollection services) =>
        services.Scan(scan => scan.FromAssemblyOf<T>()
            .AddClasses(classes => classes.AssignableTo<T>())
            .AsImplementedInterfaces()
            .WithScopedLifetime());
}
