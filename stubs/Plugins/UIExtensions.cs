/*
 * Stand-in for Unity UI Extensions' UILineRenderer (UnityEngine.UI.Extensions): a graphic that
 * holds the points of a polyline, relative to its rect or in pixels. Nothing is drawn.
 */
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];
        [SerializeField] bool relativeSize;

        public Vector2[] Points
        {
            get { return m_points; }
            set { m_points = value ?? new Vector2[0]; }
        }

        public bool RelativeSize
        {
            get { return relativeSize; }
            set { relativeSize = value; }
        }
    }
}
