using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Facebook Actions")]
	[Tooltip("Require User Loggin with permissions")]

	public class facebookGetMultiFriendsToHashTable : FsmStateAction
	{

		[CheckForComponentAttribute(typeof(PlayMakerHashTableProxy))]
		[RequiredField]
		public FsmOwnerDefault theOwner;
		
		private PlayMakerHashTableProxy theHashTable;

		
		[RequiredField]
		[ActionSection("EVENTS")]
		public FsmEvent failed;
		[RequiredField]
		public FsmEvent success;

		[UIHint(UIHint.Description)]
		public string des1 = "Require: Logged-In, public_action, user_friends. Auto parse Name - ID to HashTable in pair";
		
		[ActionSection("SETTINGS")]
		public FsmInt numberOfFriends = 10;
		
		[UIHint(UIHint.Description)]
		public string des2 = "Get friends of all App Users in Friend List. Max 100 results";

		
		public override void OnEnter()
		{
			if(FB.IsLoggedIn)
			{
				theHashTable = Fsm.GetOwnerDefaultTarget(theOwner).GetComponent<PlayMakerHashTableProxy>();
				retried = false;
				// Only the signed-in branch sends a request; signed out, failed is sent.
				FB.API ("/me?fields=id,first_name,friends.limit("+ numberOfFriends.Value +").fields(first_name,id)", HttpMethod.GET, APICallback, null);
			}
			else 
			{
				UnityEngine.Debug.LogWarning ("This action only can be called after Loggin successfully");
				Fsm.Event (failed);
			}
		}

		static List<object> friends = null;
		bool retried;

		void APICallback (FBResult result)
		{
			Util.Log ("APICallback");

			if (result.Error != null) {
				Util.LogError (result.Error);
				
				// On a first error the request is sent again once, with a limit of 100 and the same
				// callback; a second error sends the failed event.
				if (retried) {
					Fsm.Event (failed);
					return;
				}
				retried = true;
				FB.API ("/me?fields=id,first_name,friends.limit(100).fields(first_name,id)", HttpMethod.GET, APICallback, null);
				return;
			}
			
			friends = Util.DeserializeJSONFriends (result.Text);
			
			var num_friends = Enumerable.Count (friends);
			
			for (int i = 0; i < num_friends; i++) 
			{
				Dictionary<string,object> friend = (Dictionary<string,object>) friends[i];

				// Keys are first names: of two friends with the same first name, or a table filled
				// by an earlier run, the last id written is kept.
				theHashTable.hashTable[(string) friend["first_name"]] = (string) friend["id"];
			}

			// Errors have returned above, so only success can be sent here.
			if (result.Error == null)
			{
				Fsm.Event (success);
			}
			else
			{
				Fsm.Event (failed);
			}
		}
	}
}
