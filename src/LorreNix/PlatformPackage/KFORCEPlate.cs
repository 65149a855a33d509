using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.PlatformPackage 
{
	[Serializable]
	public class KFORCEPlate 
	{
		public enum Side {
			Left,
			Right
		};

		private SerialPort 							_serialPort;
		private	Side								_side;

		[NonSerialized]
		private bool 								_dataFlow;
		private bool								_isInitialized;
		private DateTime							_lastWakeUpSent;
		[NonSerialized]
		private List<string>						_receivedHexStrings = new List<string>();
		private Thread 								_thread;
		private KalmanSmoothing						smoothingClass = new KalmanSmoothing();


		/// <summary>
		/// Solvira Open Controled Instantiator. Each foot needs one of this.
		/// </summary>
		/// <param name="serialPort">Serial port of the force plate</param>
		/// <param name="side">Left or Right.</param>
		public KFORCEPlate(SerialPort serialPort, Side side) 
		{
			_isInitialized = false;

			_serialPort		= serialPort;
			_side 			= side;
			_dataFlow		= false;

			_lastWakeUpSent	= DateTime.Now;

			// Add baseline to smoothing
			smoothingClass.AddTickInformation(GetBaseline());

			// Open thread
			_thread = new Thread(this.Thread);
			_thread.Start();
		}

		private void Thread() 
		{
			#region Solvira Protocol
			try 
			{
				// Set Frequency at 75Hz
				ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.SET_FREQUENCY_75HZ);
				
				// Solvira Protocol
				ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.START_SOLVIRA_PROTOCOL);
				
				StartDataFlow();

				_receivedHexStrings.Clear();

				while(_dataFlow) 
				{
					TickInformation read = ReadDataFlow();
					if(read != null) 
					{
						smoothingClass.AddTickInformation(read);
					}

					if(_dataFlow && (DateTime.Now - _lastWakeUpSent).TotalSeconds > 30) 
					{
						WakeUp();
					}
				}
			}
			catch(ThreadAbortException e) 
			{
				if(!StaticVR_Manager.IsShutdownInProgress()) 
					Console.LogException("[StaticVR - " + _side + "] Unexpected " + e.GetType() + " catched on thread", e);
			}
			catch (System.IO.IOException e) 
			{
				if (!StaticVR_Manager.IsShutdownInProgress())
					Console.LogException("[StaticVR - " + _side + "] Unexpected " + e.GetType() + " catched on thread", e);
			}
			catch(Exception e) 
			{
				Console.LogException("[StaticVR - " + _side + "] Unexpected " + e.GetType() + " catched on thread", e);
			}
			#endregion
			
			// CLOSE THREAD
			if(_serialPort != null && _serialPort.IsOpen) 
			{
				StopDataFlow();
				
				_serialPort.Close();
				_serialPort = null;
			}
			Console.Log("[StaticVR - " + _side + "] Thread closed", verbose: StaticVR_Manager.Verbose);

			_thread = null;
		}

		#region Getters
		// Get the port of the device
		internal SerialPort GetSerialPort() 
		{
			return _serialPort;
		}

		/// <summary>
		/// Get center of pressure in this new world !
		/// </summary>
		internal Vector2 GetRawCoP() 
		{
			if(!_dataFlow)
				return Vector2.zero;

			TickInformation weight = smoothingClass.GetRawTickInformation() - GetBaseline();

			if(weight.GetTotalWeight() < StaticVR_Manager.Instance.minimalWeight)
				return Vector2.zero;

			float x = weight.GetWeight(PlatformWeightFlag.Right) / weight.GetTotalWeight();
			float y = weight.GetWeight(PlatformWeightFlag.Front) / weight.GetTotalWeight();
			
			return new Vector2(x, y) * 2f - Vector2.one;
		}

		/// <summary>
		/// Get center of pressure in this new world !
		/// </summary>
		internal Vector2 GetCoP(DateTime date) 
		{
			if(!_dataFlow)
				return Vector2.zero;

			TickInformation weight = smoothingClass.GetSmoothedTickInformation(date) - GetBaseline();

			if(weight.GetTotalWeight() < StaticVR_Manager.Instance.minimalWeight)
				return Vector2.zero;

			float x = weight.GetWeight(PlatformWeightFlag.Right) / weight.GetTotalWeight();
			float y = weight.GetWeight(PlatformWeightFlag.Front) / weight.GetTotalWeight();
			
			return new Vector2(x, y) * 2f - Vector2.one;
		}

		/// <summary>
		/// Gets the weight.
		/// </summary>
		/// <returns>The weight.</returns>
		/// <param name="date">Date of the smoothed value.</param>
		/// <param name="flag">Flag.</param>
		internal float GetWeight(DateTime date, PlatformWeightFlag flag) 
		{
			TickInformation weight = smoothingClass.GetSmoothedTickInformation(date) - GetBaseline() ;
			if(weight.GetTotalWeight() < StaticVR_Manager.Instance.minimalWeight)
				return 0f;

			return weight.GetWeight(flag);
		}

		/// <summary>
		/// Function to return raw values of the sensors.
		/// </summary>
		/// <returns>TickInformation associated with the weight of each part of the force plate.</returns>
		internal TickInformation GetRawTickInformation() 
		{
			return smoothingClass.GetRawTickInformation();
		}

		/// <summary>
		/// Gets the raw weight applied on the
		/// </summary>
		/// <returns>The raw weight.</returns>
		/// <param name="flag">Flag.</param>
		internal float GetRawWeight(PlatformWeightFlag flag) 
		{
			TickInformation weight = smoothingClass.GetRawTickInformation() - GetBaseline();
			if(weight.GetTotalWeight() < StaticVR_Manager.Instance.minimalWeight)
				return 0f;

			return weight.GetWeight(flag);
		}

		/// <summary>
		/// Is Data Flow Activated on the Force Plate Device ?
		/// </summary>
		internal bool IsDataFlow()
		{
			return _dataFlow || !_isInitialized;
		}

		#endregion
		#region Threaded Logic
		
		/// <summary>
		/// Solvira Protocol : Starts the dataFlow
		/// </summary>
		internal void StartDataFlow()
		{
			ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.START_DATAFLOW);
			_dataFlow = true;
			_lastWakeUpSent = DateTime.Now;
			_isInitialized = true;

			Console.Log("[StaticVR - " + _side + "] Data flow started", verbose: StaticVR_Manager.Verbose);
		}

		/// <summary>
		/// Solvira Protocol : Sends a wakeup impulse to ensure the data flow won't stop
		/// </summary>
		internal void WakeUp()
		{
			ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.START_DATAFLOW);
			_lastWakeUpSent = DateTime.Now;
		}

		/// <summary>
		/// Solvira Protocole : Stop the dataflow
		/// </summary>
		internal void StopDataFlow()
		{
			try 
			{
				ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.STOP_DATAFLOW);
			} 
			catch(Exception) 
			{ /* Port has been already closed -> nothing to do */ }
			_dataFlow = false;
			
			Console.Log("[StaticVR - " + _side + "] Data flow stopped", verbose: StaticVR_Manager.Verbose);
		}

		/// <summary>
		/// Reads one byte of the data flow. Returns the extracted TickInformation once a complete frame has been received, null otherwise
		/// </summary>
		private TickInformation ReadDataFlow()
		{
			
			string hexByte = _serialPort.ReadByte ().ToString ("X2");
			_receivedHexStrings.Add (hexByte);

			// New frame header received? Extract the previous frame
			if (_receivedHexStrings.Count > 4 
				&& _receivedHexStrings [_receivedHexStrings.Count - 3] == "FF" 
				&& _receivedHexStrings [_receivedHexStrings.Count - 2] == "FF"
				&& _receivedHexStrings [_receivedHexStrings.Count - 1] == "FE")
			{
				List<string> received = _receivedHexStrings.GetRange (0, _receivedHexStrings.Count - 3);
				_receivedHexStrings.RemoveRange (0, _receivedHexStrings.Count - 3);

				try 
				{
					if(received.Count == 17 && received[0] == "FF" && received[1] == "FF" && received[2] == "FE") 
					{
						return new TickInformation(received);
					}
				}
				catch(Exception e) 
				{
					Console.LogException("[StaticVR - " + _side + "] Exception catched on data extraction", e);
				}
			}

			return null;
		}

		#endregion
		#region Close Device

		/// <summary>
		/// Closes the used serial port
		/// </summary>
		internal void Close() 
		{
			if(_serialPort != null && _serialPort.IsOpen) 
			{
				if(_dataFlow) 
				{
					StopDataFlow();
				}

				_serialPort.Close();
			}

			_serialPort = null;
		}

		/// <summary>
		/// Is the device thread running with an open data flow ?
		/// </summary>
		internal bool IsActive()
		{
			return _thread != null && _serialPort != null && (_dataFlow || !_isInitialized);
		}

		#endregion
		#region Baseline

		/// <summary>
		/// Gets the baseline of this side, or a default one if none is set
		/// </summary>
		private TickInformation GetBaseline()
		{
			switch(_side)
			{
				case Side.Left:
					return DeviceSettings.Singleton?.KFORCE?.leftBaseline ?? new TickInformation(300f, 300f, 300f, 300f);
				case Side.Right:
				default:
					return DeviceSettings.Singleton?.KFORCE?.rightBaseline ?? new TickInformation(300f, 300f, 300f, 300f);
			}
		}

		/// <summary>
		/// Stores the current raw values as the baseline of this side
		/// </summary>
		public void Tare()
		{
			switch(_side)
			{
				case Side.Left:
					DeviceSettings.SetLeftBaseLine(smoothingClass.GetRawTickInformation());
					return;
				case Side.Right:
					DeviceSettings.SetRightBaseLine(smoothingClass.GetRawTickInformation());
					return;
			}
		}

		#endregion
		#region Smoothing Class

		public class Smoothing
		{
			public virtual void AddTickInformation(TickInformation tickInformation) { }
			public virtual TickInformation GetRawTickInformation() { return new TickInformation(); }

			public virtual TickInformation GetSmoothedTickInformation(DateTime date) { return new TickInformation(); }
		}

		[Serializable]
		public class SimpleSmoothing : Smoothing
		{
			private List<TickInformation> _tickInformations = new List<TickInformation>();

			public override void AddTickInformation(TickInformation tickInformation)
			{
				_tickInformations.Add(tickInformation);

				while(_tickInformations[0].GetAge().TotalSeconds > 60) 
				{
					_tickInformations.RemoveAt(0);
				}
			}

			public override TickInformation GetRawTickInformation()
			{
				if(_tickInformations.Count == 0)
					return new TickInformation();
				
				return _tickInformations[_tickInformations.Count - 1] ?? new TickInformation();
			}

			public override TickInformation GetSmoothedTickInformation(DateTime date)
			{
				return GetRawTickInformation();
			}
		}

		[Serializable]
		public class KalmanSmoothing : Smoothing
		{
			private TickInformation _lastTickInformation = new TickInformation();

			private KalmanFilter frontLeft_kalmanFilter;
			private KalmanFilter frontRight_kalmanFilter;
			private KalmanFilter rearRight_kalmanFilter;
			private KalmanFilter rearLeft_kalmanFilter;

			public override void AddTickInformation(TickInformation tickInformation)
			{
				AddValueToKalman(ref frontLeft_kalmanFilter, tickInformation.frontLeft, tickInformation.realTime);
				AddValueToKalman(ref frontRight_kalmanFilter, tickInformation.frontRight, tickInformation.realTime);
				AddValueToKalman(ref rearRight_kalmanFilter, tickInformation.rearRight, tickInformation.realTime);
				AddValueToKalman(ref rearLeft_kalmanFilter, tickInformation.rearLeft, tickInformation.realTime);

				_lastTickInformation = tickInformation;
			}

			private void AddValueToKalman(ref KalmanFilter kalmanFilter, float value, DateTime date) 
			{
				if(kalmanFilter == null) 
				{
					kalmanFilter = new KalmanFilter(new Vector4(value, 0, 0, 0), ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.model, ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.processNoise, ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.confidenceMeasure, date);
				}
				else 
				{
					if(kalmanFilter.GetProcessNoise() != ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.processNoise) 
					{
						kalmanFilter.SetProcessNoise(ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.processNoise);
					}

					if(kalmanFilter.GetConfidenceMesure() != ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.confidenceMeasure) 
					{
						kalmanFilter.SetConfidenceMesure(ForcePlateDevice_KFORCEPlates.Current._kalmanSettings.confidenceMeasure);
					}

					kalmanFilter.Apply(value, date);
				}
			}

			private float GetValueFromKalman(KalmanFilter kalmanFilter, DateTime date) 
			{
				if(kalmanFilter == null)
					return 0;

				return kalmanFilter.PredictWithoutChange(date).x;
			}

			public override TickInformation GetRawTickInformation()
			{
				return _lastTickInformation;
			}

			public override TickInformation GetSmoothedTickInformation(DateTime date)
			{
				return new TickInformation(date, 0, 0, 0, 0, 0)
				{
					frontLeft = GetValueFromKalman(frontLeft_kalmanFilter, date),
					frontRight = GetValueFromKalman(frontRight_kalmanFilter, date),
					rearLeft = GetValueFromKalman(rearLeft_kalmanFilter, date),
					rearRight = GetValueFromKalman(rearRight_kalmanFilter, date)
				};
			}
		}

		#endregion
	}
}
