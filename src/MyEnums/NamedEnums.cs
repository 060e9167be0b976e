/*
 * Named enums for scenes, tracked buttons, trophies, per-level and leaderboard statistics, local
 * storage keys and profile fields.
 */
using MyEnums;

namespace MyEnums
{
    // Scenes Enum
    public enum Scene
    {
        Intro,
        Title,
        Levels,
        Game
    }

    // User Tracking
    public enum TrackedButton
    {
        /// <summary>
        /// None is the zero value, so a default TrackedButton means no button.
        /// </summary>
        None,
        Start,
        About,
        Pause,
        Exit,
        FacebookLogin,
        FacebookInvite,
        FacebookShare,
        FacebookFollow,
        TwitterFollow,
        RateOnGooglePlay,
        RateOnAppStore,
        TrophyCollection,
        Leaderboards,
        Level,
        PrevChapter,
        NextChapter,
        FullScreen
    }

    // Trophies
    public enum Trophy
    {
        KillBlue,
        KillGreen,
        ChapterStars,
        Combo2x,
        Combo3x,
        Combo4x,
        RepeatCombo2,
        RepeatCombo3,
        FillErUp,
        Rainbow,
        Kill3,
        Kill4,
        Kill5,
        Kill6,
        Kill7,
        Kill8,
    }

    public enum LevelData
    {
        Score,
        Combo,
        KillSize,
        KillCount
    }

    /// <summary>
    /// Combo and KillSize have the same numbers as in LevelData, but Score is 0 there and 4 here,
    /// so the two enums can't be converted by number.
    /// </summary>
    public enum LeaderboardData
    {
        LevelCompleted,
        Combo,
        KillSize,
        TrophyCount,
        Score
    }

    /// <summary>
    /// Members are numbered from 0 in order, so inserting a key in the middle shifts the value of
    /// every key after it.
    /// </summary>
    public enum LocalStorageKey
    {
        TrophyCollection,
        LevelData,
        LeaderboardDataList,
        MyLeaderboardEntry,
        PlayCountsToUpload,
        NewComboMeterMaxCount,
        LastSignInPromptTime,
        TestGroup,
        RateUsCount,
        FollowUsCount,
        LastNagTime,
        MusicVolume, 
        SoundFxVolume, 
        CritterFxVolume
    }

    public enum ProfileInfo
    {
        /// <summary>
        /// Member names are lowercase, unlike the other enums here.
        /// </summary>
        userid,
        username,
        firstName,
        lastName,
        gender,
        locale,
        ageRange
    }
}
