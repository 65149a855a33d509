/*
 * Internal PDF destination kinds, csNone through csFitR, numbered 0 to 5.
 */
namespace sharpPDF.Enumerators
{
    internal enum pdfDestinationType
    {
        csNone = 0,
        csXYZ = 1,
        csFit = 2,
        csFitH = 3,
        csFitV = 4,
        csFitR = 5
    }
}
