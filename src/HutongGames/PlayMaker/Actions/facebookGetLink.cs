/*
 * Asks the Graph API for the logged-in user's /me record and copies its link field into an FSM
 * string variable. OnEnter starts the asynchronous request, or sends failed (finishing instead
 * when failed is unassigned) if no user is logged in. parseUserInfo is the callback that reads the
 * reply and sends the event.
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
	public class facebookGetLink : FsmStateAction
	{
		[ActionSection("INFORMATION")]	
		[UIHint(UIHint.Description)]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserLink;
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
			string link = null;
			
			// Both branches take result.Text, so an error reply is parsed too before the error
			// check below.
			if (result.Error != null) {
				response = result.Text;
			} else {
				response = result.Text;		
			}
			
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			
			// A missing key reads as null through IDictionary, and text that does not parse gives
			// a null dict. Both leave link null.
			if (dict != null && dict["link"] != null) {
				link = dict["link"].ToString();
			}
			
			
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else if (link == null) {
				Debug.Log ("Getting Link Failed");
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else {
				storeUserLink.Value = link;
				infoPreview = link;
				if (success != null) {
					Fsm.Event (success);
				}
			}
			
			// Finish runs only when both events are unassigned. If only one is assigned and the
			// other case happens, nothing is sent and the action keeps running.
			if (success == null && failed == null) {
				Finish ();
			}
			
			
		}
	}
}
