using MyEnums;

/// <summary>
/// Records the player's taps. No analytics service is attached: each tap is logged.
/// </summary>
public class AnalyticsManager {

	private static AnalyticsManager _instance;

	public static AnalyticsManager instance {
		get {
			if (_instance == null) {
				_instance = new AnalyticsManager();
			}
			return _instance;
		}
	}

	public void Clicked(Scene scene, TrackedButton button, string detail = null) {
		if (detail == null) {
			DebugUtils.Log("AnalyticsManager.Clicked: scene={0}, button={1}", scene, button);
		}
		else {
			DebugUtils.Log("AnalyticsManager.Clicked: scene={0}, button={1}, detail={2}", scene, button, detail);
		}
	}
}
