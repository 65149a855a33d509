/*
 * Line styles numbered from csNormal = 0 to csOutlinedBig = 3.
 */
namespace sharpPDF.Enumerators
{
    public enum predefinedLineStyle
    {
        csNormal = 0,
        csOutlinedSmall = 1,
        csOutlined = 2,
        csOutlinedBig = 3
    }
}
