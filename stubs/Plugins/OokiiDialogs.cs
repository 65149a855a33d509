/*
 * Stand-in for Ookii.Dialogs: the project imports the namespace but calls nothing from it.
 */
namespace Ookii.Dialogs
{
    internal static class NamespaceMarker { }
}
