/*
 * Base behaviour for mini-games that, while a game is active, shows a shared localized description
 * box and shared Reset/Skip buttons and forwards the global reset and skip events to the subclass.
 * Awake prepares the description text and listener delegates. OnEnable, or Activate(false), turns
 * the game on, and OnDisable or Deactivate(false) undoes those steps. The description box, its
 * start position and both buttons are static, so every mini-game shares one set. When
 * isOnGameScene is false, the UI and event work is skipped, leaving only IsActive, Reset on
 * re-enable and WinAction.
 */
using Gameplay.Logic;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
public abstract class AbstractGame : MonoBehaviour
{
    /// <summary>
    /// When false, the game runs without the description box, buttons, inventory panel or event
    /// subscriptions, and Awake marks it active at once.
    /// </summary>
    [SerializeField]
    protected bool isOnGameScene = true;
    public int DescriptionId;
    public bool IsActive;
    public ChapterOneSound winSound;
    /// <summary>
    /// Added to winSound's underlying value in Win, so a value of 2 selects the entry two values
    /// after winSound; a sum of zero plays no specific win sound.
    /// </summary>
    public ushort winSoundId;

    private UnityAction _resetListener;
    private UnityAction _skipListener;
    private string _description;
    /// <summary>
    /// These statics are created or looked up once and then reused by every mini-game instance, so
    /// changes made by one game are seen by the next.
    /// </summary>
    private static GameObject _resetButton;
    private static GameObject _skipButton;
    private static GameObject _descriptionObj;
    /// <summary>
    /// Captured only while still zero, so it keeps the box's first spawned position and lets
    /// OnDisable and Deactivate return the box there.
    /// </summary>
    private static Vector3 _startPosition;
    private Coroutine _coroutine;
    /// <summary>
    /// Stays false until the first enable while active; after that, each enable while active calls
    /// Reset so the game starts fresh.
    /// </summary>
    private bool wasActivated;

    private DateTime activationTime;

 
	protected virtual void Awake ()
	{
        if (!isOnGameScene)
        {
            Activate(true);
            return;
        }
        // Loaded from Resources only by the first game's Awake; later games reuse the hidden
        // instance.
        if (_descriptionObj == null)
        {
            _descriptionObj = Instantiate(Resources.Load<GameObject>("MessageBox4MG"));
            _descriptionObj.SetActive(false);
            if (_startPosition == Vector3.zero)
            {
                _startPosition = _descriptionObj.transform.position;
            }
        }

        _description = GameSettings.Localization.DataManager.GetTranslate(DescriptionId);
        // Stored in fields so that StopListening later receives the same delegate instances that
        // StartListening registered.
        _resetListener = Reset;
        _skipListener = Skip;
	}

    public abstract void Reset();

    public event Action WinAction;

    private void OnEnable()
    {
        // Off the game scene only the reset-on-re-enable rule applies; Awake has already set
        // IsActive through Activate(true).
        if (!isOnGameScene)
        {
            if (IsActive)
            {
                if (wasActivated) { Reset(); }
                else { wasActivated = true; }
            }

            return;
        }
        // Runs on every enable so the buttons are found before they are shown or hidden below.
        InitResetButton();
        if (IsActive)
        {
            EventManager.TriggerEvent(MyEventType.MiniGameActive.ToString());
            EventManager.StartListening(MyEventType.MiniGameReset.ToString(), _resetListener);
            EventManager.StartListening(MyEventType.MiniGameSkip.ToString(), _skipListener);
            _descriptionObj.GetComponent<TextMesh>().text = _description;
            _descriptionObj.SetActive(true);
            _descriptionObj.GetComponent<Gameplay.Animation.MyAnimation>().PlayAnimation(false);
            if (_resetButton)
            {
                _resetButton.SetActive(true);
                _skipButton.SetActive(true);
            }

            // Lowered while the game is active and raised again in OnDisable or Deactivate.
            GameManager.Inventory.InventoryPanel.GoingDown();
            
            if (wasActivated) { Reset(); }
            else { wasActivated = true; }
            // The handle is kept so OnDisable can stop the delayed sound if the game closes within
            // 0.25 s. It starts after Reset, which may stop the game's coroutines.
            _coroutine = StartCoroutine(Utils.DelayedAction(0.25f, () => GameManager.PlayUISound(UISound.MGActivation)));
            return;
        }
        
        if (_resetButton)
        {
            _resetButton.SetActive(false);
            _skipButton.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (!isOnGameScene)
        {
            return;
        }

        // Tears down only what an active enable set up, since an inactive game registered nothing.
        if (IsActive)
        {
            GameManager.Inventory.InventoryPanel.GoingUp();
            EventManager.TriggerEvent(MyEventType.MiniGameInActive.ToString());
            EventManager.StopListening(MyEventType.MiniGameReset.ToString(), _resetListener);
            EventManager.StopListening(MyEventType.MiniGameSkip.ToString(), _skipListener);
            if (_descriptionObj != null)
            {
                _descriptionObj.SetActive(false);
                _descriptionObj.transform.position = _startPosition;
            }
            StopCoroutine(_coroutine);            
        }
    }

    /// <summary>
    /// With onLoad true only the flag is set and Unity's own OnEnable does the setup later; with
    /// false OnEnable runs directly, so an already enabled object is set up at once.
    /// </summary>
    public void Activate(bool onLoad)
    {
        IsActive = true;
        if (!onLoad)
        {
            OnEnable();
            if (isOnGameScene)
            {
                activationTime = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Repeats OnDisable's teardown without disabling the object; with onLoad true only the flag
    /// changes.
    /// </summary>
    public virtual void Deactivate(bool onLoad)
    {
        IsActive = false;
        if (!isOnGameScene)
        {
            return;
        }

        if (!onLoad)
        {
            EventManager.TriggerEvent(MyEventType.MiniGameInActive.ToString());
            EventManager.StopListening(MyEventType.MiniGameReset.ToString(), _resetListener);
            EventManager.StopListening(MyEventType.MiniGameSkip.ToString(), _skipListener);

            _descriptionObj.SetActive(false);
            _descriptionObj.transform.position = _startPosition;
            GameManager.Inventory.InventoryPanel.GoingUp();
        }
    }

    protected virtual void Skip()
    {
        // Records in the save data that a skip was used; it is set once and never cleared here.
        if (!Utils.GetBool(SaveKey.MGSkipUsed.ToString()))
        {
            Utils.SetBool(SaveKey.MGSkipUsed.ToString(), true);
        }
    }

    protected virtual void Win()
    {
        // WinAction fires on both kinds of scene, before the buttons are hidden and the game is
        // saved.
        if (WinAction != null)
        {           
            WinAction();
        }

        if (!isOnGameScene)
        {
            return;
        }        

        DisableResetButton();
        if (winSound + winSoundId != 0)
        {
            GameManager.PlaySound(winSound + winSoundId);
        }        
        GameManager.PlayUISound(UISound.MGWin);
        GameManager.SaveGame();
    }

    public void DisableResetButton()
    {
        if (_resetButton)
        {
            _resetButton.SetActive(false);
            _skipButton.SetActive(false);
        }
    }

    private void InitResetButton()
    {
        // Unity's == treats a destroyed button from an unloaded scene as null, so the tags are
        // searched again.
        if (_resetButton == null)
        {
            _resetButton = GameObject.FindWithTag("Reset");
            _skipButton = GameObject.FindWithTag("Skip");
            // The first lookup made by an inactive game hides the buttons it found.
            if (!IsActive && _resetButton)
            {
                _resetButton.SetActive(false);
                _skipButton.SetActive(false);
            }
        }
    }
}
}
