/*
 * Declares the small enums shared across gameplay: clickable, difficulty, frame, language, cursor,
 * event, trigger and sound kinds, plus save-progress keys. Every one uses implicit values starting
 * at 0, so the first member is what an unassigned field holds, such as Easy, English, Default,
 * Null or None. Inserting a member mid-list shifts the integer of every later one.
 */
using UnityEngine;

public enum InvokeType
{
    AnnaPosition
}

public enum ClickableType
{
    Puzzle,
    Hint,
    Item
}

public enum Difficulty
{
    Easy,
    Medium,
    Hard
}

public enum FrameType
{
    Subscreen,
    СompositeItem,
    MiniGame
}

public enum Languages
{
    English,
    Russian,
    German,
    Chinese
}

public enum CursorType
{
    Default,
    Dialog,
    Look,
    MoveUp,
    Puzzle,
    Take,
    System,
    MoveLeft,
    MoveRight,
    MoveDown
}

public enum MyEventType
{
    StateСhange,
    DrawingComplete,
    SystemCursorСhange,
    MiniGameReset,
    HintClick,
    MiniGameSkip,
    HintDone,
    PuzzleFly,
    HintFly,
    MiniGameActive,
    MiniGameInActive,
    ProfileChange,
    LocationChange,
    BBT,
    CollectItemTaken,
    WrongItemUsed,
    ItemComplete,
    SkipIsActive,
    FearFactor,
    ItemHintActivated,
    ClosedOptions
}

/// <summary>
/// Keys are not ordered by their S and L prefixes; for example, S2L1Key01MgDoorFrogsSetUp sits
/// between S1L2 keys. A key's integer therefore says nothing about its prefix, and only names
/// identify keys.
/// </summary>
public enum SaveKey
{
    /// <summary>
    /// Null is 0, the value an unassigned key holds.
    /// </summary>
    Null,
    S1L1Key00BagIsTaken,
    S1L1Key01TutorialIsActive,
    S1L1Key03FishIsDone,
    S1L1Key04MovieIsDone,
    S1L1Key05RopeIsTaken,
    S1L1Key06BellowsIsTaken,
    S1L5Key07BoatIsReady,
    S1L1Key08GateIsOpen,
    S1L2Key01LeafIsTaken,
    S2L1Key01MgDoorFrogsSetUp,
    S1L2Key03FeatherIsTaken,
    S1L2Key04ResinIsTaken,
    S1L3Key01FeatherIsTaken,
    S1L3Key02BrushIsTaken,
    S2L4Key01ItemNoteIsTaken,
    S2L5Key01MgPathIsActive,
    S5L2Key01AirIsTaken,
    S2L4Key02ItemPetalIsTaken,
    S2L4Key03ItemThreadsIsTaken,
    S2L4Key04ItemThreadsIsTaken,
    S2L4Key05ItemButtonIsTaken,
    S1L5Key02RuneIsTaken,
    S2L4Key06ItemButtonIsTaken,
    S1L3Key03RopeIsTaken,
    S2L4Key07ItemThreadsIsTaken,
    S1L3Key05CandleIsTaken,
    S1L4Key05RingIsTaken,
    S1L4Key06BookIsTaken,
    S1L5Key04BootIsTaken,
    S1L4Key06OpenerIsTaken,
    S1L5Key05SausageIsTaken,
    S2L4Key08ItemPetalIsTaken,
    S2L4Key09ItemPetal1IsTaken,
    S2L4Key10ItemPetal2IsTaken,
    S2L4Key11ItemThreadsIsTaken,
    S2L4Key12ItemStickIsTaken,
    S3L2Key01LampsInstalled,
    S3L2Key02MagnetInstalled,
    S1SkipTutorial,
    S2KeyTrolleyIsDone,
    S2KeySleepersIsDone,
    S1L4KeyCandlesIsLit,
    S4L2Key01PortraitTaken,
    S4L2Key02PotionTaken,
    S1TutorialStarted,
    S5L2Key02AirIsTaken,
    S5L3KeyBigMushroomIsActive,
    S5L3KeyNestIsActive,
    S5L3KeyPaperBirdTaken,
    S5L3KeyLampTaken,
    MGSkipUsed,
    HintUsed
}

public enum TriggerType
{
    Default,
    Instantly,
    Conditional
}

/// <summary>
/// Its members share names with the ChapterOneSound, ChapterTwoSound and ChapterThreeSound enums
/// but are plain values 0 to 2, not those types.
/// </summary>
public enum Sound
{
    ChapterOneSound,
    ChapterTwoSound,
    ChapterThreeSound
}

/// <summary>
/// None is 0, so an unset UI cue field reads as None.
/// </summary>
public enum UISound
{
    None,
    ItemHighlight,
    ItemComplete,
    ItemTaken,
    InventoryArrow,
    InventoryButton,
    ItemUse,
    MGReset,
    SkipReady,
    MGActivation,
    MGWin,
    ButtonHighlight,
    ButtonPress,
    WindowActivity,
    TutorialButton,
    TaskActivity,
    Transition,
    BookActivity,
    BookHighlight,
    PuzzleReady,
    BookPageScroll,
    PuzzleComplete,
    HintPress,
    HintReady,
    ItemReceive,   
    PetalReceive,  
    PuzzleReceive,
    ItemActualization,
    MagicActivity,
    DrawingActive,
    DrawingComplete,
    DrawingWrong,
    PuzzleTurn,   
    PuzzleTaken,  
    PuzzleRelease,
    MagicUseItem,
    AchievementsNotification,
    HintIsNotComplete,
    SkipIsNotComplete,
    BookClose,
    InventoryButtonClose,
}
