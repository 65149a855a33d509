/*
 * Holds the scene references for one test condition: a progress bar shared by its three trials,
 * the ordered trial status changers, the left and right COP objects, and the two line renderer
 * links. Other code reads them through getter-only properties, and nothing here changes them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MCT.UI
{
    public class Condition : MonoBehaviour
    {
        [Tooltip("The progress bar of the trial (reused for the 3 trials)")]
        [SerializeField]
        private ProgressBar _progressBar;

        [Tooltip("The 3 status changers of the trials (ordered).")]
        [SerializeField]
        private List<StatusChanger> _statusChangers;

        [Tooltip("The left COP to be represented when the trial is currently running.")]
        [SerializeField]
        private GameObject _COPLeft;

        [Tooltip("The right COP to be represented when the trial is currently running.")]
        [SerializeField]
        private GameObject _COPRight;

        [Tooltip("The component serving as a link to the left line renderer.")]
        [SerializeField]
        private UILineRendererDrawerLink _UILineRendererDrawerLinkLeft;

        [Tooltip("The component serving as a link to the right line renderer.")]
        [SerializeField]
        private UILineRendererDrawerLink _UILineRendererDrawerLinkRight;

        public ProgressBar ProgressBar { get { return _progressBar; } }

        /// <summary>
        /// Returns the serialized list itself, so changes made through it affect this component.
        /// </summary>
        public List<StatusChanger> StatusChangers { get { return _statusChangers; } }

        public GameObject COPLeft { get { return _COPLeft; } }

        public GameObject COPRight { get { return _COPRight; } }

        public UILineRendererDrawerLink UILineRendererDrawerLinkLeft { get { return _UILineRendererDrawerLinkLeft; } }

        public UILineRendererDrawerLink UILineRendererDrawerLinkRight { get { return _UILineRendererDrawerLinkRight; } }

        /// <summary>
        /// Builds a new two-element array on each call, with left at index 0 and right at index 1.
        /// </summary>
        public UILineRendererDrawerLink[] UILineRendererDrawerLinks
        { get { return new UILineRendererDrawerLink[] { _UILineRendererDrawerLinkLeft, _UILineRendererDrawerLinkRight }; } }
    }
}
