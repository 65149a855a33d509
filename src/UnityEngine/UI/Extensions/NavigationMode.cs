/*
 * Lists the two navigation options for UI extensions: Auto and Manual.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode
    {
        Auto,
        Manual,
    }
}
