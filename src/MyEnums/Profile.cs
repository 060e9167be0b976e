/*
 * Declares online status events and login error codes for the profile.
 */
namespace MyEnums
{
    #region Profile

    public enum OnlineStatusEvent
    {
        LoggedIn, LoggedOut, Authenticating, Faulted
    }

    public enum ErrorCode 
	{ 
		FacebookLogin, ParseLogin
	}

    #endregion
}
