using System.Collections.Generic;
using System.IO;
using GameSettings;
using GameSettings.Localization;
using Gameplay.Animation;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    const ushort PlayerSlots = 6;
    List<string> _playerList = new List<string>(PlayerSlots);

    public PlayerHandler[] playerHandlers = new PlayerHandler[PlayerSlots];

    public CanvasGroup mainPlayerBgPanel;
    public CanvasGroup changePlayerPanel;
    public CanvasGroup mainMenuButtonPanel;
    public CanvasGroup createPlayerPanel;
    public CanvasGroup warningDeletePlayerPanel;

    public Text currentPlayerNameText;
    public InputField newPlayerName;
    public Button createNewPlayerButton;
    public Button openChangePlayerPanelButton;
    public Button quitButton;

    public Button closeDeleteWarningPanelButton;
    int _deletingPlayerIndex;

    public CanvasGroup demoPanel;
    public CanvasGroup warningDataDamagePanel;
    public Text warningDataDamageText;

    public Button authorsViewButton;

    public CanvasGroup mainCanvasGroup;

    Button currentCloseButton;
    bool closeButtonBlocker;

    public SimpleSpineAnimControl mainAnimation;

    void Start()
    {
        var di = new DirectoryInfo(GameManager.SaveDataPath);
        if( di.Exists ) {
            var files = di.GetFiles( "*.save" );
            ushort i = 0;
            foreach( var file in files ) {
                if ( i >= PlayerSlots ) {
                    break;
                }
                _playerList.Add( file.Name.Replace( ".save", "" ) );
                i++;
            }

            var lastPlayer = PlayerPrefs.GetString( "LastPlayer" );
            if( string.IsNullOrEmpty( lastPlayer ) ) {
                if( _playerList.Count > 0 ) {
                    GameManager.CurrentPlayerName = _playerList[0];
                }
                else {
                    CreateDefaultProfile();
                }
            }
            else {
                if( _playerList.Contains( lastPlayer ) ) {
                    GameManager.CurrentPlayerName = lastPlayer;
                }
                else {
                    if( _playerList.Count > 0 ) {
                        GameManager.CurrentPlayerName = _playerList[0];
                    }
                    else {
                        CreateDefaultProfile();
                    }
                }
            }
            currentPlayerNameText.text = GameManager.CurrentPlayerName;

            GameManager.LoadGame(OpenWarningDataDamagePanel );
        }
        else {
            Directory.CreateDirectory(GameManager.SaveDataPath);
            CreateDefaultProfile();
        }

        GameManager.pressedESC += OnEscPressed;

        ResetCloseButton();

        if( GameManager.openAuthorsView ) {
            authorsViewButton.onClick.Invoke();
            GameManager.openAuthorsView = false;
        }

        closeButtonBlocker = true;
        StartCoroutine(Utils.DelayedAction(1.5f, () => {
            StartCoroutine(Utils.FadeCanvasGroup(true, mainCanvasGroup));
            mainCanvasGroup.blocksRaycasts = true;
            closeButtonBlocker = false;
        }));
    }

    public void HideDemoPanel()
    {
        #if !UNITY_WEBGL && !UNITY_EDITOR
        demoPanel.gameObject.SetActive(false);
        #endif
    }

    public void PlayGame()
    {
        if( string.IsNullOrEmpty( GameManager.CurrentPlayerName ) ) {
            OpenChangePlayerPanel();
        }
        else {
            mainMenuButtonPanel.blocksRaycasts = false;
            GameManager.PlayGame();
        }
    }

    public void BonusScene()
    {
        mainMenuButtonPanel.blocksRaycasts = false;
        GameManager.LoadBonusScene();
    }

    public void OpenChangePlayerPanel()
    {
        for( int i = 0; i < PlayerSlots; i++ ) {
            if( i < _playerList.Count ) {
                playerHandlers[i].Initialize( (ushort)i, _playerList[i] );
                playerHandlers[i].gameObject.SetActive( true );
                if( GameManager.CurrentPlayerName == _playerList[i] ) {
                    playerHandlers[i].Selected();
                }
                else {
                    playerHandlers[i].Unselected();
                }
            }
            else {
                playerHandlers[i].gameObject.SetActive( false );
            }
        }

        CheckPlayersAmount();

        if( mainMenuButtonPanel.blocksRaycasts ) {
            ShowHideCanvasGroup( mainMenuButtonPanel, false );
            mainAnimation.Fade(false);
        }
        StartCoroutine( Utils.DelayedAction( 0.2f, () => ShowHideCanvasGroup( changePlayerPanel ) ) );
    }

    public void OpenCreatePlayerPanel()
    {
        ShowHideCanvasGroup( changePlayerPanel, false );
        StartCoroutine( Utils.DelayedAction( 0.2f, () => ShowHideCanvasGroup(createPlayerPanel) ) );

        newPlayerName.Select();
    }

    public void OnCreatePlayer()
    {
        var newName = newPlayerName.text;
        if( !string.IsNullOrEmpty(newName) && newName.Length > 0 ) {
            if( _playerList.Contains( newName ) ) {
                return;
            }

            GameManager.CurrentPlayerName = newName;
            currentPlayerNameText.text = newName;
            _playerList.Add( newName );
            GameManager.LoadGame();
            GameManager.SaveGame();

            ResetCloseButton();

            ShowHideCanvasGroup( createPlayerPanel, false );
            ShowHideCanvasGroup( mainMenuButtonPanel );
            mainAnimation.Fade(true);
        }
    }

    public void SetPlayerName( int index )
    {
        if( index < 0 || index >= _playerList.Count ) {
            return;
        }

        GameManager.CurrentPlayerName = _playerList[index];
        currentPlayerNameText.text = _playerList[index];
        GameManager.LoadGame(OpenWarningDataDamagePanel);
        SelectPlayerProfile((ushort)index);
    }

    public void OnDeletePlayer( int index )
    {
        ShowHideCanvasGroup( changePlayerPanel, false );
        StartCoroutine( Utils.DelayedAction( 0.2f, () => ShowHideCanvasGroup( warningDeletePlayerPanel ) ) );
        _deletingPlayerIndex = index;
        currentCloseButton = closeDeleteWarningPanelButton;
    }

    public void ConfirmDeletePlayer()
    {
        var path = GameManager.SaveDataPath + _playerList[_deletingPlayerIndex] + ".save";
        if( File.Exists( path ) ) {
            File.Delete( path );
        }

        if( _playerList[_deletingPlayerIndex] == GameManager.CurrentPlayerName ) {
            GameManager.CurrentPlayerName = "";
            currentPlayerNameText.text = "";
        }

        _playerList.RemoveAt( _deletingPlayerIndex );

        ShowHideCanvasGroup( warningDeletePlayerPanel, false );

        if( _playerList.Count == 0 ) {
            CreateDefaultProfile();
        }
        else if( string.IsNullOrEmpty( GameManager.CurrentPlayerName ) ) {
            SetPlayerName( _playerList.Count - 1 );
        }

        OpenChangePlayerPanel();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void Options()
    {
        currentCloseButton = null;

        ShowHideCanvasGroup( mainMenuButtonPanel, false );
        mainAnimation.Fade(false);

        StartCoroutine( Utils.DelayedAction( 0.2f, () => {
            GameManager.Inventory.Options( false );
            EventManager.StartListening( MyEventType.ClosedOptions.ToString(), OnOptionsClosed );
        } ) );
    }

    public void HideCanvasGroup( CanvasGroup group )
    {
        EventSystem.current.SetSelectedGameObject(null);

        ShowHideCanvasGroup( group, false );
        if( group.name == "DeleteWarningPanel" ) {
            StartCoroutine( Utils.DelayedAction( 0.2f, () => ShowHideCanvasGroup(changePlayerPanel)) );            
            return;
        }
        StartCoroutine(Utils.DelayedAction(0.2f, () => {
            ShowHideCanvasGroup( mainMenuButtonPanel );
            mainAnimation.Fade(true);
        }));
    }

    public void ShowCanvasGroup( CanvasGroup group )
    {
        EventSystem.current.SetSelectedGameObject(null);

        ShowHideCanvasGroup( mainMenuButtonPanel, false );
        mainAnimation.Fade(false);
        StartCoroutine(Utils.DelayedAction(0.2f, () => ShowHideCanvasGroup( group )));
    }

    public void PlayUIButtonSound( bool press )
    {
        GameManager.PlayUISound(press ? UISound.ButtonPress : UISound.ButtonHighlight );
    }

    public void ConfirmDataDamage()
    {
        EventSystem.current.SetSelectedGameObject(null);
        ShowHideCanvasGroup( warningDataDamagePanel, false );
        GameManager.SaveGame();
    }

    /// <summary>
    /// Событие закрытия настроек
    /// </summary>
    void OnOptionsClosed()
    {
        EventManager.StopListening( MyEventType.ClosedOptions.ToString(), OnOptionsClosed );
        ShowHideCanvasGroup( mainMenuButtonPanel );
        mainAnimation.Fade(true);
        ResetCloseButton();
    }

    /// <summary>
    /// Открытие панельки с предупреждением о повреждении файлов сохранений
    /// </summary>
    void OpenWarningDataDamagePanel(string playerName)
    {
        EventSystem.current.SetSelectedGameObject(null);
        warningDataDamageText.text = DataManager.GetTranslate( 751 ) + playerName;
        ShowHideCanvasGroup( warningDataDamagePanel );
    }

    /// <summary>
    /// Показать/скрыть панельку (канвас)
    /// </summary>
    /// <param name="group">сам панель канвас</param>
    /// <param name="showFlag">показать или скрыть</param>
    void ShowHideCanvasGroup( CanvasGroup group, bool showFlag = true )
    {
        group.blocksRaycasts = showFlag;
        StartCoroutine( Utils.FadeCanvasGroup( showFlag, group ) );
    }

    void CreateDefaultProfile()
    {
        var defaultName = DataManager.GetTranslate( 602 );
        GameManager.CurrentPlayerName = defaultName;
        currentPlayerNameText.text = defaultName;
        GameManager.LoadGame();

        _playerList.Add( defaultName );
    }

    void SelectPlayerProfile( ushort index )
    {
        for( int i = 0; i < playerHandlers.Length; i++ ) {
            if( playerHandlers[i].gameObject.activeSelf ) {
                if( i == index ) {
                    playerHandlers[i].Selected();
                }
                else {
                    playerHandlers[i].Unselected();
                }                
            }
        }
    }

    void CheckPlayersAmount()
    {
        createNewPlayerButton.interactable = _playerList.Count < PlayerSlots;
        createNewPlayerButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = _playerList.Count < PlayerSlots;
        openChangePlayerPanelButton.interactable = _playerList.Count < PlayerSlots;
        openChangePlayerPanelButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = _playerList.Count < PlayerSlots;
    }

    public void AddToWishList()
    {
        Application.OpenURL("steam://store/YOUR_STEAM_APP_ID");
    }

    public void SetCloseButton( Button button )
    {
        currentCloseButton = button;
        BlockCloseButton();
    }
    public void ResetCloseButton()
    {
        currentCloseButton = quitButton;
        BlockCloseButton();
    }

    void BlockCloseButton()
    {
        closeButtonBlocker = true;
        StartCoroutine( Utils.DelayedAction( 0.4f, () => closeButtonBlocker = false ) );
    }
    void OnEscPressed()
    {
        if( currentCloseButton != null && !warningDataDamagePanel.blocksRaycasts && !closeButtonBlocker ) {
            currentCloseButton.onClick.Invoke();
        }
    }

    void OnDestroy()
    {
        GameManager.pressedESC -= OnEscPressed;
    }
}
