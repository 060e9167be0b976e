/*
 * Fetches the logged-in user's /me record through the Facebook Graph API. It copies id, name,
 * first and last name, link, gender, locale and age range into separate FSM string variables.
 * OnEnter clears the preview and starts the asynchronous request. parseUserInfo is the callback:
 * it deserializes the MiniJSON reply, fills every variable and builds a multi-line preview string.
 * success or failed is sent afterwards, and the action finishes by itself only when neither event
 * is assigned.
 */
using UnityEngine;
using System;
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
	public class facebookGetAllPublicProfile : FsmStateAction
	{
		[UIHint(UIHint.Comment)]
		[ActionSection("INFORMATION")]	
		public string infoPreview;
		[UIHint(UIHint.Variable)]
		public FsmString storeID;
		[UIHint(UIHint.Variable)]
		public FsmString storeUserName;
		[UIHint(UIHint.Variable)]
		public FsmString storeFirstname;
		[UIHint(UIHint.Variable)]
		public FsmString storeLastName;
		[UIHint(UIHint.Variable)]
		public FsmString storeLink;
		[UIHint(UIHint.Variable)]
		public FsmString storeGender;
		[UIHint(UIHint.Variable)]
		public FsmString storeLocale;
		[UIHint(UIHint.Variable)]
		public FsmString storeAgeRange;
		[ActionSection("EVENTS")]
		public FsmEvent success;
		public FsmEvent failed;
		
		[UIHint(UIHint.Description)]
		public string des1 = "Use this only when user is Logged-In successfully";
		
		public override void OnEnter()
		{
			// Cleared first so the inspector does not keep showing an earlier run's profile while
			// the request is pending.
			infoPreview = null;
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
			// Both branches read result.Text, so the reply is deserialized even on error; dict is
			// used only when Error is null.
			if (result.Error != null) {
				response = result.Text;
			} else {
				response = result.Text;		
			}
			
			IDictionary dict = Json.Deserialize(response) as IDictionary;
			
			if (result.Error != null) {
				Debug.Log ("Error Response:\n" + result.Error);
				if (failed != null) {
					Fsm.Event (failed);
				}
			} else {

				// id and name are always in the response. A field that the user's permissions leave out
				// is stored as null, and a missing age_range as "notSet".
				storeID.Value = dict["id"].ToString();
				storeUserName.Value = dict["name"].ToString();
				storeFirstname.Value = dict["first_name"] != null ? dict["first_name"].ToString() : null;
				storeLastName.Value = dict["last_name"] != null ? dict["last_name"].ToString() : null;
				storeLink.Value = dict["link"] != null ? dict["link"].ToString() : null;
				storeGender.Value = dict["gender"] != null ? dict["gender"].ToString() : null;
				storeLocale.Value = dict["locale"] != null ? dict["locale"].ToString() : null;
				if(dict["age_range"] != null){
					storeAgeRange.Value = dict["age_range"].ToString();
				}else{
					storeAgeRange.Value = "notSet";
				}
				// Null fields join as empty text, so a missing first name shows as "First Name: "
				// with nothing after it.
				infoPreview = 
					"ID: " + storeID.Value +
					"\nName: " + storeUserName.Value +
					"\nFirst Name: " + storeFirstname.Value +
					"\nLast Name: " + storeLastName.Value +
					"\nLink: " + storeLink.Value +
					"\nGender: " + storeGender.Value +
					"\nLocale: " + storeLocale.Value +
					"\nAge Range: " + storeAgeRange.Value;
				if (success != null) {
					Fsm.Event (success);
				}
			}
			
			if (success == null && failed == null) {
				Finish ();
			}


		}
	}
}
