/*
 * Orders EntryData objects by score, highest first, for non-generic sorts.
 */
using System.Collections;

public class EntryComparer : IComparer
{
	public int Compare (object entry1, object entry2)
	{
		return ((EntryData)entry2).score - ((EntryData)entry1).score;
	}
}
