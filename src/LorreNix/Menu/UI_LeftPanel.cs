/*
 * Runs a tab bar. Each child is a UI_Button, and each child of the content object is a panel
 * paired with the button at the same index. Update polls the buttons' click flags and hands any
 * clicked index to PressButton. PressButton hides every panel, deactivates every button, then
 * shows the chosen pair.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_LeftPanel : MonoBehaviour
    {
        public GameObject content;
        public int startPanel;

        private List<UI_Button> _buttons = new List<UI_Button>();
        private List<GameObject> _panels = new List<GameObject>();

        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Assumes every child carries a UI_Button; a child without one adds null to the
                // list.
                _buttons.Add(transform.GetChild(i).GetComponent<UI_Button>());
            }

            if (content == null)
            {
                // With no content assigned, it uses the parent's third child, which must exist.
                content = transform.parent.GetChild(2).gameObject;
            }

            if (content != null)
            {
                for (int i = 0; i < content.transform.childCount; i++)
                {
                    _panels.Add(content.transform.GetChild(i).gameObject);
                }
            }

            // Shows the configured starting tab once the lists are built.
            PressButton(startPanel);
        }

        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < _buttons.Count; i++)
            {
                if (_buttons[i].GetClick())
                {
                    _buttons[i].ResetClick();
                    // Clears the flag before switching, so one click switches only once.
                    PressButton(i);
                }
            }
        }

        public void PressButton(int index)
        {
            // An index at or past the panel count leaves the current tab unchanged.
            if (_panels != null && index < _panels.Count)
            {
                foreach (GameObject panel in _panels)
                {
                    panel.SetActive(false);
                }
                foreach (UI_Button button in _buttons)
                {
                    button.setActive(false);
                }
                // The panel and the button share the index, so both lists must be in the same
                // order.
                _panels[index].SetActive(true);
                _buttons[index].setActive(true);
            }
        }
    }
}
