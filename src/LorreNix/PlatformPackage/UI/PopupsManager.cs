/*
 * Shows warning popups from device manager states, checked every frame. Start hides all of them.
 * Each popup field may be left unassigned, and is then skipped. Connection popups follow a
 * priority, StaticVR, then MotionVR, then MotionVRPlus, so at most one connection popup shows at a
 * time. The public methods let popup buttons tare the scale or force the platform height.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.PlatformPackage.UI
{
    public class PopupsManager : MonoBehaviour
    {
        public GameObject TareIssue;
        public GameObject ConnectionIssueStaticVR;
        public GameObject ConnectionIssueMotionVR;
        public GameObject ConnectionIssueMotionVRPlus;
        public GameObject EmergencyStop;
        public GameObject MovetoRestPosition;
        public GameObject MovetoParkPosition;
        public Text WeightLabel;

        void Start()
        {
            // A Unity object tests false when it is unassigned or destroyed, so missing popups are
            // skipped.
            if (TareIssue)
            {
                TareIssue.SetActive(false);
            }
            if (ConnectionIssueStaticVR)
            {
                ConnectionIssueStaticVR.SetActive(false);
            }
            if (ConnectionIssueMotionVR)
            {
                ConnectionIssueMotionVR.SetActive(false);
            }
            if (ConnectionIssueMotionVRPlus)
            {
                ConnectionIssueMotionVRPlus.SetActive(false);
            }
            if (EmergencyStop)
            {
                EmergencyStop.SetActive(false);
            }
            if (MovetoRestPosition)
            {
                MovetoRestPosition.SetActive(false);
            }
            if (MovetoParkPosition)
            {
                MovetoParkPosition.SetActive(false);
            }
        }

        void Update()
        {
            if (StaticVR_Manager.GetState() == State.Running && StaticVR_Manager.InconsistantWeight())
            {
                // WeightLabel is used without a null check, so it must be assigned. It is updated
                // only while the tare warning condition holds.
                WeightLabel.text = StaticVR_Manager.GetWeight().ToString("F2") + " kg";
            }

            if (TareIssue)
            {
                TareIssue.SetActive(StaticVR_Manager.GetState() == State.Running && StaticVR_Manager.InconsistantWeight());
            }


            if (ConnectionIssueStaticVR)
            {
                ConnectionIssueStaticVR.SetActive(StaticVR_Manager.Instance.usage == Usage.Needed && StaticVR_Manager.IsFound() == false);
            }
            if (ConnectionIssueMotionVR)
            {
                // Hidden while the StaticVR connection popup shows, which gives that popup
                // priority.
                ConnectionIssueMotionVR.SetActive(MotionVR_Manager.Instance.usage == Usage.Needed && MotionVR_Manager.IsFound() == false && !(ConnectionIssueStaticVR && ConnectionIssueStaticVR.activeSelf));
            }
            if (ConnectionIssueMotionVRPlus)
            {
                // Hidden while either higher-priority connection popup shows.
                ConnectionIssueMotionVRPlus.SetActive(MotionVRPlus_Manager.Instance.usage == Usage.Needed && MotionVRPlus_Manager.IsFound() == false && !(ConnectionIssueStaticVR && ConnectionIssueStaticVR.activeSelf) && !(ConnectionIssueMotionVR && ConnectionIssueMotionVR.activeSelf));
            }

            if (EmergencyStop)
            {
                EmergencyStop.SetActive(MotionVR_Manager.IsEmergencyStop());
            }
            if (MovetoParkPosition)
            {
                // Park and rest popups show only while the MotionVR device is found.
                MovetoParkPosition.SetActive(MotionVR_Manager.IsShutdownInProgress() && MotionVR_Manager.IsFound());
            }
            if (MovetoRestPosition)
            {
                MovetoRestPosition.SetActive(MotionVR_Manager.IsInitializationInProgress() && MotionVR_Manager.IsFound());
            }

        }

        public void Tare()
        {
            // Tares only while the device is running; Atom_StaticVRFeedback.Tare calls the manager
            // without this check.
            if (StaticVR_Manager.GetState() == State.Running)
            {
                StaticVR_Manager.Tare();
            }
        }

        public void EmergencyMovement_Up()
        {
            MotionVR_Manager.ForceHeightInEmergency(1);
        }

        public void EmergencyMovement_Down()
        {
            MotionVR_Manager.ForceHeightInEmergency(0.0f);
        }
    }
}
