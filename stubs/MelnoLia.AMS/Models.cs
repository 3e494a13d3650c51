// Stand-in for the platform's module contract (MelnoLia.AMS): only the members the storefront module uses.
using Microsoft.Extensions.Logging;

namespace MelnoLia.AMS.Models;

public class ModuleContext
{
    public ILoggerFactory LoggerFactory { get; set; } = default!;
}

public enum EndPointType
{
    Menu
}

public class ModuleEndPoint
{
    public string Text { get; set; } = "";
    public string Path { get; set; } = "";
    public string? Icon { get; set; }
    public EndPointType Type { get; set; }
    public bool Anonymous { get; set; }
    public int Order { get; set; }
    public bool VisibleInMenu { get; set; }
    public string? Tooltip { get; set; }
}

public class ModuleWidget
{
}
