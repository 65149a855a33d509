/*
 * Pages through the children of a content object, showing one at a time. The arrows are hidden at
 * the first and last page. Previous and Next only move a clamped index. Update re-applies panel
 * visibility and arrow state from that index every frame, so the change shows on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Menu
{
    public class UI_Raccourcis : MonoBehaviour
    {
        public GameObject content;
        public GameObject leftArrow;
        public GameObject rightArrow;

        private List<GameObject> _panels = new List<GameObject>();

        /// <summary>
        /// Indexes _panels and starts on the first page.
        /// </summary>
        private int currentIndex = 0;

        // Start is called before the first frame update
        void Start()
        {
            if (content != null)
            {
                for (int i = 0; i < content.transform.childCount; i++)
                {
                    _panels.Add(content.transform.GetChild(i).gameObject);
                }
            }

            if (_panels != null && _panels.Count > 0)
            {
                // The left arrow shows except on page 0, and the right arrow shows except on the
                // last page, so a single panel hides both.
                leftArrow.SetActive(currentIndex != 0);
                rightArrow.SetActive(currentIndex != _panels.Count - 1);
                foreach (GameObject panel in _panels)
                {
                    panel.SetActive(false);
                }
                _panels[currentIndex].SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Re-applying the state each frame also overrides any panel toggled from elsewhere.
            if (_panels != null && _panels.Count > 0)
            {
                leftArrow.SetActive(currentIndex != 0);
                rightArrow.SetActive(currentIndex != _panels.Count - 1);
                foreach (GameObject panel in _panels)
                {
                    panel.SetActive(false);
                }
                _panels[currentIndex].SetActive(true);
            }
        }

        public void Previous()
        {
            if (_panels != null)
            {
                // The index is clamped to the valid range, so with 3 panels, index 0 minus 1 stays
                // 0.
                currentIndex = Mathf.Clamp(currentIndex - 1, 0, _panels.Count - 1);
            }
        }

        public void Next()
        {
            if (_panels != null)
            {
                // With 3 panels, index 2 plus 1 stays 2.
                currentIndex = Mathf.Clamp(currentIndex + 1, 0, _panels.Count - 1);
            }
        }
    }
}
