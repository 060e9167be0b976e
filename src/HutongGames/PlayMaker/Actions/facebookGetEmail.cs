/*
 * Requests the logged-in user's Graph API record and stores its email field in an FSM string
 * variable, sending success or failed. OnEnter starts the asynchronous call, or reports failure at
 * once when no user is logged in. parseUserInfo is the callback that reads the reply.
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
	public class facebookGetEmail : FsmStateAction
	{
		[UIHint(UIHint.Description)]
		[ActionSection("INFORMATION")]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserEmail;
		[ActionSection("EVENTS")]
		public FsmEvent success;
		public FsmEvent failed;
		
		[UIHint(UIHint.Description)]
		public string des1 = "Use this only when user is Logged-In successfully";
		
		public override void OnEnter()
		{
			if (FB.IsLoggedIn) {
				FB.API("me/", Facebook.HttpMethod.GET, parseUserInfo, null);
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
			string email = null;
			
			if (result.Error != null) {
				response = result.Text;
			} else {
				response = result.Text;		
			}
			
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			// A response without email, an error reply included, fires failed here and ends the
			// callback, or finishes the action when failed is unassigned.
			if(dict["email"] == null){
				if (failed != null){
					Fsm.Event (failed);
					return;
				}else{
					// With failed unassigned, the action finishes here and execution continues.
					// email stays null, so no event is sent below, and Finish runs again at the
					// end if success is also unassigned.
					Finish();
				}
			}else{
				email = dict["email"].ToString();	
			}
			
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else if (email == null) {
				Debug.Log ("Getting Email Failed");
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else {
				// Reached only for a reply with no error that contains the email field.
				storeUserEmail.Value = email;
				infoPreview = email;
				if (success != null) {
					Fsm.Event (success);
				}
			}
			
			// The action finishes itself only when both events are unassigned.
			if (success == null && failed == null) {
				Finish ();
			}
			
			
		}
	}
}
