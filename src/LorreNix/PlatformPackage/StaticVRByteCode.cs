namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Enum of interfacing byte code for Static VR platform
    /// </summary>
    public enum StaticVRByteCode
    {
        /// <summary>
        /// Ask the device to send its reference number back
        /// </summary>
        GET_NAME = 0x08,

        /// <summary>
        /// Stop the communications from data_acquisition
        /// </summary>
        STOP_DATAFLOW = 0x10,

        /// <summary>
        /// start the communications from data_acquisition
        /// </summary>
        START_DATAFLOW = 0x11,

        /// <summary>
        /// Send these bytes to awake the device which might be in a low powered sleep mode
        /// </summary>
        KEEP_AWAKEN = 0x11,

        /// <summary>
        /// Change the frequency of the updates to the maximun available (75 Hz)
        /// </summary>
        SET_FREQUENCY_75HZ = 0x46,

        //This byte are used to verify the deveceice is on, this is for Solvira only
        START_SOLVIRA_PROTOCOL = 0x56
    }
}
