/*
 * Keeps a list of boost records in PlayerPrefs as one string. Each record is written as JSON and
 * the records are joined with '#'. Reading splits the string on '#' and parses each piece back.
 * SetBoostsList seeds six records under the key "boosts list", with ids 0 to 5, each at level 1
 * and costing 100 coins.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Boosts
{
	public int id;
	public string title;
	public int level;
	public int coinCost;

	public Boosts()
	{
	}

	public Boosts(int _id, string _title, int _level, int _coinCost)
	{
		id = _id;
		title = _title;
		level = _level;
		coinCost = _coinCost;
	}

	public List<Boosts> GetBoostsList(string key)
	{
		return PlayerPrefs.GetString (key).Split ('#').Select (JsonUtility.FromJson<Boosts>).ToList ();
	}

	public void SetBoostsList()
	{
		List<Boosts> boostsList = new List<Boosts> ();

		boostsList.Add(new Boosts (0, "Super punch", 1, 100));
		boostsList.Add(new Boosts (1, "Time freezer", 1, 100));
		boostsList.Add(new Boosts (2, "Extra live", 1, 100));
		boostsList.Add(new Boosts (3, "Coin doubler", 1, 100));
		boostsList.Add(new Boosts (4, "Shield", 1, 100));
		boostsList.Add(new Boosts (5, "Magnet", 1, 100));

		SaveBoostsList (boostsList, "boosts list");
	}

	public void SaveBoostsList(List<Boosts> boostsList, string key)
	{
		PlayerPrefs.SetString (key, string.Join ("#", boostsList.Select (JsonUtility.ToJson)));
	}
}
