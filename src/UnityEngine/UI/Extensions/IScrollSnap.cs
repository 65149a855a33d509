/*
 * Contract for paged scroll-snap controls: changing page, querying the current page, toggling lerp
 * and starting a screen change.
 */
namespace UnityEngine.UI.Extensions
{
    interface IScrollSnap
    {
        //Function to kick off the switching of pages from a button
        void ChangePage(int page);
        //A way for external objects using the Interface to control the Lerp
        void SetLerp(bool value);
        //The ability to check which page is current
        int CurrentPage();
        //Function to get value of startLerp
        void StartScreenChange();
    }
}
