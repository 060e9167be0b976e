/*
 * Fetches the app's score list from the Graph API for a logged-in user and writes each player's
 * user ID, paired with their score as text, into a hash table proxy on the owner object. OnEnter
 * resolves the proxy and sends the request, and ScoresCallback fills the table and then sends
 * success or failed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using HutongGames.PlayMaker;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Facebook Actions")]
	[Tooltip("Require User Loggin with permissions")]
	
	public class facebookGetMultiScore_IdToHashTable : FsmStateAction
	{
		[RequiredField]
		[CheckForComponentAttribute(typeof(PlayMakerHashTableProxy))]
		public FsmOwnerDefault theOwner;
		
		/// <summary>
		/// Looked up again in OnEnter on each entry and read by ScoresCallback, so the callback
		/// relies on OnEnter having run first.
		/// </summary>
		private PlayMakerHashTableProxy theHashTable;
		
		[ActionSection("EVENTS")]
		[RequiredField]
		public FsmEvent failed;
		[RequiredField]
		public FsmEvent success;
		
		
		[UIHint(UIHint.Description)]
		public string des1 = "Require: Logged-In, public_action. Auto parse Score-ID to HashTable in pair";
		
		[ActionSection("SETTINGS")]
		public FsmInt numberOfScores = 10;
		
		[UIHint(UIHint.Description)]
		public string des2 = "Get scores of all App Users. Max 100 results";
		
		public override void OnEnter()
		{
			if(FB.IsLoggedIn)
			{
				theHashTable = Fsm.GetOwnerDefaultTarget(theOwner).GetComponent<PlayMakerHashTableProxy>();
				// numberOfScores goes into the query string as is; with the default 10 the path
				// ends in user.limit(10).
				FB.API ("/app/scores?fields=score,user.limit(" + numberOfScores.Value + ")", HttpMethod.GET, ScoresCallback);
			}
			else 
			{
				UnityEngine.Debug.LogWarning ("This action only can be called after Loggin successfully");
				Fsm.Event (failed);
			}
		}

		static Dictionary<string, string> profile = null;
		void ScoresCallback (FBResult result)
		{
			Util.Log ("ScoresCallback");
			
			// An error sends failed.
			if (result.Error != null) {
				Util.LogError (result.Error);
				Fsm.Event (failed);
				return;
			}
			
			List<object> objs = Util.DeserializeScores (result.Text);
			profile = Util.DeserializeJSONProfile (result.Text);

			
			foreach (object o in objs) 
			{
				// Each entry must be an object holding a user object with an id; any other shape
				// or a missing key throws here.
				Dictionary<string,object> entry = (Dictionary<string,object>) o;
				
				Dictionary<string,object> user = (Dictionary<string,object>) entry["user"];

				string username = (string) user["id"];
				
				// The score is read through Convert.ToInt32 and stored back as its decimal text,
				// so a parsed number 50 becomes the string "50"; a value that can't convert or is
				// outside int range throws.
				int score = getScoreFromEntry (entry);
				entry ["score"] = score.ToString ();
				
				// A second run on the same table writes each ID's score over the earlier one.
				theHashTable.hashTable[username] = entry ["score"];
				
			}
			
			
			// The count covers the whole table, including entries from earlier runs, so success
			// follows whenever the table holds anything; only an empty table leads to failed,
			// through either branch below.
			if(theHashTable.hashTable.Count > 0)
			{
				Fsm.Event (success);
			}
			else if(result.ToString() != null)
			{
				Fsm.Event (failed);
			}
			else
			{
				Fsm.Event (failed);
				UnityEngine.Debug.Log (result.ToString ());
			}

			
		}
		
		int getScoreFromEntry (object obj)
		{
			Dictionary<string,object> dict = (Dictionary<string,object>) obj;
			return Convert.ToInt32 (dict["score"]);
		}

		
	}
}
