namespace Solvira
{
    /// <summary>
    /// The same logger as <see cref="LorreNix.Console"/> under the name the MotionVR+ files use.
    /// </summary>
    public class Console : LorreNix.Console
    {
        protected Console() { }
    }
}
