/*
 * Keeps a running step total per user id in memory and writes the whole map to a binary file in
 * the users data folder after every addition. The file holds a 32-bit count followed by that many
 * pairs of 32-bit user id and step value; loadFromCache reads the same layout back. Read and write
 * errors are logged as warnings, not thrown.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;


#region User Team's Step Count Data Management

[Serializable]
public class UserStepCountDataSet
{
	#region serve data memory
	protected Dictionary<int/*user id*/, int/* step count value*/> mUserStepCounts = new Dictionary<int, int> ();
	#endregion

	#region data interface
	public UserStepCountDataSet()
	{
	}

	public void addUserStepCount(int userID, int value)
	{
		if( mUserStepCounts.ContainsKey( userID ) )
		{
			// Adds to the existing total: for example, 100 and then 50 for one user gives 150.
			mUserStepCounts[ userID ] += value;
		}
		else
		{
			mUserStepCounts.Add ( userID, value );
		}
		// Saving on every call keeps the file current if the app is killed.
		saveCache ();
	}
	#endregion

	#region disk I/O
	// saving data to disk is important, in backgrounds, or some other situations(application turn-off or killed)
	private static readonly string LocalCacheFile = "UserStepCount.bin";

	public void loadFromCache()
	{
		// Cleared first, so a missing or unreadable file leaves the map empty.
		mUserStepCounts.Clear ();
		
		string path = GlobalSettings.GetUsersDataFolder () + LocalCacheFile;
		if (File.Exists (path)) {
			FileStream file = File.Open(path, FileMode.Open);
			try
			{
				BinaryReader reader = new BinaryReader(file);
				// Filled in a separate dictionary and swapped in only after every pair is read.
				Dictionary<int, int> loaded = new Dictionary<int, int>();
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					int userID = reader.ReadInt32();
					int value = reader.ReadInt32();
					// A repeated user id in the file keeps its last value.
					loaded[userID] = value;
				}
				mUserStepCounts = loaded;
			}
			catch ( System.Exception e)
			{
				Debug.LogWarning( "Read Error:"+e.Message+" From file:"+path );
			}
			finally
			{
				file.Close();
			}
		} 
	}
	
	// save when we goto background, or we quit the session.
	public void saveCache()
	{
		string path = GlobalSettings.GetUsersDataFolder () + LocalCacheFile;
		try
		{
			// The old file is deleted and a new one created, so each save writes the whole map.
			if (File.Exists(path))
				File.Delete(path);
			FileStream file = File.Create(path);
			BinaryWriter writer = new BinaryWriter(file);
			// The count comes first so the reader knows how many pairs follow.
			writer.Write(mUserStepCounts.Count);
			foreach (KeyValuePair<int, int> pair in mUserStepCounts)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
			writer.Flush();
			file.Close ();
		}
		catch( System.Exception e )
		{
			Debug.LogWarning ( "Save User Step Counts Data file failed:" + path + ". Exception:"+e.Message );
		}
	}


	#endregion
}

#endregion
