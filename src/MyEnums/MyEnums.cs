/*
 * Declares block colours and analytics events; None comes first, so it is the zero default.
 */
namespace MyEnums
{
	// General-purpose enumerations.
	
	#region General
	
	public enum BlockColor
	{
		None,
		Blue,
		Green,
		Purple,
		Red,
		Orange
	}
	
	public enum AnalyticsEvent
	{
		RateOnGooglePlay,
		RateOnAppStore,
		FollowUs
	}

	#endregion
}
