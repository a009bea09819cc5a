/// <summary>
/// Single member MCSV, value 0, which is also the default.
/// </summary>
public enum TranslationTable
{
	MCSV,
}
