using System.Text.RegularExpressions;

/// <summary>
/// One race of an event's RacesList.dat: the race file's name and the fields read after it.
/// </summary>
public class MatchEntry
{
	public string dataFile;
	public string match;
	public string race;
	public string raceNameA;
	public string raceNameB;
	public string raceInfoA;
	public string raceInfoB;
	public string raceInfoC;
	public string date;
	public string dayOfWeek;
	public string startTime;
	public int yacht0;
	public int yacht1;

	public MatchEntry(string dataFile)
	{
		this.dataFile = dataFile;
	}

	/// <summary>
	/// Race names, date and start time on one line; missing fields are left out.
	/// </summary>
	public string menuLabel()
	{
		return Regex.Replace(raceNameA + " " + raceNameB + " " + date + " " + startTime, @"\s+", " ").Trim();
	}

	public string popUp()
	{
		return raceInfoA + "\n" + raceInfoB + "\n" + raceInfoC;
	}

	/// <summary>
	/// The two yachts' team names (Y0 and Y1 index teamNames) above the race info.
	/// </summary>
	public string popUp(string[] teamNames)
	{
		return teamNames[yacht0] + " v " + teamNames[yacht1] + "\n" + popUp();
	}
}
