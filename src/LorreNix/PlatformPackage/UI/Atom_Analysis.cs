/*
 * Connects the start and stop buttons to Analysis_Manager recording and each frame shows whichever
 * button fits the current state, plus a blinking indicator while recording.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace LorreNix.PlatformPackage.UI
{
    public class Atom_Analysis : MonoBehaviour
    {

        public Button StartButton, StopButton;
        public GameObject RecordingFeedback;
        private void Start()
        {
            // A fresh event drops any Inspector listeners, so each button only starts or stops
            // recording.
            StartButton.onClick = new Button.ButtonClickedEvent();
            StartButton.onClick.AddListener(()=> StartRecording());

            StopButton.onClick = new Button.ButtonClickedEvent();
            StopButton.onClick.AddListener(() => StopRecording());

            Update();
        }

        void Update()
        {
            StartButton.gameObject.SetActive(Analysis_Manager.GetState() != Analysis_Manager.State.Recording);
            StopButton.gameObject.SetActive(Analysis_Manager.GetState() == Analysis_Manager.State.Recording);
            // Depends on StopButton being set just above. With Time.time % 2 it shows 1.5 s out of
            // every 2; at t=3.7, 1.7 > 0.5 so it is visible.
            RecordingFeedback.SetActive(StopButton.gameObject.activeSelf && Time.time % 2 > 0.5f);
        }

        public void StartRecording()
        {
            Analysis_Manager.StartRecording();
        }

        public void StopRecording()
        {
            Analysis_Manager.StopRecording();
        }
    }
}
