/*
 * On Start, activates each of the three device managers whose flag is set, passing intialSurgeData
 * to the Plus manager.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage
{
	public class DevicesActivation : MonoBehaviour
	{
		// Controllable attributes
		public bool 		activateStaticVROnStart 			= true;
		public bool 		activateMotionVROnStart 			= true;
		public bool 		activateMotionVRPlusOnStart 		= true;
		/// <summary>
		/// Handed to MotionVRPlus_Manager.Activate as its starting surge value.
		/// </summary>
		public SurgeData 	intialSurgeData 					= new SurgeData (0, .1f);


		///
		/// UNITY FUNCTIONS
		///

		void Start()
		{
			// When a manager's Instance is missing, its flag has no effect.
			if(activateStaticVROnStart && StaticVR_Manager.Instance) 
			{
				// Static VR
				StaticVR_Manager.Activate();
			}

			if(activateMotionVROnStart && MotionVR_Manager.Instance)
			{
				// Motion VR
				MotionVR_Manager.Activate();
			}

			if(activateMotionVRPlusOnStart && MotionVRPlus_Manager.Instance) 
			{
				// Motion VR Plus
				MotionVRPlus_Manager.Activate(intialSurgeData);
			}
		}
	}
}
