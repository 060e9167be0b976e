/*
 * Builds a score leaderboard in a PlayMakerHashTableProxy on a chosen GameObject, keyed by score
 * text. OnEnter clamps the requested count and asks the Graph API for the app's scores.
 * ScoresCallback stores score-to-user-id pairs, then fillNameIn requests the user's friends, and
 * APICallback swaps each friend's id for their first name. checkMeInList then relabels the
 * logged-in user's entry as "ME" and sends success; an API error at any step sends failed.
 */
using UnityEngine;
using System;
using System.Linq;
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
	public class facebookGetLeaderBoard : FsmStateAction
	{
		[CheckForComponent(typeof(PlayMakerHashTableProxy))]
		[RequiredField]
		public FsmOwnerDefault theOwner;
		/// <summary>
		/// Resolved in OnEnter and used by every callback after it.
		/// </summary>
		private PlayMakerHashTableProxy theHashTable;
		[UIHint(UIHint.Variable)]
		public FsmBool meInList;
		
		[RequiredField]
		[ActionSection("EVENTS")]
		public FsmEvent failed;
		[RequiredField]
		public FsmEvent success;
		
		[UIHint(UIHint.Description)]
		public string des1 = "Require: Logged-In, public_action. Auto parse Score - Name to HashTable in pair";
		
		[ActionSection("SETTINGS")]
		public FsmInt numberOfScores = 10;
		
		[UIHint(UIHint.Description)]
		public string des2 = "Get scores of all App Users. Max 100 results";
		
		[UIHint(UIHint.Description)]
		public string des3 = "Logged User is in the List?";
		
		
		/// <summary>
		/// Static, so the latest friends list is shared by all instances of this action.
		/// </summary>
		static List<object> friends = null;
		
		
		public override void OnEnter()
		{
			if (FB.IsLoggedIn){
				
				// Clamps to the range 1..100 and writes the result back to the variable; for
				// example 250 becomes 100 and 0 becomes 1.
				if (numberOfScores.Value > 100){
					numberOfScores.Value = 100;
				}
				if (numberOfScores.Value < 1){
					numberOfScores.Value = 1;
				}
				
				//get Object
				theHashTable = Fsm.GetOwnerDefaultTarget(theOwner).GetComponent<PlayMakerHashTableProxy>();
				
				FB.API("/app/scores?fields=score,user.limit("+numberOfScores.Value+")", Facebook.HttpMethod.GET, ScoresCallback);

			}else{
				Debug.LogWarning ("This action only can be called after Loggin successfully");	
				Fsm.Event(failed);
			}
		}
		
		void ScoresCallback(FBResult result)
		{
			if (result.Error != null)
			{
				Fsm.Event(failed);
				return;
			}
			
			List<object> scoresList = Util.DeserializeScores(result.Text);

			foreach(object score in scoresList){
				var entry = (Dictionary<string, object>) score;
				var user = (Dictionary<string, object>)entry["user"];
			
				string userId = (string)user["id"];
				
				int scoreInt = getScoreFromEntry(entry);
				// The score is rewritten as the integer's text, so a parsed value of 42 becomes
				// the key "42" whatever numeric type it came in as.
				entry["score"] = scoreInt.ToString();
				
				// Keys are scores, so each score can appear only once: a repeated score, or a table
				// filled by an earlier run, keeps the last user written.
				theHashTable.hashTable[entry["score"]] = userId;
			}
			
			fillNameIn();
		}
		
		int getScoreFromEntry(object obj)
		{			
			Dictionary<string, object> dict = (Dictionary<string, object>)obj;
			return Convert.ToInt32(dict["score"]);
		}
		
		//Fill Name to HashTable
		void fillNameIn() {
			if (FB.IsLoggedIn){
				FB.API("/me?fields=id,first_name,friends.limit("+numberOfScores.Value+").fields(first_name,id)", Facebook.HttpMethod.GET, APICallback);
			}
		}
		
		void APICallback(FBResult result)
		{	
			Util.Log("APICallback");
			
			//check error
			if (result.Error != null)
			{
				Debug.Log("FAILED");
				Fsm.Event(failed);
				return;
			}
			
			//get list friends
			friends = Util.DeserializeJSONFriends(result.Text);
			
			int numEntries = Enumerable.Count(friends);
			for (int i = 0; i < numEntries; i++){
				var friend = (Dictionary<string, object>)friends[i];
				replaceValue((string)friend["id"], (string)friend["first_name"]);
			}
			
			// Relabels the signed-in user's entry and sends success.
			checkMeInList();
		}
		
		
		void replaceValue(string findWhat, string replaceBy){
			foreach (DictionaryEntry item in theHashTable.hashTable)
			{
				
				// Only the first entry holding this id is renamed; the loop stops right after the
				// write.
				if(item.Value.Equals(findWhat)){
					string tempKey = (string)item.Key;
					theHashTable.hashTable[tempKey] = replaceBy;
					break;
				}
			}
		}
		
		void checkMeInList(){
			foreach (DictionaryEntry item in theHashTable.hashTable)
			{
				
				// FB.UserId is compared with values that still hold ids, which after APICallback
				// are the entries not renamed to a friend's first name.
				if(item.Value.Equals(FB.UserId)){
					string tempKey = (string)item.Key;
					
					theHashTable.hashTable[tempKey] = "ME";
					meInList.Value = true;
					des3 = "YES";
					break;
				}
			}
			// success is sent whether or not the user was found. This action only ever sets
			// meInList to true.
			Fsm.Event(success);
		}
	}
}
