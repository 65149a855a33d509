using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace LorreNix.PlatformPackage.UI
{
    /// <summary>
    /// Atom that shows the current MotionVR+ State and allow to retry if it is deconnected.
    /// </summary>
    public class Atom_MotionVRPlusState : MonoBehaviour
    {
        /// <summary>
        /// State that is active when the MotionVR+ is running and sending data.
        /// </summary>
        public GameObject Connected;

        /// <summary>
        /// State that is active when the MotionVR+ is Deconnected. It is not the same as searching.
        /// </summary>
        public GameObject Disconnected;

        /// <summary>
        /// State that is active when the MotionVR+ is searching for a new android phone.
        /// </summary>
        public GameObject Searching;

        /// <summary>
        /// State that is active when the MotionVR+ is initialized but not started.
        /// It means that this state will be active most of the time, until called connect.
        /// </summary>
        public GameObject Initialization;

        /// <summary>
        /// Button that allow to bring back the MotionVR+ in Searching state if it is deconnected after a time-out.
        /// </summary>
        public Button RetryButton;

        private void Start()
        {
            RetryButton.onClick = new Button.ButtonClickedEvent();
            RetryButton.onClick.AddListener(() => RestartResearch());
            Update();
        }

        void Update()
        {
            Connected.SetActive(MotionVRPlus_Manager.GetState() == State.Running);
            Searching.SetActive(MotionVRPlus_Manager.GetState() == State.Searching || MotionVRPlus_Manager.GetState() == State.ConnectionLost);
            Initialization.SetActive(MotionVRPlus_Manager.GetState() == State.Initialization);
            Disconnected.SetActive(!Connected.activeSelf && !Searching.activeSelf && !Initialization.activeSelf);
            RetryButton.gameObject.SetActive(MotionVRPlus_Manager.Instance.usage == Usage.Optionnal);
        }

        /// <summary>
        /// Changes state of MotionVR+ Manager from deconnected to Searching
        /// </summary>
        public void RestartResearch()
        {
            MotionVRPlus_Manager.RestartResearch();
        }
    }
}
