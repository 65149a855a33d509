/*
 * Contract for objects that supply a PDF destination value as a string.
 */
namespace sharpPDF
{
    public interface IPdfDestination
    {
        string getDestinationValue();
    }
}
