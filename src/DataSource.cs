using System.Collections.Generic;
using UnityEngine;

/// <summary>Base class for file loader and data stream</summary>
public abstract class DataSource : MonoBehaviour
{
    /// <summary>Save downloaded data for debugging</summary>
    public abstract bool WriteVEBinary();

	/// <summary>false until we have at least one set of data from the remote source</summary>
	public abstract bool IsSetup { get; }

    /// <summary>Is there new boat data for us to process</summary>
    public abstract bool HasLatestData { get; }

    /// <summary>Have we fully processed the latest data from Model Service</summary>
    public abstract bool HasAllData { get; }

    /// <summary>Does the source provide boat race position or is it provided by ourselves</summary>
    public abstract bool CalculatedLeaderboard { get; }
    
    /// <summary>Default class</summary>
    public abstract int DefaultClassID { get; }

    /// <summary>Clear all the current and target information for each boat.  Keep the boats ready for data</summary>
    public abstract void ClearAllTargets();

    /// <summary>Return the list of valid boats in the race</summary>
    public abstract Dictionary<int, IObjectData> BoatDataList { get; }

    /// <summary>Get the boat data list from the source directly</summary>
    public abstract List<IObjectData> GetBoatDataList();

	/// <summary>
	/// Waypoint counterpart of GetBoatDataList.
	/// </summary>
	public abstract List<IObjectData> GetWaypointDataList();

	/// <summary>Maximum acceptable race time</summary>
	public abstract int RaceTimeMax { get; }

	/// <summary>Minimum acceptable race time</summary>
	public abstract int RaceTimeMin { get; }
	
	/// <summary>
	/// Race times above are ints; RealStartTime is kept separate from RaceTimeMin and RaceTimeMax.
	/// </summary>
	public abstract int RealStartTime { get; }

}
