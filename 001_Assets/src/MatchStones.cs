/*
 * Collects up to seven distinct stone IDs with their positions; GetCenter averages the stored
 * positions.
 */
using UnityEngine;

public class MatchStones
{
	public int count;

	public int[] stones = new int[7];

	public Vector3[] positions = new Vector3[7];

	public Vector3 GetCenter()
	{
		Vector3 vector = Vector3.zero;
		for (int i = 0; i < this.count; i++)
		{
			vector += this.positions[i];
		}
		return vector / this.count;
	}

	public void AddNewStone(int ID, Vector3 position)
	{
		// A linear scan rejects an ID already stored, so count tracks distinct IDs.
		for (int i = 0; i < this.count; i++)
		{
			if (this.stones[i] == ID)
			{
				return;
			}
		}
		this.stones[this.count] = ID;
		this.positions[this.count] = position;
		this.count++;
	}
}
