/*
 * Contract for UI elements a selection box can pick, exposing final and provisional selection plus
 * the element's Transform.
 */
namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        //preselected is used to show how the selection box will affect the element as it is dragged over it, 
        //similar to how files are selected in the Windows file explorer / cursor.
        bool selected { get; set; }
        bool preSelected { get; set; }
        Transform transform { get; }
    }
}
