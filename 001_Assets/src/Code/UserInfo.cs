/// <summary>
/// A user's id, names and score, all held as strings.
/// </summary>
[System.Serializable]
public class UserInfo {
	public string id;
	public string firstName;
	public string lastName;
	public string score;
}
