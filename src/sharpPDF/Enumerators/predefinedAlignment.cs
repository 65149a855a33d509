namespace sharpPDF.Enumerators
{
    /// <summary>
    /// Predefined alignment types.
    /// </summary>
    public enum predefinedAlignment
    {
        /// <summary>
        /// Align left.
        /// </summary>
        csLeft = 0,
        /// <summary>
        /// Align right.
        /// </summary>
        csRight = 1,
        /// <summary>
        /// Align to the center.
        /// </summary>
        csCenter = 2
    }
}
