/// <summary>
/// Holds one player's race profile and converts it to and from a flat object array by reflection,
/// one slot per public instance field, in the order GetFields returns them.
/// </summary>
public class NetworkPlayerData
{
	public string username;
	public string inventory;
	public int level;
	public int league_id;
	public string pet_id;
	public bool bot;

	public int kills;
	public int death_by_weapon;

	public int games_played;
	public int place_finished_1;
	public int place_finished_2;
	public int place_finished_3;
	public int place_finished_4;

	public object[] Serialize()
	{
		System.Reflection.FieldInfo[] fields = GetType().GetFields();
		object[] serializedData = new object[fields.Length];
		int count = 0;

		foreach(System.Reflection.FieldInfo field in fields)
		{
			serializedData[count++] = field.GetValue(this);
		}

		return serializedData;
	}

	/// <summary>
	/// data must match Serialize's layout; a shorter array throws IndexOutOfRangeException, and a
	/// value of the wrong type makes SetValue throw.
	/// </summary>
	public NetworkPlayerData Deserialize(object[] data)
	{
		System.Reflection.FieldInfo[] fields = GetType().GetFields();
		int count = 0;

		foreach(System.Reflection.FieldInfo field in fields)
		{
			field.SetValue(this, data[count++]);
		}

		return this;
	}
}
