/*
 * Samples the force platform each frame to record centre-of-pressure and weight-symmetry traces
 * and to drive live displays. Between StartRecording and StopRecording, Update appends one
 * PatientMoveRecord per frame, with time measured from the start call. ClearRecords empties the
 * list, which is otherwise kept across recordings. Every frame also updates the symmetry indicator
 * and moves all objects tagged COPLeft or COPRight. When the platform reports inconsistent weight,
 * the displays show zero symmetry and centred markers instead.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using UnityEngine;
using LorreNix;
using LorreNix.PlatformPackage;

namespace MCT
{
    public struct PatientMoveRecord
    {
        public SideValues<Vector2> COP;
        public float WeightSymmetry;
        public float Time;

        /// <summary>
        /// Splits one sample into a per-foot Record that keeps the sample's Time.
        /// </summary>
        public Record<Vector2> ToCOPLeftRecord()
        {
            return new Record<Vector2>()
            {
                 Time = Time,
                 Value = COP.Left
            };
        }
        public Record<Vector2> ToCOPRightRecord()
        {
            return new Record<Vector2>()
            {
                Time = Time,
                Value = COP.Right
            };
        }
    }

    /// <summary>
    /// Manages the record of the platform moves and the live display of weight symmetry and feet placement.
    /// </summary>
    public class StatokinesigramManager : Singleton<StatokinesigramManager>
    {
        [SerializeField]
        private UI.SymmetryIndicator _symmetryIndicator = null;

        private float _startTime;
        private List<PatientMoveRecord> _statokinesigramRecords = new List<PatientMoveRecord>();
        private bool _recording = false;
        /// <summary>
        /// A read-only wrapper over the live list, so samples from later frames appear through a
        /// wrapper that was already handed out.
        /// </summary>
        public ReadOnlyCollection<PatientMoveRecord> StatokinesigramRecords { get { return _statokinesigramRecords.AsReadOnly(); } }

        public void ClearRecords()
        {
            _statokinesigramRecords.Clear();
            _statokinesigramRecords.AsReadOnly();
        }

        /// <summary>
        /// Enable the recording of the platform moves.
        /// </summary>
        public void StartRecording()
        {
            _startTime = Time.timeSinceLevelLoad;
            _recording = true;
        }
        
        /// <summary>
        /// Disable the recording of the platform moves.
        /// </summary>
        public void StopRecording()
        {
            _recording = false;
        }

        private void Update()
        {
            if (_recording)
            {
                _statokinesigramRecords.Add(new PatientMoveRecord()
                {
                    COP = (StaticVR_Manager.GetRawLeftCoP().Value, StaticVR_Manager.GetRawRightCoP().Value),
                    WeightSymmetry = GetWeightSymmetry(),
                    Time = Time.timeSinceLevelLoad - _startTime,
                });
            }

            bool coherent = StaticVR.HasConsistentWeight();

            if (_symmetryIndicator)
            {
                // While recording, the indicator shows the sample just taken instead of reading
                // the weights again; otherwise it reads them live.
                HandleSymmetryIndicator(_statokinesigramRecords.Count == 0 || !_recording ? GetWeightSymmetry() : _statokinesigramRecords.Last().WeightSymmetry, coherent);
            }
            PlaceLeft(coherent);
            PlaceRight(coherent);
        }

        public static (float left, float right)? GetWeightSymmetryPercentage()
        {
            float? left = StaticVR_Manager.GetLeftWeight();
            float? right = StaticVR_Manager.GetRightWeight();
            // Returns null when either foot's weight is unavailable. A total of zero or less
            // counts as no weight and gives an even split.
            if (!left.HasValue || !right.HasValue) return null;
            float sum = left.Value + right.Value;
            if (sum <= 0) // No weight measured
                return (.5f, .5f);
            return (left.Value / sum, right.Value / sum);
        }

        public static float GetWeightSymmetry()
        {
            // Missing weights count as 0. The right foot's share is mapped from 0..1 onto -1..1;
            // e.g. left 40 and right 60 give a share of 0.6, so the result is 0.2.
            float leftWeight = StaticVR_Manager.GetLeftWeight() ?? 0f;
            float rightWeight = StaticVR_Manager.GetRightWeight() ?? 0f;
            float sum = rightWeight + leftWeight;
            if (sum <= 0) // No weight measured
                return 0;

            return Mathf.Lerp(-1f, 1f, rightWeight / sum);
        }

        private void HandleSymmetryIndicator(float symmetry, bool coherent = true)
        {
            if (!coherent)
            {
                _symmetryIndicator.Value = 0;
                return;
            }
            // Variables.Symmetry is updated only when the weight is consistent, so otherwise it
            // keeps its last consistent value.
            Variables.Instance.Symmetry = symmetry;
            _symmetryIndicator.Value = symmetry;
        }

        private void PlaceLeft(bool coherent = true)
        {
            // Markers are looked up by tag on every frame, so markers that appear later are picked
            // up.
            IEnumerable<UI.PlateCOPPlacement> allLeft = GameObject.FindGameObjectsWithTag("COPLeft").Select(go => go.GetComponent<UI.PlateCOPPlacement>());
            if (!coherent)
            {
                allLeft.ForEach(left => left.Set(Vector2.zero));
                return;
            }
            allLeft.ForEach(left => left.Set(StaticVR_Manager.GetLeftCoP().Value));
        }

        private void PlaceRight(bool coherent = true)
        {
            IEnumerable<UI.PlateCOPPlacement> allRight = GameObject.FindGameObjectsWithTag("COPRight").Select(go => go.GetComponent<UI.PlateCOPPlacement>());
            if (!coherent)
            {
                allRight.ForEach(right => right.Set(Vector2.zero));
                return;
            }
            allRight.ForEach(right => right.Set(StaticVR_Manager.GetRightCoP().Value));
        }
    }
}
