/*
 * Interface for objects exposing a read/write LanguageSourceData property.
 */
namespace I2.Loc
{
    public interface ILanguageSource
    {
        LanguageSourceData SourceData { get; set; }
    }
}
