namespace sharpPDF.Enumerators
{
    /// <summary>
    /// Marker styles.
    /// </summary>
    public enum predefinedMarkerStyle
    {
        /// <summary>
        /// Arabic numbers.
        /// </summary>
        csArabic = 1,
        /// <summary>
        /// Roman numbers.
        /// </summary>
        csRoman = 2
    }
}
