// Stand-in for the MasterAudio plug-in (no sound device): records the sounds, playlist and volumes asked for.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		/// <summary>Every sound played, in order.</summary>
		public static readonly List<string> PlayedSounds = new List<string>();
		public static string CurrentPlaylistName;
		/// <summary>The volume that all playlists were last faded to.</summary>
		public static float PlaylistsFadeVolume = 1f;
		public static readonly Dictionary<string, float> GroupVolumes = new Dictionary<string, float>();

		public static float PlaylistMasterVolume { get; set; } = 1f;

		public static float MasterVolumeLevel { get; set; } = 1f;

		public static void PlaySoundAndForget(string sType) { PlayedSounds.Add(sType); }

		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
		{
			PlaylistsFadeVolume = targetVolume;
			foreach (PlaylistController c in PlaylistController.controllers.Values) c.FadeToVolume(targetVolume, fadeTime);
		}

		public static void ChangePlaylistByName(string playlistName, bool playFirstClip) { CurrentPlaylistName = playlistName; }

		public static void SetGroupVolume(string sType, float volumeLevel) { GroupVolumes[sType] = volumeLevel; }

		/// <summary>Host side: forgets everything recorded.</summary>
		public static void Reset()
		{
			PlayedSounds.Clear();
			CurrentPlaylistName = null;
			PlaylistsFadeVolume = PlaylistMasterVolume = MasterVolumeLevel = 1f;
			GroupVolumes.Clear();
			PlaylistController.controllers.Clear();
		}
	}

	/// <summary>A playlist player, kept by name: records the volume it was faded to.</summary>
	public class PlaylistController
	{
		internal static readonly Dictionary<string, PlaylistController> controllers = new Dictionary<string, PlaylistController>();

		public readonly string name;
		public float volume = 1f;

		private PlaylistController(string name) { this.name = name; }

		public static PlaylistController InstanceByName(string playlistControllerName)
		{
			PlaylistController c;
			if (!controllers.TryGetValue(playlistControllerName, out c)) {
				c = new PlaylistController(playlistControllerName);
				controllers[playlistControllerName] = c;
			}
			return c;
		}

		public void FadeToVolume(float targetVolume, float fadeTime) { volume = targetVolume; }
	}
}
