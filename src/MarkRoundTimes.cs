/// <summary>
/// Rounding times of a race's marks, by mark number. The array grows as marks are set; a mark
/// not reached holds 100000, and getMark gives 100000 for any mark outside the array.
/// </summary>
public class MarkRoundTimes
{
	public float[] marks = new float[0];

	public float getMark(int i)
	{
		if (i < 0 || i >= marks.Length)
			return 100000;
		return marks[i];
	}

	public void setMark(int i, float tm)
	{
		if (i >= marks.Length)
		{
			int n = marks.Length;
			System.Array.Resize(ref marks, i + 1);
			for (; n < i; n++)
				marks[n] = 100000;
		}
		marks[i] = tm;
	}

	// Keeps the earlier of the stored and the new time.
	public void setMarkIfLT(int i, float tm)
	{
		if (tm < getMark(i))
			setMark(i, tm);
	}

	// The last mark reached by time t, or 0 before the first.
	public int getMarkAtTime(float t)
	{
		int m = 0;
		for (int i = 0; i < marks.Length; i++)
		{
			if (marks[i] <= t)
				m = i;
		}
		return m;
	}
}
