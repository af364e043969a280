/// <summary>
/// Row data of a scroll list; each UIInScrollListUnit casts it back to the type it shows.
/// </summary>
public interface UIInScrollListUnitDataInterface
{
}
