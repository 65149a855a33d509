using UnityEngine;
using LorreNix.PlatformPackage;

//! @brief   This class holds all the physical measurements of the platform
public static class PlatformDimensions
{
    //!@brief Returns a Vector2 with dimentions that are coherent with the current concept 
    public static Vector2 singleSensorsCenters
    {
        get
        {
            var vrSize = StaticVR.GetSize() / 10f;
            var platformSpace    = StaticVR_Manager.CurrentForcePlateDevice?._platformModelSettings.platformSpace 
                                 ?? Vector2.zero;
            return new Vector2(vrSize.x - platformSpace.x, vrSize.y);
        }
    }

    public static Vector2 sensorArea => StaticVR.GetSize() / 10f;

    public static float height = 3.2f; //  Height in cm
    public static Vector2 coord_frontLeft = new Vector2(0, 1);
    public static Vector2 coord_frontRight = new Vector2(1, 1);
    public static Vector2 coord_backLeft = new Vector2(0, 0);
    public static Vector2 coord_backRight = new Vector2(1, 0);
}
