/*
 * Asks the Graph API for the logged-in user's /me record and copies first_name into an FSM string
 * variable. OnEnter starts the asynchronous request, or sends failed (finishing instead when
 * failed is unassigned) if no user is logged in. parseUserInfo is the callback that reads the
 * reply and picks the event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.Extensions;

using Facebook.MiniJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Facebook Actions")]
	[Tooltip("Require User Loggin with permissions")]
	public class facebookGetFirstName : FsmStateAction
	{
		[UIHint(UIHint.Description)]
		[ActionSection("INFORMATION")]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserFirstName;
		[ActionSection("EVENTS")]
		public FsmEvent success;
		public FsmEvent failed;
		
		[UIHint(UIHint.Description)]
		public string des1 = "Use this only when user is Logged-In successfully";
		
		public override void OnEnter()
		{
			if (FB.IsLoggedIn) {
				FB.API("/me", Facebook.HttpMethod.GET, parseUserInfo, null);
			}else{
				Debug.LogWarning ("This action only can be called after Loggin successfully");	
				if (failed != null){
					Fsm.Event (failed);
				}else{
					Finish();
				}
			}
			
		}
		
		void parseUserInfo (FBResult result){
			string response;
			string firstName = null;
			
			// Both branches take result.Text, so an error reply is parsed too; the error check
			// comes only after parsing.
			if (result.Error != null) {
				response = result.Text;
			} else {
				response = result.Text;		
			}
			
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			
			// A missing key reads as null through IDictionary, and text that does not parse gives
			// a null dict. Both leave firstName null.
			if (dict != null && dict["first_name"] != null) {
				firstName = dict["first_name"].ToString();
			}
			
			
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else if (firstName == null) {
				Debug.Log ("Getting First Name Failed");
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else {
				storeUserFirstName.Value = firstName;
				infoPreview = firstName;
				if (success != null) {
					Fsm.Event (success);
				}
			}
			
			// Finish runs only when both events are unassigned. If only one is assigned and the
			// other case happens, no event is sent and the action keeps running.
			if (success == null && failed == null) {
				Finish ();
			}
			
			
		}
	}
}
