/*
 * Reads the three saved volumes, each 1 when unset, and applies them to MasterAudio: music to the
 * playlist master volume, sound effects to the master volume level, and critter effects to the
 * Critters group.
 */
using DarkTonic.MasterAudio;
using MyEnums;

/// <summary>
/// The player's volume settings; each is 1 (full) until one is saved.
/// </summary>
public class Settings {

	public const string CritterSoundGroup = "Critters";

	public static void LoadVolumePrefs() {
		float musicVolume = LocalStorage.GetFloat(LocalStorageKey.MusicVolume, 1f);
		float soundFxVolume = LocalStorage.GetFloat(LocalStorageKey.SoundFxVolume, 1f);
		float critterFxVolume = LocalStorage.GetFloat(LocalStorageKey.CritterFxVolume, 1f);

		DebugUtils.Log("Settings.LoadVolumePrefs(): music={0}, soundFx={1}, critterFx={2}", musicVolume, soundFxVolume, critterFxVolume);

		MasterAudio.PlaylistMasterVolume = musicVolume;
		MasterAudio.MasterVolumeLevel = soundFxVolume;
		MasterAudio.SetGroupVolume(CritterSoundGroup, critterFxVolume);
	}
}
