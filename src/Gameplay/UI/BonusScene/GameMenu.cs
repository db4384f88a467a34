/*
 * Builds the mini-game menu from serialized data, four entries per page, and runs the chosen game
 * inside a frame. Start creates one menu item per MiniGameData and wires its button to SelectGame.
 * SelectGame fades out the menu, activates the game after 0.2 seconds, rebinds the reset button
 * and subscribes to WinAction. A close or a win returns to the menu, unsubscribes WinAction and
 * hands ESC back to closeGameMenuButton; while a game runs, ESC goes to closeButton. The
 * navigation panel and the arrow methods share currentPageNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class GameMenu : MonoBehaviour
    {
        [Serializable]
        public class MiniGameData
        {
            public Sprite image;
            public short titleId;
            public Games.AbstractGame prefab;
        }
        
        [SerializeField] private NavigationPanel navigationPanel;
        [SerializeField] private CanvasGroup gamesMenu;
        [SerializeField] private UnityEngine.UI.Button closeButton;
        [SerializeField] private UnityEngine.UI.Button resetButton;
        [SerializeField] private MiniGameData[] miniGames;
        [SerializeField] private MiniGameMenuItem miniGameMenuItemPrefab;
        [SerializeField] private GameObject content;

        [SerializeField] private GameObject frame;
        [SerializeField] private Text description;
        [SerializeField] private UnityEngine.UI.Button closeGameMenuButton;
        [SerializeField] private BonusSceneMenu bonusSceneMenu;

        /// <summary>
        /// One-based: page n shows items (n-1)*pageSize up to n*pageSize-1.
        /// </summary>
        private List<MiniGameMenuItem> items = new List<MiniGameMenuItem>();
        private int currentPageNumber = 1;
        private int pageSize = 4;

        private Games.AbstractGame currentGame;
        private int numberOfPages;
        
        public void SelectRightArrow()
        {
            currentPageNumber++;
            
            // Rounds the page count up, so with 9 items (9+3)/4 = 3 and the page stops at 3. With
            // no items the limit is 0, and no item is shown.
            currentPageNumber = Math.Min(currentPageNumber, (items.Count + (pageSize - 1)) / pageSize);
            
            items.ForEach(item => item.gameObject.SetActive(false));
            items.Where((item, i) => i >= (currentPageNumber - 1) * pageSize && i < currentPageNumber * pageSize)
                .ToList().ForEach(item => item.gameObject.SetActive(true));
        }

        public void SelectLeftArrow()
        {
            currentPageNumber--;
            
            // Never goes below page 1.
            currentPageNumber = Math.Max(currentPageNumber, 1);
            items.ForEach(item => item.gameObject.SetActive(false));
            items.Where((item, i) => i >= (currentPageNumber - 1) * pageSize && i < currentPageNumber * pageSize)
                .ToList().ForEach(item => item.gameObject.SetActive(true));
        }

        void Start()
        {
            miniGames.ToList().ForEach(game =>
            {
                var i = Instantiate(miniGameMenuItemPrefab, content.transform);
                i.Init(game.image, game.titleId);
                i.button.onClick.AddListener(() =>
                {
                    SelectGame(game.prefab);
                });
                
                items.Add(i);
            });
            
            items.Where((item, i) => i >= pageSize).ToList().ForEach(item => item.gameObject.SetActive(false));

            // Uses the same rounding as the arrow limit: 9 items give ceil(2.25) = 3 navigation
            // entries.
            numberOfPages = (int)Math.Ceiling((double)items.Count / pageSize);
            
            navigationPanel.SpawnItems(numberOfPages);
            navigationPanel.Action += ChangePage;

            // currentGame stays null until a game is first selected, so the close path checks it
            // before hiding the game.
            closeButton.onClick.AddListener(() =>
            {
                if (currentGame != null)
                {
                    currentGame.gameObject.SetActive(false);
                    currentGame.WinAction -= WinGame;
                }
                
                frame.SetActive(false);
                ShowHideCanvasGroup(gamesMenu);
                
                bonusSceneMenu.SetCloseButton(closeGameMenuButton);
            });
        }

        void ChangePage(int id)
        {
            // The navigation id is zero-based, so id 1 selects page 2, which shows items 4 to 7.
            if (currentPageNumber != id + 1) GameManager.PlayUISound(UISound.WindowActivity);
            currentPageNumber = id + 1;
            
            items.ForEach(item => item.gameObject.SetActive(false));
            items.Where((item, i) => i >= (currentPageNumber - 1) * pageSize && i < currentPageNumber * pageSize)
                .ToList().ForEach(item => item.gameObject.SetActive(true));
        }

        void SelectGame(Games.AbstractGame game)
        {
            description.text = GameSettings.Localization.DataManager.GetTranslate(game.DescriptionId);
            ShowHideCanvasGroup(gamesMenu, false);
            
            StartCoroutine(Utils.DelayedAction(0.2f, () =>
            {
                // The referenced game object is activated directly, 0.2 seconds after the menu
                // fade has started.
                game.gameObject.SetActive(true);
                frame.SetActive(true);
            }));
            
            // Removing the earlier listeners keeps the reset button bound only to the game just
            // selected.
            resetButton.onClick.RemoveAllListeners();
            resetButton.onClick.AddListener(() =>
            {
                GameManager.PlayUISound(UISound.MGReset);
                game.Reset();
            });

            // This subscription is removed again in WinGame and in the close button handler.
            game.WinAction += WinGame;
            currentGame = game;
            
            bonusSceneMenu.SetCloseButton(closeButton);
        }

        /// <summary>
        /// Runs when the current game raises WinAction and takes the same steps as the close
        /// button.
        /// </summary>
        private void WinGame()
        {
            currentGame.gameObject.SetActive(false);
            currentGame.WinAction -= WinGame;
                
            frame.SetActive(false);
            ShowHideCanvasGroup(gamesMenu);
                
            bonusSceneMenu.SetCloseButton(closeGameMenuButton);
        }
        
        private void ShowHideCanvasGroup(CanvasGroup group, bool showFlag = true)
        {
            group.blocksRaycasts = showFlag;
            StartCoroutine(Utils.FadeCanvasGroup(showFlag, group, 3f));
        }
    }
}
