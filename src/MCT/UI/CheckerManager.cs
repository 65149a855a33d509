/*
 * Enables a set of UI selectables only while every FieldChecker found at Start reports a correct
 * value. Each checker's CorrectChanged event re-runs the check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.UI
{
    public class CheckerManager : MonoBehaviour
    {
        [SerializeField]
        private List<Selectable> _selectableElements = new List<Selectable>();

        private FieldChecker[] _fieldCheckers;

        private bool _correct;

        private void Start()
        {
            _fieldCheckers = FindObjectsOfType<FieldChecker>();

            // forceApply pushes the initial state even when it matches the default false of
            // _correct.
            CheckCorrect(true, true);

            _fieldCheckers.ForEach(fieldChecker =>
            {
                fieldChecker.CorrectChanged.AddListener(newCorrectnessValue =>
                {
                    CheckCorrect(newCorrectnessValue);
                });
            });
        }

        private void CheckCorrect(bool newCorrectnessValue = true, bool forceApply = false)
        {
            var correct = false;

            // A false report disables everything without asking the other checkers. A true one
            // must poll them all, because another may still be wrong.
            if (newCorrectnessValue == false)
            {
                _selectableElements.ForEach(selectable =>
                {
                    selectable.interactable = _correct;
                });

                correct = false;
            }
            else
            {
                // With no checkers found, All yields true and the selectables are enabled.
                correct = _fieldCheckers.All(fieldChecker => fieldChecker.Correct);
            }

            if (correct != _correct || forceApply)
            {
                _correct = correct;

                _selectableElements.ForEach(selectable =>
                {
                    selectable.interactable = _correct;
                });
            }
        }
    }
}
