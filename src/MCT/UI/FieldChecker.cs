/*
 * Base for input validators: subclasses supply Correct and raise CorrectChanged with the new
 * value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MCT.UI
{
    public abstract class FieldChecker : MonoBehaviour
    {
        [System.NonSerialized]
        public UnityEventBool CorrectChanged = new UnityEventBool();

        public class UnityEventBool : UnityEvent<bool> { }
        public abstract bool Correct { get; }
    }
}
