/*
 * Runs the current record's Compute on a background thread started through a ThreadController
 * placed under the analysis manager. Process polls a completion flag each call and moves to the
 * Waiting state once the computation ends. Exit stops the thread if it is still running, logs the
 * result, and passes the result to computedResultCallback only when it is not null.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage
{
	public class AnalysisState_Computing : AnalysisState
	{
		private ThreadController	_threadController;
		/// <summary>
		/// Written by the worker thread and read by Process on the state machine's thread.
		/// </summary>
		private bool				_computationEnded;

		public override void Enter()
		{
			base.Enter();

			Console.Log("[Analysis] Enter State_Computing", $"{Analysis_Manager.Instance?.GetRecord()?.Count ?? 0} elements", verbose: Analysis_Manager.Verbose);

			// Cleared before the thread starts, so Process cannot leave this state before Compute
			// has run.
			_computationEnded = false;

			_threadController = ThreadController.Instantiate(Analysis_Manager.Instance?.transform, "Analysis_ThreadController");
			_threadController.StartThread(Thread);
		}

		public override StateMachine.State Process() 
		{
			if(_computationEnded) 
			{
				return new AnalysisState_Waiting();
			}

			return base.Process();
		}

		public override void Exit()
		{
			Console.Log("[Analysis] Exit State_Computing", verbose: Analysis_Manager.Verbose);

			// Exit can come before Compute finishes. In that case the thread is stopped and the
			// result may still be null, which the log below covers with its fallback text.
			if(_threadController != null && _threadController.IsRunning()) 
			{
				_threadController.StopThread();
			}
			
			Console.Log("[Analysis] Computation done", Analysis_Manager.Instance?.GetRecord()?.GetResult()?.ToString() ?? "Error : result is null", verbose: true);

			// The callback is skipped when there is no result, so listeners only ever receive a
			// computed value.
			if(Analysis_Manager.Instance?.GetRecord()?.GetResult() != null) 
			{
				Analysis_Manager.Instance?.computedResultCallback?.Invoke(Analysis_Manager.Instance?.GetRecord()?.GetResult());
			}

			base.Exit();
		}

		public override int GetStateID()
		{
			return (int)Analysis_Manager.State.Computing;
		}

		private void Thread()
		{
			_computationEnded = false;

			// Compute a result
			Analysis_Manager.Instance?.GetRecord()?.Compute();

			// Set only after Compute returns, so the next Process call switches to Waiting.
			_computationEnded = true;
		}
	}
}
