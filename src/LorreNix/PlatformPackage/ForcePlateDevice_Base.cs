using UnityEngine;
using LorreNix;

namespace LorreNix.PlatformPackage
{
    public class ForcePlateDevice_Base : MonoBehaviour
    {
        [System.Serializable]
        public class PlatformSetting
        {
            // Platform physical size X
            public Vector2 platformSize;
            // Space between platform X
            public Vector2 platformSpace;
            
            /// <summary>
            /// Compute the CoP relative [-1,1] from the devices left and right CoP
            /// </summary>
            /// <param name="leftCoP"></param>
            /// <param name="leftWeight"></param>
            /// <param name="rightCoP"></param>
            /// <param name="rightWeight"></param>
            /// <returns></returns>
            public Vector2 GetCoP(Vector2 leftCoP, float leftWeight, Vector2 rightCoP, float rightWeight)
            {
                float x = GetCoPAxis(Mathf.InverseLerp(-1f, 1f, leftCoP.x), leftWeight, Mathf.InverseLerp(-1f, 1f, rightCoP.x), rightWeight, platformSize.x, platformSize.x + platformSpace.x);
                float z = GetCoPAxis(Mathf.InverseLerp(-1f, 1f, leftCoP.y), leftWeight, Mathf.InverseLerp(-1f, 1f, rightCoP.y), rightWeight, platformSize.y, platformSize.y + platformSpace.y);

                return new Vector2(x - 0.5f, z - 0.5f) * 2;
            }

            /// <summary>
            /// Return the real CoP from a relative one 
            /// </summary>
            /// <param name="relativeCoP"></param>
            /// <returns></returns>
            public Vector2 ConvertCoP(Vector2 relativeCoP)
            {
                Vector2 size = GetSize();
                return 0.5f * new Vector2(size.x * relativeCoP.x, size.y * relativeCoP.y);
            }

            /// <summary>
            /// Return the relative CoP from a real one 
            /// </summary>
            /// <param name="realCOP"></param>
            /// <returns></returns>
            public Vector2 ConvertCoPInverted(Vector2 realCOP)
            {
                Vector2 size = GetSize();
                return new Vector2(realCOP.x / (size.x * 0.5f), realCOP.y/ (size.y * 0.5f));
            }

            private float GetCoPAxis(float leftDelta, float leftWeight, float rightDelta, float rightWeight, float size, float totalSpace)
            {
                if (leftWeight + rightWeight < 2)
                {
                    return 0.5f; // Centre
                }

                float z1 = (leftDelta * size / totalSpace);
                float z2 = 1 - (size / totalSpace) + (rightDelta * size / totalSpace);

                return Mathf.Lerp(z1, z2, rightWeight / (leftWeight + rightWeight));
            }

            // Compute the CoP from Vector2 two left and right platform input
            internal Vector2 ComputeCoP(Vector2 leftPlatformCoP, float leftWeight, Vector2 rightPlatformCoP, float rightWeight)
            {
                if (leftWeight + rightWeight == 0)
                    return Vector2.zero;

                Vector2 totalSize = GetSize();
                Vector2 a = (leftPlatformCoP + Vector2.one) / 2; // a = [0;1]
                Vector2 b = (rightPlatformCoP + Vector2.one) / 2; // b = [0;1]

                float aX = (a.x) * platformSize.x / totalSize.x;
                float aZ;
                if (platformSpace.y >= 0)
                {
                    aZ = (a.y) * platformSize.y / totalSize.y;
                }
                else
                {
                    aZ = 1 - (1 - a.y) * platformSize.y / totalSize.y;
                }

                float bX = 1 - (1 - b.x) * platformSize.x / totalSize.x;
                float bZ;
                if (platformSpace.y <= 0)
                {
                    bZ = (b.y) * platformSize.y / totalSize.y;
                }
                else
                {
                    bZ = 1 - (1 - b.y) * platformSize.y / totalSize.y;
                }

                return ((new Vector2(aX, aZ) * leftWeight + new Vector2(bX, bZ) * rightWeight) / (leftWeight + rightWeight)) * 2 - Vector2.one;
            }

            // return the total size of the two detection surfaces + physical spacing
            public Vector2 GetSize()
            {
                return platformSize + new Vector2(Mathf.Abs(platformSpace.x), Mathf.Abs(platformSpace.y));
            }
        }
        
        [System.Serializable]
        public class KalmanSettings
        {
            public KalmanFilter.KalmanModel model = KalmanFilter.KalmanModel.CONSTANT_JERK;
            public float processNoise = 0.01f;
            public float confidenceMeasure = 0.00121f;
            public float timeCoefficient = 1;
        }

        // CoP : Center of Pressure
        protected Vector2 _centerOfGravity;

        // Threads
        protected StateMachine _threadStateMachine;
        public PlatformSetting _platformModelSettings;

        // Initialize device
        public virtual void Initialize()
        {
            _threadStateMachine = new StateMachine(null);
        }

        // Called by the Manager
        public virtual void Activate()
        {

        }

        // Getter : State
        public virtual State GetState()
        {
            if (_threadStateMachine == null || !_threadStateMachine.IsRunning())
            {
                return State.Disabled;
            }
            return (State)_threadStateMachine.GetStateID();
        }

        // Rezero measurements on each surface
        public virtual void Tare()
        {
        }

        // Getter : Relative CoP for the whole platform [-1; 1]]
        public virtual Vector2 GetCoP()
        {
            Debug.LogWarning("GetCoP isn't defined. Please create an override!");

            return Vector2.zero;
        }

        public virtual Vector2 GetFlexibleModeCoP()
        {
            Debug.LogWarning("GetFlexibleModeCoP isn't defined. Please create an override!");

            return Vector2.zero;
        }

        // Getter : Total weight on the whole platform (in Newtons)
        public virtual float GetWeight()
        {
            Debug.LogWarning("GetWeight isn't defined. Please create an override!");

            GetState();

            return 0;
        }

        public virtual Vector2 RealCoP(Vector2 relativeCoP)
        {
            Debug.LogWarning("RealCoP isn't defined. Please create an override!");

            return Vector2.zero;
        }

        public virtual Vector2 RelativeCoP(Vector2 realCoP)
        {
            Debug.LogWarning("RelativeCoP isn't defined. Please create an override!");

            return Vector2.zero;
        }

        // Getter : Total size of the whole platform in meter
        public virtual Vector2 GetSize()
        {
            return _platformModelSettings.GetSize();
        }

        public bool WantsToQuit()
        {
            return QuitAllowed();
        }

        // Force closing device
        public virtual void ForcedClosure()
        {
        }

        // Return true if device authorized to close
        public virtual bool QuitAllowed(bool silentMode = false)
        {
            return true;
        }

        public void CloseDevice()
        {
        }
    }
}
