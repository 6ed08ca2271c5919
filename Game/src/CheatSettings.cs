using UnityEngine;

// ============================================================================================================== //
// A collection of debugging/testing options which are set per project (not via the cheat menu)
// ============================================================================================================== //

public class CheatSettings
    : MonoBehaviour
{
    // Always starts a new game
    public bool newGameEveryLoad;

    // Timers run normally, but massively shortened (db storage times aren't changed)
    public bool quickTimers;

    // Skips the splash screen at startup
    public bool fastSplashScreen;

    // Sets playback rewards to the maximums
    public bool maximumRewards;

    // Disables all RG activity (doesn't disable any Google Analytics)
    public bool disableRGA;

    // Certain important events don't fire, including:
    // * GPC fetchActiveEvents
    public bool disableMicroEvents;

    // VEry basic switch to disable all tutorials, so they never display in game, useful to prevent being
    // prompted to run through tutorials in non Tutorial Engine mode.
    public bool skipAllTutorials;

    /// <summary>
    /// Cuts out the 3 tutorials in the first load in quest that go through the teasers and the play again on the results screen
    /// </summary>
    public bool skipInitialTutorialSequence;

    /// <summary>
    /// Skip the tutorials of their named areas.
    /// </summary>
    public bool skipTownTutorials;
    public bool skipDuckShootTutorials;

    // Gives free boosters, placeholders, avatars etc
    public bool miniGameFreeBoosts;

    // Skips the 1GB game variables download on startup
    public bool skipGameVariableDownload = true;

    public bool debugTutorials;
    /// <summary>
    /// Limits quest records to those flagged for debugging.
    /// </summary>
    public bool debugQuests;            // Only display records with debug debug quests on them
    public bool debugLayoutScript;
    public bool debugDecorationPurchase;
    /// <summary>
    /// Limits tasks to those flagged debugRequired.
    /// </summary>
    public bool testTasksOnly;          // Only display tasks with debugRequired on them

    /// <summary>
    /// Turns on the inventory debugging options, including the ID filter below.
    /// </summary>
    public bool debugInventory;

    // e.g. type "[0-2]" into here to only see inventory items with code that looks
    // like "00999", "88812" etc. Empty string shows all regardless of their id.
    public string debugInventoryIdFilter;
}
