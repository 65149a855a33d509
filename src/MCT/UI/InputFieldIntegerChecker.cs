/*
 * Validates an input field as an integer within an inclusive range. It tints the field's image and
 * raises CorrectChanged only when validity flips.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

namespace MCT.UI
{
    [RequireComponent(typeof(InputField))]
    [RequireComponent(typeof(Image))]
    public class InputFieldIntegerChecker : FieldChecker
    {
        [SerializeField]
        private int _min;
        [SerializeField]
        private int _max;

        private InputField _inputField;
        private Image _image;
        /// <summary>
        /// Starts false, so the field counts as invalid until a valid value is typed.
        /// </summary>
        private bool _correct;

        public override bool Correct { get { return _correct; } }

        private void Awake()
        {
            _inputField = GetComponent<InputField>();
            _image = GetComponent<Image>();

            _inputField.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(string strValue)
        {
            bool valid;

            if (int.TryParse(strValue, out int intValue))
            {
                // Both bounds are inclusive: with _min 0 and _max 250, "250" passes while "251",
                // "" and "abc" fail.
                valid = _min <= intValue && intValue <= _max;
            }
            else
            {
                valid = false;
            }


            // Repeated valid or repeated invalid edits cause no tween and no event.
            if (_correct != valid)
            {
                _correct = valid;
                ApplyStyle();
                CorrectChanged.Invoke(_correct);
            }
        }

        private void ApplyStyle()
        {
            if(_correct)
            {
                // The colour tween starts from the current colour, so a flip during a tween blends
                // from wherever it had reached.
                _image.DOColor(Constants.InputFieldStyle.NormalColor, Constants.TransitionDuration.Short).SetEase(Ease.Linear);
            }
            else
            {
                _image.DOColor(Constants.InputFieldStyle.ErroneousColor, Constants.TransitionDuration.Short).SetEase(Ease.Linear);
            }
        }
    }

}
