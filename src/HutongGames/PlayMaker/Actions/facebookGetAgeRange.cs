/*
 * Requests the logged-in user's /me record from the Facebook Graph API and stores its age_range
 * field as text in an FSM string variable. OnEnter starts the asynchronous call, or sends failed
 * (finishing instead when failed is unassigned) if no user is logged in. parseUserInfo runs later
 * as the callback: it deserializes the reply with MiniJSON and chooses between isSet, notSet and
 * failed.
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
	public class facebookGetAgeRange : FsmStateAction
	{
		[ActionSection("INFORMATION")]	
		[UIHint(UIHint.Description)]
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserAgeRange;
		[ActionSection("EVENTS")]
		public FsmEvent notSet;
		public FsmEvent isSet;
		public FsmEvent failed;
		
		[UIHint(UIHint.Description)]
		public string des1 = "Use this only when user is Logged-In successfully";
		
		public override void OnEnter()
		{
			if (FB.IsLoggedIn) {
				FB.API("/me", Facebook.HttpMethod.GET, parseUserInfo, null);
			}else{
				Debug.LogWarning ("This action only can be called after Loggin isSetfully");	
				if (failed != null){
					Fsm.Event (failed);
				}else{
					Finish();
				}
			}
			
		}
		
		void parseUserInfo (FBResult result){
			string response;
			string ageRange = null;
			
			// With failed unassigned, an error reply falls through and is still parsed, then
			// reaches the error branch below, which sends notSet.
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
					return;
				}
			}
			
			response = result.Text;
			
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			if (dict != null && dict["age_range"] != null) {
				ageRange = dict["age_range"].ToString();
			}
			
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (notSet != null) {
					Fsm.Event (notSet);
				}
			} else if (ageRange == null) {
				Debug.Log ("ageRange is not Set in this user");
				// A missing age_range is stored as the literal "notSet" rather than null, so later
				// states can test the variable's text.
				storeUserAgeRange.Value = "notSet";
				infoPreview = "notSet";
				if (notSet != null) {
					Fsm.Event (notSet);
				}
			} else {
				storeUserAgeRange.Value = ageRange;
				infoPreview = ageRange;
				if (isSet != null) {
					Fsm.Event (isSet);
				}
			}
			
			// Finish runs here only when all three events are unassigned.
			if (isSet == null && failed == null && notSet == null) {
				Finish ();
			}
			
			
		}
	}
}
