/*
 * Asks the Graph API for the logged-in user's /me record and copies its locale field into an FSM
 * string variable. OnEnter starts the asynchronous call, or sends failed (finishing instead when
 * failed is unassigned) if no user is logged in. parseUserInfo is the callback that reads the
 * reply and sends success or failed.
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
	public class facebookGetLocale : FsmStateAction
	{
		[ActionSection("INFORMATION")]	
		[UIHint(UIHint.Description)]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserLocale;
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
			string locale = null;
			if (result.Error != null) {
				response = result.Text;
				// On an error result, failed is fired here and the reply is not parsed.
				if (failed != null){
					Fsm.Event(failed);
					return;
				}
			} else {
				response = result.Text;		
			}
			
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			// A missing key reads as null through IDictionary, and text that does not parse gives
			// a null dict. Both leave locale null.
			if (dict != null && dict["locale"] != null) {
				locale = dict["locale"].ToString();
			}
			
			// An error reply reaches this point only when failed is unassigned, so this branch
			// then just logs.
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else if (locale == null) {
				Debug.Log ("Getting Locale Failed");
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else {
				// The variable and preview change only for a reply that has a locale field;
				// otherwise they keep their earlier values.
				storeUserLocale.Value = locale;
				infoPreview = locale;
				if (success != null) {
					Fsm.Event (success);
				}
			}
			
			// Finish runs here only when neither event is assigned.
			if (success == null && failed == null) {
				Finish ();
			}
			
			
		}
	}
}
