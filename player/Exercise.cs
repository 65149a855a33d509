using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The MCT exercise with the device managers, the platform panel and the results.</summary>
        static void BuildExercise()
        {
            Ui.Canvas("Exercise");
        }
    }
}
