namespace sharpPDF.Enumerators
{
    /// <summary>
    /// Predefined font types.
    /// </summary>
    public enum predefinedFont
    {
        /// <summary>
        /// Helvetica font.
        /// </summary>
        csHelvetica = 1,
        /// <summary>
        /// Helvetica bold font.
        /// </summary>
        csHelveticaBold = 2,
        /// <summary>
        /// Helvetica oblique font.
        /// </summary>
        csHelveticaOblique = 3,
        /// <summary>
        /// Helvetica bold oblique font.
        /// </summary>
        csHelvetivaBoldOblique = 4,
        /// <summary>
        /// Courier font.
        /// </summary>
        csCourier = 5,
        /// <summary>
        /// Courier bold font.
        /// </summary>
        csCourierBold = 6,
        /// <summary>
        /// Courier oblique.
        /// </summary>
        csCourierOblique = 7,
        /// <summary>
        /// Courier bold oblique.
        /// </summary>
        csCourierBoldOblique = 8,
        /// <summary>
        /// Times font.
        /// </summary>
        csTimes = 9,
        /// <summary>
        /// Times bold.
        /// </summary>
        csTimesBold = 10,
        /// <summary>
        /// Times oblique.
        /// </summary>
        csTimesOblique = 11,
        /// <summary>
        /// Times bold oblique.
        /// </summary>
        csTimesBoldOblique = 12
    }
}
