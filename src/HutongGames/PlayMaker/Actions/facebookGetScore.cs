using Facebook;
using Facebook.MiniJSON;
using HutongGames.PlayMaker;
/* Get score of Logged-In User only 
 * It's impossible to get another user's score with this method. 
 * Third-party APIs only can get the score between their User base
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Facebook Actions")]
	[Tooltip("Require User Loggin with permissions")]
	
	public class facebookGetScore: FsmStateAction 
	{

		[ActionSection("INFORMATION")]
		public FsmInt storeScore; //store FB score

		[RequiredField]
		[ActionSection("EVENTS")]
		public FsmEvent success;
		
		[RequiredField]
		public FsmEvent failed;

		[UIHint (UIHint.Description)]
		public string des1 = "Require: Logged-In, public_action, logged user only";
		
		public override void OnEnter()
		{
			if(FB.IsLoggedIn)
			{
				FB.API("me/scores", HttpMethod.GET, CallbackMyScore);
			}
			else 
			{
				UnityEngine.Debug.LogWarning ("This action only can be called after Loggin successfully");
				Fsm.Event (failed);
			}
		}
		
		/*
		 * Callback function that captures the result of your API call. If there were no errors, the result 
		 * will contain the user's score in JSON format, which will look something like this:
		 * 
		 * {
		 * "data": [
		 *	 {
		 *	   "user": {
		 *		 "name": "YOUR_NAME",
		 *		 "id": "YOUR_ID"
		 *	   },
		 *	   "score": 50
		 *	 }
		 *  ]
		 * }
		 * 
		 */
		public void CallbackMyScore(FBResult result)
		{
			
			// If the result contains an error object, send the failed event
			if (result.Error != null)
			{
				Fsm.Event (failed);
				return;
			}
			// The shape expected is the one in the comment above: a data list whose first entry
			// holds the score.
			var dict = Json.Deserialize (result.Text) as System.Collections.Generic.Dictionary<string, object>;
			
			System.Collections.Generic.List<System.Object> scoreCheck = (System.Collections.Generic.List<System.Object>)dict ["data"];
			
			// An empty data list, such as when the user has no score yet, sends failed.
			if (scoreCheck.Count == 0)
			{
				Fsm.Event (failed);
				return;
			}
			System.Collections.Generic.Dictionary<string, object> scoreChild = (System.Collections.Generic.Dictionary<string, object>)scoreCheck [0];
			
			// The score is turned into text and parsed, so a value that is not a whole number in
			// the int range throws.
			storeScore.Value = int.Parse( scoreChild["score"].ToString());
			Fsm.Event (success);
		}
	}
}
