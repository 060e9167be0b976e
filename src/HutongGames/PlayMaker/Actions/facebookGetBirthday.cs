/*
 * Requests the logged-in user's Graph API record and stores its birthday field in an FSM string
 * variable, then sends success or failed. OnEnter starts the call, or reports failure at once when
 * no user is logged in. parseUserInfo handles the reply.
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
	public class facebookGetBirthday : FsmStateAction
	{
		[ActionSection("INFORMATION")]	
		[UIHint(UIHint.Description)]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserBirthday;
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
				Debug.LogWarning ("Require Loggin successfully");	
				if (failed != null){
					Fsm.Event (failed);
				}else{
					Finish();
				}
			}
			
		}
		
		void parseUserInfo (FBResult result){
			string response;
			string birthday = null;
			if (result.Error != null) {
				response = result.Text;
			} else {
				response = result.Text;		
			}
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			// A response without birthday, an error reply included, fires failed here and ends the
			// callback, or finishes the action when failed is unassigned.
			if(dict["birthday"] == null){
				if (failed != null){
					Fsm.Event (failed);
					return;
				}else{
					// With failed unassigned, the action finishes here but execution goes on.
					// birthday stays null, so the later branches send nothing, and Finish is
					// called again at the end if success is also unassigned.
					Finish();
				}
			}else{
				birthday = dict["birthday"].ToString();	
			}
			
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else if (birthday == null) {
				Debug.Log ("Getting birthday Failed");
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else {
				// The variable and preview are set only for a reply with no error that contains
				// the birthday field.
				storeUserBirthday.Value = birthday;
				infoPreview = birthday;
				Debug.Log("birthday" +birthday);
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
