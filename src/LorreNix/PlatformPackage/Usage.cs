/*
 * Three usage levels for a platform component; Disabled = 0 is the default.
 */
namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Enum defining usage level (no use, optionnal, required) for platform components 
    /// </summary>
    public enum Usage
    {
        Disabled = 0,
        Optionnal = 1,
        Needed = 2
    }
}
