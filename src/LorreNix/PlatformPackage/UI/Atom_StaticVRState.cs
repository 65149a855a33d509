/*
 * Each frame, shows one of the Connected, Searching or Initialization objects from
 * StaticVR_Manager.GetState(), or Disconnected when none of them applies. The retry button is
 * shown only when StaticVR usage is optional.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage.UI
{
    public class Atom_StaticVRState : MonoBehaviour
    {
        public GameObject Connected;
        public GameObject Searching;
        public GameObject Disconnected;
        public GameObject Initialization;

        public Button RetryButton;

        void Start()
        {
            RetryButton.onClick = new Button.ButtonClickedEvent();
            RetryButton.onClick.AddListener(() => RestartResearch()); 
            Update();
        }

        // Update is called once per frame
        void Update()
        {
            Connected.SetActive(StaticVR_Manager.GetState() == State.Running);
            // A lost connection shares the searching indicator.
            Searching.SetActive(StaticVR_Manager.GetState() == State.Searching || StaticVR_Manager.GetState() == State.ConnectionLost);
            Initialization.SetActive(StaticVR_Manager.GetState() == State.Initialization);

            // Reads the activeSelf flags set just above. Any state not listed there, or none of
            // them, shows Disconnected.
            Disconnected.SetActive(!Connected.activeSelf && !Searching.activeSelf && !Initialization.activeSelf);
            RetryButton.gameObject.SetActive(StaticVR_Manager.Instance.usage == Usage.Optionnal);
        }

        public void RestartResearch()
        {
            StaticVR_Manager.RestartResearch();
        }
    }
}
