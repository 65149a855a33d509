/*
 * Internal contract for PDF objects that render themselves as text.
 */
namespace sharpPDF
{
    internal interface IWritable
    {
        string getText();
    }
}
