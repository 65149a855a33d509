/*
 * Names two autocomplete search strategies: array sorting or Linq queries.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType
    {
        ArraySort,
        Linq,
    }
}
