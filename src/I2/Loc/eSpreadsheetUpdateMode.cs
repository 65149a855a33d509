/*
 * Enum of four spreadsheet update modes; None is the default 0.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}
