/*
 * Registers a runtime license owner for the Eremex Avalonia controls as a module initializer,
 * before other code in the module runs.
 */
using Eremex.AvaloniaUI.Controls.License;
using System.Runtime.CompilerServices;
namespace SyvaRa;
public class LicenseProvider
{
    [ModuleInitializer]
    public static void RegisterLicense()
    {
        ControlsLicenseManager.SetRuntimeLicenseOwner(new LicenseProvider(),
        "Example Licensee",
        "",
        "LICENSE-KEY-PLACEHOLDER",
        "");
    }
}
