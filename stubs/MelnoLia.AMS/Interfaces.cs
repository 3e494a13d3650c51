// Stand-in for the platform's module contract (MelnoLia.AMS): only the members the storefront module uses.
using MelnoLia.AMS.Models;

namespace MelnoLia.AMS.Interfaces;

public interface IAppModule
{
    string Name { get; set; }
    Version Version { get; }
    bool Enabled { get; set; }
    string Description { get; }
    string Icon { get; set; }
    List<string> Dependencies { get; }
    List<ModuleEndPoint> EndPoints { get; }
    List<ModuleWidget> Widgets { get; }
    IModuleSearchProvider? SearchProvider { get; }
    IModuleTest? Tests { get; }
    Task InitializeAsync(ModuleContext context);
    Task DisposeAsync();
}

/// <summary>A module's search hook; the storefront offers none.</summary>
public interface IModuleSearchProvider
{
}

/// <summary>A module's self-tests; the storefront offers none.</summary>
public interface IModuleTest
{
}
