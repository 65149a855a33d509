/*
 * A popup shown between trials. It either describes the next trial's translation, with an icon and
 * a localized label for its amplitude and its direction, or shows an end message when no
 * translation is given. Labels come from I2 Localization terms set in the inspector, and the title
 * adds a one-based trial counter. The three buttons' click events are exposed so callers can
 * attach handlers, and Show and Hide only toggle the GameObject.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.UI
{
	public class ValidationPopup : MonoBehaviour
	{
		#region Public Properties

		public Button.ButtonClickedEvent QuitButtonOnClick => _quitButton.onClick;
		public Button.ButtonClickedEvent RedoButtonOnClick => _redoButton.onClick;
		public Button.ButtonClickedEvent ValidateButtonOnClick => _validateButton.onClick;

		#endregion

		#region Private Methods

		public void SetNextTranslationInfo(TranslationInfo translationInfo, int? trialIndex)
		{
			// A null translationInfo means there is no next trial, so the info block is hidden and
			// the end message is shown instead.
			_translationInfos.SetActive(translationInfo != null);
			_endMessage.SetActive(translationInfo == null);

			if (translationInfo == null)
			{
				// Returns early so the amplitude and direction switches never read a null
				// translationInfo.
				_popupTitleText.text = LocalizationManager.GetTermTranslation(_assessmentEndTranslationTerm);
				return;
			}

			switch (translationInfo.Amplitude)
			{
				case TranslationInfo.Amplitudes.Small:
					_translationAmplitudeIcon.sprite = _smallTranslationIcon;
					_translationAmplitudeText.text = LocalizationManager.GetTermTranslation(_smallTranslationTerm);
					break;
				case TranslationInfo.Amplitudes.Medium:
					_translationAmplitudeIcon.sprite = _mediumTranslationIcon;
					_translationAmplitudeText.text = LocalizationManager.GetTermTranslation(_mediumTranslationTerm);
					break;
				case TranslationInfo.Amplitudes.Large:
					_translationAmplitudeIcon.sprite = _largeTranslationIcon;
					_translationAmplitudeText.text = LocalizationManager.GetTermTranslation(_largeTranslationTerm);
					break;
				// Any other amplitude value throws KeyNotFoundException.
				default: throw new KeyNotFoundException();
			}

			switch (translationInfo.Direction)
			{
				case TranslationInfo.Directions.Forward:
					_translationDirectionIcon.sprite = _forwardTranslationIcon;
					_translationDirectionText.text = LocalizationManager.GetTermTranslation(_forwardTranslationTerm);
					break;
				case TranslationInfo.Directions.Backward:
					_translationDirectionIcon.sprite = _backwardTranslationIcon;
					_translationDirectionText.text = LocalizationManager.GetTermTranslation(_backwardTranslationTerm);
					break;
				// Any other direction value throws KeyNotFoundException.
				default: throw new KeyNotFoundException();
			}

			// trialIndex is zero-based, so index 2 with 5 trials gives "(3/5)". A null trialIndex
			// stays null after + 1, and string.Format prints it as empty.
			_popupTitleText.text = LocalizationManager.GetTermTranslation(_nextTrialTranslationTerm) + string.Format(" ({0}/{1})", trialIndex + 1, Variables.TrialNumber);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		#endregion

		#region Exposed

		[Header("Assets")]
		[SerializeField] private Sprite _smallTranslationIcon;
		[SerializeField] private Sprite _mediumTranslationIcon;
		[SerializeField] private Sprite _largeTranslationIcon;

		[Space]
		[SerializeField] private Sprite _forwardTranslationIcon;
		[SerializeField] private Sprite _backwardTranslationIcon;

		[Space]
		[SerializeField] private string _smallTranslationTerm = "";
		[SerializeField] private string _mediumTranslationTerm = "";
		[SerializeField] private string _largeTranslationTerm = "";

		[SerializeField] private string _forwardTranslationTerm = "";
		[SerializeField] private string _backwardTranslationTerm = "";

		[Space]
		[SerializeField] private string _nextTrialTranslationTerm = "";
		[SerializeField] private string _assessmentEndTranslationTerm = "";

		[Header("Referenced")]
		[SerializeField] private Image _translationAmplitudeIcon;
		[SerializeField] private Image _translationDirectionIcon;

		[Space]
		[SerializeField] private Text _translationAmplitudeText;
		[SerializeField] private Text _translationDirectionText;

		[Space]
		[SerializeField] private Text _popupTitleText;

		[Space]
		[SerializeField] private GameObject _translationInfos;
		[SerializeField] private GameObject _endMessage;

		[Space]
		[SerializeField] private Button _quitButton;
		[SerializeField] private Button _redoButton;
		[SerializeField] private Button _validateButton;

		#endregion
	}
}
