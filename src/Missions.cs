/*
 * Holds one mission's data and saves or loads lists of missions as PlayerPrefs strings. Each
 * mission becomes a JsonUtility JSON object, and a list is stored as those objects joined by "#",
 * so GetMissionsList reverses SaveMissionsList. SetMissionsList seeds ten default missions into
 * the "missions list" key. Callers create a throwaway instance with the parameterless constructor
 * to reach these methods.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Missions
{
	public int id;
	public string title;
	/// <summary>
	/// from is the current progress and to is the target, and a "*" in the title is displayed as
	/// the value of to.
	/// </summary>
	public int from;
	public int to;
	public string keyWord;

	public Missions()
	{
	}

	public Missions(int _id, string _title, int _from, int _to, string _keyWord)
	{
		id = _id;
		title = _title;
		from = _from;
		to = _to;
		keyWord = _keyWord;
	}

	public string MissionToString()
	{
		return "Title " + title + ", from = " + from + ", to = " + to;
	}

	public List<Missions> GetMissionsList(string key)
	{
		List<Missions> missionsList = new List<Missions> ();
		string missionsString = PlayerPrefs.GetString (key);
		// A "#" inside any saved text field would split an entry apart, so titles and key words
		// must not contain one.
		string[] missionsJson = missionsString.Split("#".ToCharArray());

		for (int i = 0; i < missionsJson.Length; i++) 
		{
			missionsList.Add (JsonUtility.FromJson<Missions> (missionsJson [i]));
		}

		return missionsList;
	}

	public void SetMissionsList()
	{
		List<Missions> missionsList = new List<Missions> ();

		// Every default mission starts with progress 0.
		missionsList.Add(new Missions (0, "Use * Super punch", 0, 1, "super punch"));
		missionsList.Add(new Missions (1, "Kill * enemies", 0, 10, "kill enemy"));
		missionsList.Add(new Missions (2, "Collect * coins", 0, 5, "coin"));
		missionsList.Add(new Missions (3, "Get * boost", 0, 1, "boost"));
		missionsList.Add(new Missions (4, "Get * Time freezer", 0, 1, "time freezer"));
		missionsList.Add(new Missions (5, "Get * Extra live", 0, 1, "extra live")); 
		missionsList.Add(new Missions (6, "Get * Coin doubler", 0, 1, "coin doubler"));
		missionsList.Add(new Missions (7, "Get * Shield", 0, 1, "shield"));
		missionsList.Add(new Missions (8, "Get * Magnet", 0, 1, "magnet"));
		missionsList.Add(new Missions (9, "Kill * enemies without collecting coins", 0, 10, "kill enemy no coin"));

		foreach (Missions m in missionsList) 
		{
			Debug.Log ("Mission list " + m.MissionToString());
		}

		Debug.Log ("Mission list size = " + missionsList.Count ());
		SaveMissionsList (missionsList, "missions list");
	}

	public void SaveMissionsList(List<Missions> missionsList, string key)
	{
		string missionsString = string.Empty;

		foreach (Missions m in missionsList) 
		{
			// Comparing each element by reference with the last one puts separators only between
			// entries, so three missions give "{...}#{...}#{...}".
			if (m != missionsList.Last ()) 
			{
				missionsString += JsonUtility.ToJson (m) + "#";
			} 
			else 
			{
				missionsString += JsonUtility.ToJson (m);
			}
		}

		PlayerPrefs.SetString (key, missionsString);
	}
}
