/*
 * Collects timestamped samples of platform state and camera pose for one analysis session. Record
 * drops a sample that nearly matches the last stored one, and feeds each kept sample to the
 * result's running simple results. Compute then runs the advanced results over every kept sample.
 * GetResult returns the shared result object. The session clock starts at construction.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace LorreNix.PlatformPackage
{
    [Serializable]
    public class AnalysisRecord
    {
        // ==============
        //   Properties
        // ==============
        public float TotalSeconds => _startDate == null ? 0 : (float)(DateTime.Now - _startDate).Value.TotalSeconds;
        /// <summary>
        /// Counts only kept samples, not every Record call.
        /// </summary>
        public int Count => _recordedData.Count;


        // ==============
        //   Variables
        // ==============
        private DateTime? _startDate;
        List<RecordedData> _recordedData = new List<RecordedData>();
        AnalysisResult _analysisResult;


        // ==============
        //   Methods
        // ==============


        // Constructor
        public AnalysisRecord()
        {
            // Starts the session clock that TotalSeconds measures against in wall-clock time.
            _startDate = DateTime.Now;
            _recordedData = new List<RecordedData>();
            _analysisResult = new AnalysisResult();
        }

        public void Record(bool isStaticVRReady, Vector2 staticVRCoG, Vector2 staticVRRealCoG, bool isMotionVRReady, LogicalModifiers motionVRLogicalModifiers, bool isMotionVRPlusReady, float motionVRPlusSurge, Vector3 cameraLocalPosition, Quaternion cameraLocalRotation)
        {
            RecordedData data = new RecordedData(DateTime.Now, isStaticVRReady, staticVRCoG, staticVRRealCoG, isMotionVRReady, motionVRLogicalModifiers, isMotionVRPlusReady, motionVRPlusSurge, cameraLocalPosition, cameraLocalRotation);
            // The first sample is always kept. Later ones are compared with the last kept sample,
            // not the last received, using three 1e-3 tolerances.
            if(_recordedData.Count == 0 || !_recordedData[_recordedData.Count-1].EqualsApproximatly(data, 1e-3f, 1e-3f, 1e-3f))
            {
                _recordedData.Add(data);
                // Simple results advance only for kept samples, so they match the stored list.
                _analysisResult.UpdateSimpleResults(data);
            }
        }

        public void Compute()
        {
            // Can run at any point; it covers the samples stored so far.
            _analysisResult.ComputeAdvancedResults(_recordedData);
        }

        public AnalysisResult GetResult()
        {
            return _analysisResult;
        }
    }
}
