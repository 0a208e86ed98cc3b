/// <summary>
/// Pairs a name with an integer score for one high-score entry.
/// </summary>
public class EntryData
{
	public string name;
	public int score;
}
