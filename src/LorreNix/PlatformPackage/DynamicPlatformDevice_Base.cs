/*
 * A MonoBehaviour base class for a motion platform device. It keeps six directional factors that
 * scale pitch, roll and heave modifiers according to their sign. SetFactorPreset starts a
 * coroutine that eases all factors to one common value over a time that grows with the largest
 * change. The remaining virtual methods (Initialize, Activate, GetState, quit checks, closure) are
 * hooks for subclasses. GetState reports Disabled until Initialize has created the state machine
 * and it is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LorreNix.PlatformPackage;

namespace LorreNix.PlatformPackage
{
    public class DynamicPlatformDevice_Base : MonoBehaviour
    {
		// PROPERTIES

        public float MaxPitchAmplitude = 24.0f;
        public float MaxRollAmplitude = 24.0f;
        public float MaxHeaveAmplitude = 0.15f;

        [Header("Factors")]
        public float _factorGlobal = 0.25f;

        /// <summary>
        /// Front scales positive pitch and Rear scales negative pitch.
        /// </summary>
        public float _factorFront = 0.25f;
        public float _factorRear = 0.25f;

        /// <summary>
        /// Right scales positive roll and Left scales negative roll.
        /// </summary>
        public float _factorLeft = 0.25f;
        public float _factorRight = 0.25f;

        /// <summary>
        /// Top scales positive heave and Bottom scales negative heave.
        /// </summary>
        public float _factorTop = 0.25f;
        public float _factorBottom = 0.25f;





        protected StateMachine _threadStateMachine;

        /// <summary>
        /// Handle of the running MoveFactors coroutine. It is null when none is running, which is
        /// what IsPresetCoroutineRunning reports.
        /// </summary>
        protected Coroutine _moveFactorsCoroutine = null;



		// METHODS



        public float FactorGlobal
        {
            get
            {
                return _factorGlobal;
            }
            set
            {
                _factorGlobal = value;
            }
        }

        public float FactorFront
        {
            get
            {
                return _factorFront;
            }
            set
            {
                _factorFront = value;
            }
        }
        public float FactorRear
        {
            get
            {
                return _factorRear;
            }
            set
            {
                _factorRear = value;
            }
        }

        public float FactorLeft
        {
            get
            {
                return _factorLeft;
            }
            set
            {
                _factorLeft = value;
            }
        }
        public float FactorRight
        {
            get
            {
                return _factorRight;
            }
            set
            {
                _factorRight = value;
            }
        }

        public float FactorTop
        {
            get
            {
                return _factorTop;
            }
            set
            {
                _factorTop = value;
            }
        }
        public float FactorBottom
        {
            get
            {
                return _factorBottom;
            }
            set
            {
                _factorBottom = value;
            }
        }

        /// <summary>
        /// Initialize the main state of the device.
        /// </summary>
        /// <returns> No return </returns>
        public virtual void Initialize()
        {
            _threadStateMachine = new StateMachine(null);
        }

        public virtual void Activate()
        {
        }

        public virtual State GetState()
        {
            // Reports Disabled both before Initialize and while the machine is not running;
            // otherwise the machine's state ID is cast to State.
            if (_threadStateMachine != null && _threadStateMachine.IsRunning())
                return (State)_threadStateMachine.GetStateID();
            else return State.Disabled;
        }

        public virtual void SetFactorPreset(float percentage)
        {
            // Stopping the previous run first means only one easing changes the factors at a time.
            // The new run starts from whatever partial values the old one left.
            if (_moveFactorsCoroutine != null)
                StopCoroutine(_moveFactorsCoroutine);

            _moveFactorsCoroutine = StartCoroutine(MoveFactors(percentage));
        }

        public virtual bool IsPresetCoroutineRunning()
        {
            return _moveFactorsCoroutine != null;
        }

        public LogicalModifiers ApplyFactors (LogicalModifiers modifiers)
        {
            // A null input gives zero motion on all three axes.
            if (modifiers == null) return new LogicalModifiers(0, 0, 0);
            
            return new LogicalModifiers(ApplyFactor(modifiers.Pitch, FactorRear , FactorFront), ApplyFactor(modifiers.Roll, FactorLeft, FactorRight), ApplyFactor(modifiers.Heave, FactorBottom, FactorTop));
        }

        private float ApplyFactor (float value, float factorMin, float factorMax)
        {
            // Example: −10 with a minimum factor of 0.5 gives −5, and 8 with a maximum factor of
            // 0.2 gives 1.6.
            return value >= 0.0f ? value * factorMax : value * factorMin;
        }

        private IEnumerator MoveFactors(float percentage)
        {
            // Start values are captured once, so each frame interpolates from a fixed origin
            // rather than from the value set on the previous frame.
            float base_factorGlobal   = FactorGlobal;
            float base_factorFront    = FactorFront;
            float base_factorRear     = FactorRear;
            float base_factorLeft     = FactorLeft;
            float base_factorRight    = FactorRight;
            float base_factorTop      = FactorTop;
            float base_factorBottom   = FactorBottom;

            // Uses the largest distance from any directional factor to the target; FactorGlobal is
            // not included. Example: all at 0.25 with a target of 1 gives 0.75, so the easing
            // lasts 2.25 s.
            float speed = Mathf.Max(new float[]
            {
                Mathf.Abs(percentage - FactorFront),
                Mathf.Abs(percentage - FactorRear),
                Mathf.Abs(percentage - FactorLeft),
                Mathf.Abs(percentage - FactorRight),
                Mathf.Abs(percentage - FactorTop),
                Mathf.Abs(percentage - FactorBottom),
            });

            float time = 0.0f;
            float duration = 3.0f * speed;

            // If every factor already equals the target, duration is 0 and the loop is skipped.
            // Mathf.Lerp clamps t, so overshooting time on the last frame still gives the target.
            while (duration > 0 && time < duration)
            {
                time += Time.deltaTime;

                FactorGlobal  = Mathf.Lerp(base_factorGlobal, percentage, time / duration);

                FactorFront   = Mathf.Lerp(base_factorFront , percentage, time / duration);
                FactorRear    = Mathf.Lerp(base_factorRear  , percentage, time / duration);

                FactorLeft    = Mathf.Lerp(base_factorLeft  , percentage, time / duration);
                FactorRight   = Mathf.Lerp(base_factorRight , percentage, time / duration);

                FactorTop     = Mathf.Lerp(base_factorTop   , percentage, time / duration);
                FactorBottom  = Mathf.Lerp(base_factorBottom, percentage, time / duration);

                // One interpolation step per frame.
                yield return new WaitForEndOfFrame();
            }

            // Sets the exact target after the loop, since the last frame's interpolated value may
            // not land on it.
            FactorFront   = percentage;
            FactorRear    = percentage;

            FactorLeft    = percentage;
            FactorRight   = percentage;

            FactorTop     = percentage;
            FactorBottom  = percentage;

            FactorGlobal  = percentage;

            // Clearing the handle is what marks the preset as finished for
            // IsPresetCoroutineRunning.
            _moveFactorsCoroutine = null;
        }


		// FORCED CLOSURE



        public bool WantsToQuit()
        {
            // Calls QuitAllowed with silentMode left at false.
            return QuitAllowed();
        }

        public virtual void ForcedClosure()
        {
        }

        /// <summary>
        /// The base class always allows quitting; subclasses override this to block it.
        /// </summary>
        public virtual bool QuitAllowed(bool silentMode = false)
        {
            return true;
        }

        public void CloseDevice()
        {

        }
    }
}
