/*
 * Downloads a user's large profile picture from the Graph API into a texture variable. OnEnter
 * builds the address from userID and starts a WWW request; OnUpdate polls it each frame, copying
 * progress and error text, and finishes with isDone or isError once the download completes or
 * fails.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Facebook Actions")]
	public class facebookGetProfileImage : FsmStateAction
	{
		
		[RequiredField]
		public FsmString userID;
		
		[Tooltip("Gets a Texture from the url.")]
		[UIHint(UIHint.Variable)]
		[ActionSection("Results")]
		public FsmTexture storeTexture;
		[Tooltip("Error message if there was an error during the download.")]
		[UIHint(UIHint.Variable)]
		public FsmString errorString;
		[UIHint(UIHint.Variable)]
		[Tooltip("How far the download progressed (0-1).")]
		public FsmFloat progress;
		[Tooltip("Event to send when the data has finished loading (progress = 1).")]
		[ActionSection("Events")]
		public FsmEvent isDone;
		[Tooltip("Event to send if there was an error.")]
		public FsmEvent isError;
		
		private WWW wwwObject;
		
		[UIHint (UIHint.Description)]
		public string url = "Require user ID";

		private String scheme = "https";
		private String graphHost = "://graph.facebook.com/";
		private String pictureQuery = "/picture?type=large";
	
		public override void OnEnter()
		{
			// With a null ID the action neither finishes nor starts a download, and keeps no earlier
			// one, so OnUpdate sets the error text and finishes on the next frame.
			wwwObject = null;
			if(userID.Value == null)
				return;
            // scheme, graphHost, the ID and pictureQuery are joined in that order, and the result
            // also replaces the url description text.
            url = scheme + graphHost + userID.Value + pictureQuery;
			
			if (string.IsNullOrEmpty(url))
			{
				Finish();
			}
			else
			{
				wwwObject = new WWW(url);
			}
		}
		public override void OnUpdate()
		{
			if (wwwObject == null)
			{
				errorString.Value = "WWW Object is Null!";
				Finish();
				return;
			}
			
			// Copied every frame, so the variable tracks the request's current error while it is
			// still running.
			errorString.Value = wwwObject.error;
			
			if (!string.IsNullOrEmpty(wwwObject.error))
			{
				// Finish is called before the event here, while the completion branch below sends
				// its event first.
				Finish();
				Fsm.Event(isError);
				return;
			}
			
			progress.Value = wwwObject.progress;
			
			// Equals(1f) needs progress to be exactly 1, which marks a finished request; until
			// then the action keeps polling.
			if (progress.Value.Equals(1f))
			{
				storeTexture.Value = wwwObject.texture;
				errorString.Value = wwwObject.error;
				// The error is read again after the texture is taken, and isDone is picked only
				// when it is empty.
				Fsm.Event(string.IsNullOrEmpty(errorString.Value)?isDone:isError);
				Finish();
			}
		}
	}
}
