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
            for (int B = 0; B < transform.childCount; B++)
            {
                _buttons.Add(transform.GetChild(B).GetComponent<UI_Button>());
            }

            if (content == null)
            {
                content = transform.parent.GetChild(2).gameObject;
            }

            if (content != null)
            {
                for (int P = 0; P < content.transform.childCount; P++)
                {
                    _panels.Add(content.transform.GetChild(P).gameObject);
                }
            }

            PressButton(startPanel);
        }

        // Update is called once per frame
        void Update()
        {
            for (int B = 0; B < _buttons.Count; B++)
            {
                if (_buttons[B].GetClick())
                {
                    _buttons[B].ResetClick();
                    PressButton(B);
                }
            }
        }

        public void PressButton(int index)
        {
            if (_panels != null && index < _panels.Count)
            {
                foreach (GameObject G in _panels)
                {
                    G.SetActive(false);
                }
                foreach (UI_Button B in _buttons)
                {
                    B.setActive(false);
                }
                _panels[index].SetActive(true);
                _buttons[index].setActive(true);
            }
        }
    }
}
