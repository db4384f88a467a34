/*
 * Runs as one persistent object that owns the game's audio sources, loading screens, fade overlay,
 * message box and save files, and exposes most of them through static methods that reach the
 * object via _instance. Awake registers the instance and builds SaveDataPath. Start creates the
 * message box, copies the serialized inventory into the static Inventory field, and hooks scene
 * loading so each new scene picks its music, ambient clip and item-use pictures and hides any
 * loading screen still showing. Scene changes first raise a loading or dark screen, then load
 * after a delay. Update cycles chapter music, reacts to window-mode changes and handles Escape.
 * Game state is written to and read from a binary file named after CurrentPlayerName.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Data;
using GameSettings;
using GameSettings.Localization;
using Gameplay.GameText;
using Gameplay.Inventory;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the editor. Start copies it into the static Inventory so static methods and
    /// other code can reach it.
    /// </summary>
    [SerializeField]
    private Inventory inventory;

/// <summary>
/// Null until Start runs. Update, UnlockAchievement and LoadGame all dereference it.
/// </summary>
public static Inventory Inventory;

/// <summary>
/// Instantiated once in Start as a hidden child of this object, and ShowMessage reuses that single
/// copy.
/// </summary>
public GameObject MessageBoxPrefab;

    /// <summary>
    /// Main effects source. The private PlaySound uses it when it is idle and falls back to
    /// subAudioSource when it is busy.
    /// </summary>
    public AudioSource audioSource;
    public AudioSource subAudioSource;
    /// <summary>
    /// UI sounds play here as one-shots after their per-sound delay.
    /// </summary>
    public AudioSource uIAudioSource;
    /// <summary>
    /// Loops the menu theme in scene 1. In chapter scenes it plays one track at a time, and Update
    /// switches tracks.
    /// </summary>
    public AudioSource musicAudioSource;
    /// <summary>
    /// Holds the chapter ambient loop, but PlaySound(AudioClip) also replaces its clip and mutes
    /// music until StopSound.
    /// </summary>
    public AudioSource ambientAudioSource;

    /// <summary>
    /// Restored from save data in LoadGame.
    /// </summary>
    public static short AnnaCurrentTask;
    /// <summary>
    /// Forms the save file name, so it must be set before LoadGame or SaveGame.
    /// </summary>
    public static string CurrentPlayerName;

    public CanvasGroup loadingPanel;
    /// <summary>
    /// Index-aligned with customLoadingAnimations. ShowCustomLoadScreen and the hide path of
    /// ShowLoadScreen use the same index in both arrays.
    /// </summary>
    public CanvasGroup[] customLoadingPanels;
    public Animation loadingAnimation;
    public Animation[] customLoadingAnimations;
    public Text loadingPanelText;
    public Slider loadingSlider;
    /// <summary>
    /// Full-screen overlay that GoingDark fades and InstantDark makes opaque at once. Its alpha
    /// also tells the menu scene whether to fade back in.
    /// </summary>
    public Image darkScreen;

    /// <summary>
    /// Taken from the scene's TaskManager in chapter scenes. The colour of entry 0 tells whether
    /// the pictures are visible, entry 1 shows the item sprite, and the whole array fades together.
    /// </summary>
    private SpriteRenderer[] _useItemPics;

    /// <summary>
    /// Built in Awake from the user's application data folder plus a company and product subfolder
    /// ending in /SE/.
    /// </summary>
    public static string SaveDataPath;

    /// <summary>
    /// The running item-picture fade. A new show or hide stops it before starting its own.
    /// </summary>
    private Coroutine _coroutine;

    private GameObject _messageBox;

    /// <summary>
    /// Lets ShowMessage rewind the animation only when a different message replaces the current
    /// one.
    /// </summary>
    private int _previousMessageId;

    /// <summary>
    /// Only a prefix. Awake appends the company and product names.
    /// </summary>
    private string _currentSaveDataPath = "/DalvetraEntertainment/";
    /// <summary>
    /// Window mode seen on the last frame, so Update reacts only when the player switches between
    /// full screen and windowed.
    /// </summary>
    private bool _fullScreen = true;

    /// <summary>
    /// Set whenever a loading screen is shown, so the next loaded scene hides it.
    /// </summary>
    private bool _loadingScreenOn;

    /// <summary>
    /// флаг разрешения открытия экрана с авторами игры
    /// </summary>
    public static bool openAuthorsView;

/// <summary>
/// событие нажатия кнопки ESC
/// </summary>
public static Action pressedESC;

/// <summary>
/// The kept instance. Static methods reach audio sources, panels and coroutines through it, so none
/// of them can run before Awake.
/// </summary>
private static GameManager _instance;

/// <summary>
/// -1 means no track has been chosen yet for the current chapter, so GetMusicTheme picks a random
/// start.
/// </summary>
private short _themeIndex;
    /// <summary>
    /// Seconds left before Update starts the next track. Zero or less triggers a switch.
    /// </summary>
    private float _themeLenght;
    private bool _testAspect;

/// <summary>
/// The first instance survives scene loads and caps the frame rate at 60. A later copy destroys
/// itself, so one manager persists across scenes.
/// </summary>
private void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
            Application.targetFrameRate = 60;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }

        // The prefix, company name, product name and SE folder are joined with slashes, and the
        // result is appended to the application data folder.
        _currentSaveDataPath = _currentSaveDataPath + Application.companyName + "/" + Application.productName + "/SE/";
        SaveDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                       _currentSaveDataPath;
        // A save is written on every quit request. WantsToQuit returns true, so quitting is never
        // blocked.
        Application.wantsToQuit += WantsToQuit;
    }

    private void Start()
    {
        // Records the starting window mode so that Update does not treat it as a change on the
        // first frame.
        if (!Screen.fullScreen)
            _fullScreen = false;

        _messageBox = Instantiate(MessageBoxPrefab);
        _messageBox.SetActive(false);
        // Parenting to this persistent object keeps the message box alive across scene loads.
        _messageBox.transform.SetParent(transform);
        Inventory = inventory;

        // Subscribed once here, and it runs after every scene load for the rest of the session.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            var buildIndex = scene.buildIndex;
            // Build indices 2 to 6 are chapter scenes, and the chapter number is the build index
            // minus 1. For example, index 4 is chapter 3.
            if (buildIndex >= 2 && buildIndex <= 6)
            {
                var taskManager = FindObjectOfType<TaskManager>();
                if (taskManager)
                    _useItemPics = taskManager.useItemPics;
            }

            // Index 1 is the main menu: the menu theme loops, ambient sound stops, and the dark
            // overlay fades out if it is still partly visible.
            if (buildIndex == 1)
            {
                musicAudioSource.loop = true;
                musicAudioSource.clip = DataManager.GetMusicSound().menuMainTheme;
                musicAudioSource.Play();
                ambientAudioSource.Stop();

                if (darkScreen.color.a > 0f) GoingDark(false);
            }
            else if (buildIndex >= 2 && buildIndex <= 6)
            {
                // Resetting the length and index makes the next Update pick a random first track
                // for the new chapter. With loop off, each track ends on its own before the next
                // is chained.
                _themeLenght = 0f;
                _themeIndex = -1;
                musicAudioSource.loop = false;
                ambientAudioSource.clip = GetAmbientTheme((ushort) (buildIndex - 1));
                ambientAudioSource.Play();
            }

            // Hides whichever loading screen was raised before the load. ShowLoadScreen adds a
            // half-second delay before hiding it.
            if (_loadingScreenOn)
                ShowLoadScreen(false);
        };

        PlaySoundByEvent();
    }

private void Update()
    {
        // Entering full screen switches to the last entry of Screen.resolutions.
        if (Screen.fullScreen && !_fullScreen)
        {
            Screen.SetResolution(Screen.resolutions.Last().width, Screen.resolutions.Last().height, true);
            _fullScreen = true;
        }

        if (!Screen.fullScreen && _fullScreen)
        {
            // Leaving full screen picks a 4:3 window from the current height. A height of 720
            // gives 800x600, 1080 gives 1024x768, and 1440 or more gives 1280x960.
            if (Screen.height <= 600)
                Screen.SetResolution(640, 480, false);
            else if (Screen.height <= 800)
                Screen.SetResolution(800, 600, false);
            else if (Screen.height >= 1440)
                Screen.SetResolution(1280, 960, false);
            else
                Screen.SetResolution(1024, 768, false);

            _fullScreen = false;
        }

        var index = SceneManager.GetActiveScene().buildIndex;
        if (index >= 2 && index <= 6)
        {
            // When the countdown runs out, the next track starts. Ten seconds are added to the
            // clip length to leave a gap, so a 120 s clip is followed by the next track after 130
            // s.
            if (_themeLenght <= 0f)
            {
                musicAudioSource.clip = GetMusicTheme((ushort) (index - 1));
                _themeLenght = musicAudioSource.clip.length + 10f;
                musicAudioSource.Play();
            }

            _themeLenght -= Time.deltaTime;
        }

        // Escape closes the pause view if it is open. Otherwise ShowGameOptions gets the key
        // first, and pressedESC fires only when it returns false.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Inventory.pauseView.IsActive)
                Inventory.pauseView.CloseView();
            else if (!Inventory.ShowGameOptions())
                pressedESC?.Invoke();
        }
    }

    /// <summary>
    /// Each achievement is flagged once. Calling again with an unlocked index returns without
    /// showing the notification again.
    /// </summary>
    public static void UnlockAchievement(int index)
    {
        if (Utils.AchievementsSaveData[index])
            return;

        Utils.AchievementsSaveData[index] = true;
        Inventory.ShowAchievementsNotification(index);
    }

    private static AudioClip GetAmbientTheme(ushort chapter)
    {
        // Chapters 2 to 5 map to their own ambient clip. Any other value, including 1, falls back
        // to chapter one.
        switch (chapter)
        {
            case 5: return DataManager.GetMusicSound().chapterFiveAmbientTheme;
            case 4: return DataManager.GetMusicSound().chapterFourAmbientTheme;
            case 3: return DataManager.GetMusicSound().chapterThreeAmbientTheme;
            case 2: return DataManager.GetMusicSound().chapterTwoAmbientTheme;
            default: return DataManager.GetMusicSound().chapterOneAmbientTheme;
        }
    }

    /// <summary>
    /// Returns the next track from the chapter's list, cycling in order from a random start. With
    /// three tracks and a random start of 1, calls return 1, 2, 0, 1 and so on. The list must not
    /// be empty, because index 0 is read even then.
    /// </summary>
    private AudioClip GetMusicTheme(ushort chapter)
    {
        AudioClip[] arrayForIndex;
        switch (chapter)
        {
            case 5: arrayForIndex = DataManager.GetMusicSound().chapterFiveThemes; break;
            case 4: arrayForIndex = DataManager.GetMusicSound().chapterFourThemes; break;
            case 3: arrayForIndex = DataManager.GetMusicSound().chapterThreeThemes; break;
            case 2: arrayForIndex = DataManager.GetMusicSound().chapterTwoThemes; break;
            default: arrayForIndex = DataManager.GetMusicSound().chapterOneThemes; break;
        }

        if (_themeIndex == -1)
        {
            _themeIndex = (short) Random.Range(0, arrayForIndex.Length);
            return arrayForIndex[_themeIndex];
        }

        if (_themeIndex + 1 >= arrayForIndex.Length)
            _themeIndex = 0;
        else
            ++_themeIndex;

        return arrayForIndex[_themeIndex];
    }

    /// <summary>
    /// Below 0.025, the effect, UI and ambient sources are muted as well as set to the value, so
    /// near-zero slider positions are silent. The raw value is still stored in Utils.SoundVolume.
    /// Music is left alone.
    /// </summary>
    public static void SetSoundVolume(float volume)
    {
        if (volume < 0.025f)
        {
            _instance.audioSource.mute = true;
            _instance.subAudioSource.mute = true;
            _instance.uIAudioSource.mute = true;
            _instance.ambientAudioSource.mute = true;
            _instance.audioSource.volume = volume;
            _instance.subAudioSource.volume = volume;
            _instance.uIAudioSource.volume = volume;
            _instance.ambientAudioSource.volume = volume;
        }
        else
        {
            _instance.audioSource.mute = false;
            _instance.subAudioSource.mute = false;
            _instance.uIAudioSource.mute = false;
            _instance.ambientAudioSource.mute = false;
            _instance.audioSource.volume = volume;
            _instance.subAudioSource.volume = volume;
            _instance.uIAudioSource.volume = volume;
            _instance.ambientAudioSource.volume = volume;
        }

        Utils.SoundVolume = volume;
    }

/// <summary>
/// Uses the same 0.025 threshold as SetSoundVolume, but only for the music source. StopSound checks
/// the same limit before unmuting music.
/// </summary>
public static void SetMusicVolume(float volume)
    {
        if (volume < 0.025f)
        {
            _instance.musicAudioSource.mute = true;
            _instance.musicAudioSource.volume = volume;
        }
        else
        {
            _instance.musicAudioSource.mute = false;
            _instance.musicAudioSource.volume = volume;
        }

        Utils.MusicVolume = volume;
    }

/// <summary>
/// Fades darkScreen from clear to black by default, or from black to clear when darkFlag is false.
/// The fade runs as a coroutine, so the call returns before it finishes.
/// </summary>
public static void GoingDark(bool darkFlag = true)
    {
        var from = 0f;
        var to = 1f;

        if (!darkFlag)
        {
            from = 1f;
            to = 0f;
        }

        _instance.StartCoroutine(Utils.FadeFromTo(from, to, _instance.darkScreen));
    }

    public static void InstantDark()
    {
        _instance.darkScreen.color = Color.black;
    }

    #region Play Movies

/// <summary>
/// After half a second, marks scene 2 location 1 as current, shows custom loading screen 0, and
/// loads build index 3 half a second later. SceneNo stays one below the build index, matching
/// SceneNo + 1 in PlayGame.
/// </summary>
public static void PlayMovie()
    {
        _instance.StartCoroutine(Utils.DelayedAction(0.5f, () =>
        {
            Utils.SceneNo = 2;
            Utils.LocationNo = 1;
            ShowCustomLoadScreen(0);
            _instance.StartCoroutine(Utils.DelayedAction(0.5f, () => { SceneManager.LoadScene(3); }, true));
        }));
    }

    /// <summary>
    /// Same pattern as PlayMovie, with a 4.5 s opening delay, custom screen 1 and build index 4.
    /// </summary>
    public static void PlayMovie2()
    {
        _instance.StartCoroutine(Utils.DelayedAction(4.5f, () =>
        {
            Utils.SceneNo = 3;
            Utils.LocationNo = 1;
            ShowCustomLoadScreen(1);
            _instance.StartCoroutine(Utils.DelayedAction(0.5f, () => { SceneManager.LoadScene(4); }, true));
        }));
    }

    /// <summary>
    /// Same pattern again, with a seven-second delay, custom screen 2 and build index 5.
    /// </summary>
    public static void PlayMovie3()
    {
        _instance.StartCoroutine(Utils.DelayedAction(7f, () =>
        {
            Utils.SceneNo = 4;
            Utils.LocationNo = 1;
            ShowCustomLoadScreen(2);
            _instance.StartCoroutine(Utils.DelayedAction(0.5f, () => { SceneManager.LoadScene(5); }, true));
        }));
    }

    /// <summary>
    /// Fades to black, then after half a second loads the scene by name and starts the fade back.
    /// The fade runs on this persistent object, so it survives the load.
    /// </summary>
    public static void PlayMovie5()
    {
        GoingDark();
        _instance.StartCoroutine(Utils.DelayedAction(0.5f, () =>
        {
            SceneManager.LoadScene("Movie_5");
            GoingDark(false);
        }, true));
    }

    /// <summary>
    /// Shows custom screen 3 and loads by name after 4.5 seconds. The sceneLoaded handler hides the
    /// screen, whatever the scene's index.
    /// </summary>
    public static void PlayMovie6()
    {
        ShowCustomLoadScreen(3);
        _instance.StartCoroutine(Utils.DelayedAction(4.5f, () => { SceneManager.LoadScene("Movie_6"); }, true));
    }

    /// <summary>
    /// Sets scene 5 as current and loads build index 6 behind the standard loading screen.
    /// </summary>
    public static void OpenScene5()
    {
        Utils.SceneNo = 5;
        Utils.LocationNo = 1;
        ShowLoadScreen();
        _instance.StartCoroutine(Utils.DelayedAction(1f, () => { SceneManager.LoadScene(6); }, true));
    }
    public static void PlayMovie7()
    {
        GoingDark();
        _instance.StartCoroutine(Utils.DelayedAction(0.5f, () =>
        {
            SceneManager.LoadScene("Movie_7");
            GoingDark(false);
        }, true));
    }
    /// <summary>
    /// Sets openAuthorsView before returning to the menu so the menu can open the authors screen.
    /// The menu branch of the sceneLoaded handler fades the overlay out again.
    /// </summary>
    public static void OpenTitles()
    {
        GoingDark();
        openAuthorsView = true;
        _instance.StartCoroutine(Utils.DelayedAction(0.5f, () =>
        {
            SceneManager.LoadScene(1);
        }, true));
    }

    #endregion

    #region Play UI Sound

    public void PlaySkipUISound()
    {
        PlayUISound(UISound.SkipReady);
    }

    public void PlayHintUISound(bool onLoad)
    {
        // Stays silent when onLoad is true.
        if (!onLoad)
            PlayUISound(UISound.HintReady);
    }

    public void PlayUIButtonSound(bool press)
    {
        PlayUISound(press ? UISound.InventoryButton : UISound.InventoryButtonClose);
    }

    public void PlayUIHintSound()
    {
        PlayUISound(UISound.HintIsNotComplete);
    }

    /// <summary>
    /// A UI sound may have up to two clips, each played after its own delay. UISound.None and
    /// missing clips play nothing.
    /// </summary>
    public static void PlayUISound(UISound sound)
    {
        if (sound == UISound.None) return;

        var soundStruct = DataManager.GetUISound(sound);
        if (soundStruct.clip != null) _instance.PlayUISoundWithDelay(soundStruct.clip, soundStruct.delay);
        if (soundStruct.clip2 != null) _instance.PlayUISoundWithDelay(soundStruct.clip2, soundStruct.delay2);
    }

    private void PlayUISoundWithDelay(AudioClip clip, float delay)
    {
        // Each clip gets its own coroutine, so the two clips of one sound are timed independently.
        StartCoroutine(Utils.DelayedAction(delay, () =>
        {
            if (clip != null)
                _instance.uIAudioSource.PlayOneShot(clip);
        }));
    }

/// <summary>
/// Plays a clip on the ambient source, replacing the chapter ambient loop, and mutes music.
/// StopSound undoes both.
/// </summary>
public static void PlaySound(AudioClip clip)
    {
        _instance.musicAudioSource.mute = true;
        _instance.ambientAudioSource.clip = clip;
        _instance.ambientAudioSource.Play();
    }
    public static void StopSound()
    {
        _instance.ambientAudioSource.Stop();
        // Music is unmuted only if its volume is at or above the mute threshold, so a player who
        // set music near zero stays muted.
        if (_instance.musicAudioSource.volume >= 0.025f)
        {
            _instance.musicAudioSource.mute = false;
        }
    }

    /// <summary>
    /// The first clip goes through the private PlaySound with its delay. The second, if any, waits
    /// in a coroutine and then plays with no delay, landing on whichever effect source is free at
    /// that moment.
    /// </summary>
    public static void PlaySound(ChapterOneSound chSound)
    {
        if (chSound == ChapterOneSound.None) return;

        var soundStruct = DataManager.GetChapterSound(chSound);
        PlaySound(soundStruct.clip, soundStruct.delay);

        if (soundStruct.clip2 != null) _instance.PlaySoundWithDelay(soundStruct.clip2, soundStruct.delay2);
    }

    private void PlaySoundWithDelay(AudioClip clip, float delay)
    {
        StartCoroutine(Utils.DelayedAction(delay, () => { PlaySound(clip, 0f); }));
    }

    public static void PlayMoviesSound(ushort soundIndex)
    {
        // soundIndex is 1-based: 0 means no sound, and index 1 reads entry 0.
        if (soundIndex <= 0) return;

        var soundStruct = DataManager.GetChapterOneMoviesSound((ushort) (soundIndex - 1));
        PlaySound(soundStruct.clip, soundStruct.delay);
    }

    #endregion

    #region Save & Load

/// <summary>
/// Reads the current player's save file, if one exists, and applies it to Utils, the inventory,
/// volumes and cursor. A missing file, or one that fails to deserialize, resets the inventory
/// instead, and a failure also passes the player name to dataDamagedAction. In every case the
/// player is then recorded as LastPlayer.
/// </summary>
public static void LoadGame(Action<string> dataDamagedAction = null)
    {
        if (File.Exists(SaveDataPath + CurrentPlayerName + ".save"))
        {
            // The binder maps the stored type names to types while reading. SaveGame writes
            // without one.
            var bf = new BinaryFormatter { Binder = new VersionDeserializationBinder() };
            var file = File.Open(SaveDataPath + CurrentPlayerName + ".save", FileMode.Open);
            SaveData data;
            try
            {
                data = (SaveData) bf.Deserialize(file);
            }
            catch (Exception)
            {
                dataDamagedAction?.Invoke(CurrentPlayerName);
                data = null;
            }
            finally
            {
                // The file is closed whether deserialization succeeded or not, before any state is
                // applied.
                file.Close();
            }

            if (data != null)
            {
                // Utils state is loaded before the inventory reloads its items. Volumes go through
                // the setters so source mute flags and Utils values agree, and the option sliders
                // are refreshed afterwards.
                AnnaCurrentTask = data.annaCurrentTaskIndex;
                Utils.LoadSaveData(data);
                Inventory.ReloadItemData();
                SetSoundVolume(data.soundVolume);
                SetMusicVolume(data.musicVolume);
                Inventory.UpdateOptionsSlidersValues();

                Utils.IsSystemCursor = data.systemCursor;
                CursorManager.Init();
            }
            else
            {
                Inventory.Restart();
            }
        }
        else
        {
            Inventory.Restart();
        }

        var lastPlayer = PlayerPrefs.GetString("LastPlayer");
        // PlayerPrefs is written only when the stored name differs, so loading the same player
        // again causes no write.
        if (string.IsNullOrEmpty(lastPlayer) || lastPlayer != CurrentPlayerName)
        {
            PlayerPrefs.SetString("LastPlayer", CurrentPlayerName);
            PlayerPrefs.Save();
        }
    }

/// <summary>
/// Reuses the single message box. The animation is rewound only for a new id, then the text is set
/// and the animation played. Every id except 202 raises the BBT event.
/// </summary>
public static void ShowMessage(int messageId)
    {
        if (_instance._previousMessageId != messageId)
            _instance._messageBox.GetComponent<Animation>().Rewind();

        _instance._messageBox.GetComponent<MessageBox>().SetText(messageId);

        _instance._messageBox.SetActive(true);
        _instance._messageBox.GetComponent<Animation>().Play();

        _instance._previousMessageId = messageId;

        if (messageId != 202)
            EventManager.TriggerEvent(MyEventType.BBT.ToString());
    }

    /// <summary>
    /// Stops any running fade and swaps the sprite. It fades the pictures to white only if picture
    /// 0 is not already white, so the hint event fires on fade-in and not on sprite swaps while
    /// visible. Needs _useItemPics, which is set only when a chapter scene with a TaskManager
    /// loads.
    /// </summary>
    public static void ShowItemUsePic(Sprite pic)
    {
        if (_instance._coroutine != null)
            _instance.StopCoroutine(_instance._coroutine);

        _instance._useItemPics[1].sprite = pic;
        if (_instance._useItemPics[0].color != Color.white)
        {
            _instance._coroutine = _instance.StartCoroutine(Utils.FadeFromTo(_instance._useItemPics, Color.white, 0.1f));
            EventManager.TriggerEvent(MyEventType.ItemHintActivated.ToString());
        }
    }

/// <summary>
/// Mirrors ShowItemUsePic, fading to clear unless already clear. Stopping the previous coroutine
/// first keeps two fades from fighting over the colour.
/// </summary>
public static void HideItemUsePic()
    {
        if (_instance._coroutine != null)
            _instance.StopCoroutine(_instance._coroutine);

        if (_instance._useItemPics[0].color != Color.clear)
            _instance._coroutine = _instance.StartCoroutine(Utils.FadeFromTo(_instance._useItemPics, Color.clear, 0.1f));
    }

/// <summary>
/// Takes a snapshot through Utils.CreateSaveData and overwrites the player's file. The SaveDataPath
/// folder must already exist, because File.Create does not create folders.
/// </summary>
public static void SaveGame()
    {
        var data = Utils.CreateSaveData();
        var bf = new BinaryFormatter();
        var file = File.Create(SaveDataPath + CurrentPlayerName + ".save");
        try
        {
            bf.Serialize(file, data);
        }
        finally
        {
            file.Close();
        }

        Debug.Log("Save!");
    }

    #endregion

    /// <summary>
    /// Maps six event names to UI sounds. Start calls it once, so each listener is registered a
    /// single time.
    /// </summary>
    private static void PlaySoundByEvent()
    {
        EventManager.StartListening(MyEventType.HintClick.ToString(),
            () => { PlayUISound(UISound.HintPress); });
        EventManager.StartListening(MyEventType.ItemComplete.ToString(),
            () => { PlayUISound(UISound.ItemComplete); });
        EventManager.StartListening(MyEventType.MiniGameReset.ToString(),
            () => { PlayUISound(UISound.MGReset); });
        EventManager.StartListening(MyEventType.SkipIsActive.ToString(),
            () => { PlayUISound(UISound.SkipReady); });
        EventManager.StartListening(MyEventType.HintFly.ToString(),
            () => { PlayUISound(UISound.PetalReceive); });
        EventManager.StartListening(MyEventType.PuzzleFly.ToString(),
            () => { PlayUISound(UISound.PuzzleReceive); });
    }

    /// <summary>
    /// Showing starts the loading animation, picks one of five hint texts at random, fades the text
    /// in over half a second, fades the panel in, and blocks clicks. Hiding waits half a second,
    /// then closes the first panel still blocking raycasts, checking the standard panel before the
    /// custom ones.
    /// </summary>
    public static void ShowLoadScreen(bool showFlag = true)
    {
        if (showFlag)
        {
            _instance.loadingAnimation.Play();
            var loadingTeachIds = new ushort[] {288, 289, 290, 291, 881};
            // Random.Range with int arguments excludes the upper bound, so indices 0 to 4 can all
            // be picked.
            var randomLoading = Random.Range(0, loadingTeachIds.Length);
            _instance.loadingPanelText.text = DataManager.GetTranslate(loadingTeachIds[randomLoading]);
            var tempColor = _instance.loadingPanelText.color;
            _instance.loadingPanelText.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0f);
            _instance.StartCoroutine(
                Utils.FadeFromTo(0f, 1f, _instance.loadingPanelText, .5f));

            _instance.loadingPanel.blocksRaycasts = true;
            _instance.StartCoroutine(
                Utils.FadeCanvasGroup(true, _instance.loadingPanel, 10));
            _instance._loadingScreenOn = true;
        }
        else
        {
            _instance.StartCoroutine(Utils.DelayedAction(.5f, () =>
            {
                _instance._loadingScreenOn = false;
                // blocksRaycasts marks which panel is open, so one hide call closes at most one
                // panel.
                if (_instance.loadingPanel.blocksRaycasts)
                {
                    _instance.loadingPanel.blocksRaycasts = false;
                    _instance.StartCoroutine(
                        Utils.FadeCanvasGroup(false, _instance.loadingPanel, 10));
                    _instance.loadingAnimation.Stop();
                    return;
                }

                for (var i = 0; i < _instance.customLoadingPanels.Length; ++i)
                    if (_instance.customLoadingPanels[i].blocksRaycasts)
                    {
                        _instance.customLoadingPanels[i].blocksRaycasts = false;
                        _instance.StartCoroutine(
                            Utils.FadeCanvasGroup(false, _instance.customLoadingPanels[i], 10));
                        _instance.customLoadingAnimations[i].Stop();
                        return;
                    }
            }, true));
        }
    }

    public static void ShowCustomLoadScreen(ushort id)
    {
        // id must be a valid index into both custom arrays.
        _instance.customLoadingAnimations[id].Play();
        _instance.customLoadingPanels[id].blocksRaycasts = true;
        _instance.StartCoroutine(
            Utils.FadeCanvasGroup(true, _instance.customLoadingPanels[id], 10));
        _instance._loadingScreenOn = true;
    }

    #region Open Scene

    /// <summary>
    /// The profile-change event fires after a quarter second. The slider is reset and the loading
    /// screen shown, and half a second later the saved chapter loads: SceneNo 3 loads build index
    /// 4.
    /// </summary>
    public static void PlayGame()
    {
        _instance.StartCoroutine(Utils.DelayedAction(.25f, () => { EventManager.TriggerEvent(MyEventType.ProfileChange.ToString()); }));
        _instance.loadingSlider.value = 0;
        ShowLoadScreen();
        _instance.StartCoroutine(Utils.DelayedAction(.5f, () => { _instance.StartCoroutine(LoadScene(Utils.SceneNo + 1)); }));
    }

    /// <summary>
    /// Saves first, then loads the bonus scene by name. -1 tells LoadScene to use the name.
    /// </summary>
    public static void LoadBonusScene()
    {
        _instance.loadingSlider.value = 0;
        SaveGame();
        ShowLoadScreen();
        _instance.StartCoroutine(
            Utils.DelayedAction(.5f, () => { _instance.StartCoroutine(LoadScene(-1, "BonusScene")); }));
    }

    public static void LoadMainMenu()
    {
        _instance.loadingSlider.value = 0f;
        ShowLoadScreen();
        _instance.StartCoroutine(Utils.DelayedAction(.5f, () => { _instance.StartCoroutine(LoadScene(1)); }));
    }

    /// <summary>
    /// Yields one frame before starting the async load, then updates the slider every frame until
    /// the load is done. Unity reports progress 0.9 once loading finishes and activation is
    /// pending, so adding 0.1 brings the slider to 1 at that point.
    /// </summary>
    private static IEnumerator LoadScene(int sceneNo = -1, string sceneName = "")
    {
        yield return null;
        var asyncOperation = sceneNo != -1
            ? SceneManager.LoadSceneAsync(sceneNo)
            : SceneManager.LoadSceneAsync(sceneName);
        while (!asyncOperation.isDone)
        {
            _instance.loadingSlider.value = asyncOperation.progress + .1f;
            yield return null;
        }
    }

    /// <summary>
    /// With a delay, the clip is scheduled on the main source, or on subAudioSource if the main one
    /// is playing, replacing that source's clip. Without a delay, a busy main source sends the clip
    /// to subAudioSource as an overlapping one-shot; otherwise the clip becomes the main source's
    /// clip.
    /// </summary>
    private static void PlaySound(AudioClip clip, float delay = 0f)
    {
        if (clip == null)
            return;
        if (delay > 0f)
        {
            if (_instance.audioSource.isPlaying)
            {
                _instance.subAudioSource.clip = clip;
                _instance.subAudioSource.PlayDelayed(delay);
            }
            else
            {
                _instance.audioSource.clip = clip;
                _instance.audioSource.PlayDelayed(delay);
            }

            return;
        }

        if (_instance.audioSource.isPlaying)
            _instance.subAudioSource.PlayOneShot(clip);
        else
        {
            _instance.audioSource.clip = clip;
            _instance.audioSource.Play();
        }
    }

    #endregion

    public static void ShowInventory(bool flag = true)
    {
        // Toggles the active state of the serialized inventory object.
        _instance.inventory.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Registered in Awake, so the save is written before the application closes.
    /// </summary>
    private static bool WantsToQuit()
    {
        SaveGame();
        return true;
    }
}
