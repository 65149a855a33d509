/*
 * Enter creates a fresh record on the analysis manager. Each Process call then appends one sample:
 * readiness and centre of pressure from the static device, sent modifiers from the motion device,
 * surge from the Plus device, and the main camera's local position and rotation. It moves to
 * Computing when a shutdown starts or the record reaches 300 seconds. It falls back to Waiting
 * when there is no manager or no record.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage
{
	public class AnalysisState_Recording : AnalysisState
	{
		public override void Enter()
		{
			Console.Log("[Analysis] Enter State_Recording", verbose: Analysis_Manager.Verbose);

			if(Analysis_Manager.Instance)
			{
				// The record is created before base.Enter, so the first Process call already has
				// somewhere to write.
				Analysis_Manager.Instance.NewRecord();
			}

			base.Enter();
		}

		public override StateMachine.State Process() 
		{
			// Checked before sampling so that, during shutdown, the data gathered so far is still
			// handed to Computing rather than dropped.
			if(Analysis_Manager.IsShutdownInProgress()) 
			{
				return new AnalysisState_Computing();
			}

			if(Analysis_Manager.Instance?.GetRecord() != null) 
			{
				Analysis_Manager.Instance.GetRecord().Record(
					StaticVR_Manager.IsReady(),
					StaticVR_Manager.GetCoP(),
					StaticVR_Manager.GetRealCoP(),
					MotionVR_Manager.IsReady(),
					MotionVR_Manager.GetSentModifiers(),
					MotionVRPlus_Manager.IsReady(),
					MotionVRPlus_Manager.GetSentData().Surge,
					Camera.main.transform.localPosition,
					Camera.main.transform.localRotation
					);
				
				// Tested after the sample is added, so the sample that reaches 300 seconds (five
				// minutes) is kept in the record.
				if(Analysis_Manager.Instance.GetRecord().TotalSeconds >= 300f) 
				{
					return new AnalysisState_Computing();
				}
			}
			else 
			{
				Console.LogError("[Analysis] Unexpected error detected", "Can't find an instance of analysis process or of the recording structure");
				return new AnalysisState_Waiting(); // Drop the associated process if it's not running anymore
			}

			return base.Process();
		}

		public override void Exit()
		{
			Console.Log("[Analysis] Exit State_Recording", verbose: Analysis_Manager.Verbose);
			base.Exit();
		}

		public override int GetStateID()
		{
			return (int)Analysis_Manager.State.Recording;
		}
	}
}
