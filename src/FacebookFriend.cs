/// <summary>
/// A friend from the player's Facebook friend list.
/// </summary>
public class FacebookFriend {

	public string FacebookId { get; set; }
	public string Name { get; set; }

	public FacebookFriend(string facebookId, string name) {
		FacebookId = facebookId;
		Name = name;
	}
}
