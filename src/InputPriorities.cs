public class InputPriorities {

    // World (in priority order)
    public const int gdprWindow = 0;
    public const int introScreen = 1;
    public const int worldPassAndPlay = 2;
    public const int worldPlayerAvatar = 3;
    public const int worldPlayerMover = 4;

    // Minigame UI
    public const int minigameUIConfirmQuit = 1;
    public const int minigameInstructions = 2;

    // World UI
    public const int worldPassAndPlayBack = 1;

    // Item Inspector UI
    public const int itemInspectorBack = 2;

    // Pack Purchase UI
    public const int packPurchaseBoardBack = 3;

    // Hierarchical Menu UI
    public const int hierarchicalMenuBack = 4;

    // Minigame UI
    public const int minigameUIBack = 5;
}
