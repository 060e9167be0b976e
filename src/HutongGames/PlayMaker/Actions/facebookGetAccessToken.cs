/*
 * Reads the Facebook SDK's current access token into an FSM string variable when a user is logged
 * in, and logs a warning otherwise. OnEnter does this read at once, with no request, and then
 * calls checkEvent to pick the event or finish.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.Extensions;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Facebook Actions")]
	[Tooltip("Require User Loggin with permissions")]
	public class facebookGetAccessToken : FsmStateAction
	{
		[ActionSection("INFORMATION")]	
		[UIHint(UIHint.Description)]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeAccessToken;
		[ActionSection("EVENTS")]
		public FsmEvent success;
		public FsmEvent failed;
		
		[UIHint(UIHint.Description)]
		public string des1 = "Use this only when user is Logged-In successfully";
		
		public override void OnEnter()
		{
			if (FB.IsLoggedIn) {
				storeAccessToken.Value = FB.AccessToken;
				infoPreview = storeAccessToken.Value;
			}else{
				Debug.LogWarning ("This action only can be called after Loggin successfully");	
			}
			checkEvent();
		}
		
		/// <summary>
		/// Tests FB.AccessToken itself, not the login state. So with both events assigned exactly
		/// one fires, and Finish runs only when neither is assigned.
		/// </summary>
		void checkEvent(){
			if (success != null && FB.AccessToken != null) {
				Fsm.Event(success);
			}
			if (failed != null && FB.AccessToken == null) {
				Fsm.Event(failed);
			}
			
			if (success == null && failed == null) {
				Finish();	
			}
		}

	}
}
