/*
 * Extends the shared inventory row with cursor dragging, particle highlights and the entry points
 * for options, tutorial, achievements, the book, the puzzle and illustrations. An object assigned
 * to ObjectInCursor follows the mouse in Update until the left button is released, and
 * ReleaseObject then hands it back to AddItem as an existing item so it returns to the slot with
 * its name. The two particle effects are created once in Start and are moved and replayed by
 * HighlightItem and HighlightFullItem. lockingZone is flipped by Options and TutorialView, while
 * uiLockingZone's blocksRaycasts flag is raised when the book or an illustration opens and lowered
 * by CloseBook or HideLockingZone.
 */
using Data;
using Gameplay.GameText;
using Gameplay.Games;
using Gameplay.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Gameplay.Inventory
{
    public class Inventory : InventoryBase
    {
        public ItemLabel ItemLabel;
        public GameObject ItemSpawnFxPrefab;
        public GameObject CompleteItemFxPrefab;

        public Camera inventoryCamera;

        // UI
        public GameObject inventoryBlock;

        public GameObject lockingZone;
        public PauseView pauseView;
        [SerializeField] private OptionsView optionsView;
        [SerializeField] private TutorialView tutorialView;

        [SerializeField] private AchievementsNotificationItem achievementsNotificationItem;
        [SerializeField] private UnityEngine.Animation achievementsAnimation;

        [SerializeField] private Button.ButtonEvent openBook;
        [SerializeField] private UnityEngine.UI.Button closeBook;
        [SerializeField] private UnityEngine.UI.Button puzzleButton;
        [SerializeField] private CanvasGroup uiLockingZone;

        [SerializeField] private PuzzleGame puzzleGame;
        [SerializeField] private Illustration illustration;

        private GameObject _optionsWindow;

        // Cursor
        private GameObject _objectInCursor;

        // Иконки появления
        private GameObject _itemSpawnFx;
        private GameObject _completeItemFx;

        private void Start()
        {
            // Both effects are created together and only here, so testing one of them is enough to
            // know whether both exist.
            if (!_completeItemFx)
            {
                _completeItemFx = Instantiate(CompleteItemFxPrefab);
                _itemSpawnFx = Instantiate(ItemSpawnFxPrefab);
            }

            // Parenting the effects to this object makes them move with it and be destroyed along
            // with it.
            _completeItemFx.transform.SetParent(transform);
            _itemSpawnFx.transform.SetParent(transform);

            // The camera is enabled only for build indices 2 to 6, the same range ShowGameOptions
            // accepts as game scenes.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                inventoryCamera.enabled = scene.buildIndex >= 2 && scene.buildIndex <= 6;
            };
        }

        /// <summary>
        /// Cleared whenever a new object is attached and set at the end of each Update, so the
        /// mouse-up that picked the item (Item reacts in OnMouseUpAsButton) cannot also release it
        /// in that same frame.
        /// </summary>
        private bool _isTaken;

        private void Update()
        {
            if (!_objectInCursor) return;

            if (Input.GetMouseButtonUp(0) && _isTaken)
            {
                ReleaseObject();
            }
            else
            {
                // The screen point is converted through the inventory camera, and the object's own
                // z is kept so that only x and y follow the cursor; the count text is a separate
                // object, so it is moved to the same point to stay with the item.
                var position = inventoryCamera.ScreenToWorldPoint(Input.mousePosition);
                _objectInCursor.transform.position = new Vector3(position.x, position.y,
                    _objectInCursor.transform.position.z);
                _objectInCursor.GetComponent<Item>().CollectItemText.transform.position = new Vector3(
                    position.x, position.y,
                    _objectInCursor.transform.position.z);
            }

            _isTaken = true;
        }

        public GameObject ObjectInCursor
        {
            get => _objectInCursor;
            set
            {
                // Assigning a new object while another is held first returns the old one to its
                // slot; assigning null only forgets the current object without putting it back
                // anywhere.
                if (value)
                {
                    if (_objectInCursor) ReleaseObject();

                    _isTaken = false;
                    _objectInCursor = value;
                    // Passing false with OnCursor is undone by AddItem's existing-item path, which
                    // calls Utils.Activate with true and OnCursor when the object is released.
                    Utils.Activate(_objectInCursor, false, ActivationType.OnCursor);
                }
                else
                {
                    _objectInCursor = value;
                }
            }
        }

        /// <summary>
        /// The effect is shared, so a second call before the first finishes moves and restarts the
        /// same particle system; the effect keeps its own z.
        /// </summary>
        public void HighlightFullItem(Vector2 position)
        {
            _completeItemFx.transform.position = new Vector3(position.x, position.y,
                _completeItemFx.transform.position.z);
            _completeItemFx.GetComponent<ParticleSystem>().Play();
        }

        public void HighlightItem(Vector2 position)
        {
            _itemSpawnFx.transform.position = new Vector3(position.x, position.y,
                _itemSpawnFx.transform.position.z);
            _itemSpawnFx.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// Losing focus opens the pause view; getting focus back does nothing here, so the player
        /// closes the pause view themselves.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                pauseView.OpenView();
            }
        }

        /// <summary>
        /// Show game options if it's possible to do this in current scene
        /// </summary>
        public bool ShowGameOptions()
        {
            // Options open only in build indices 2 to 6, with an enabled main camera and no
            // locking zone already shown.
            int id = SceneManager.GetActiveScene().buildIndex;

            // Camera.main is tested for null before its enabled flag is read.
            if (Camera.main == null || !Camera.main.enabled ||
                id < 2 || id > 6 || lockingZone.activeSelf)
                return false;

            // A raycast-blocking puzzle panel counts as open: the call then closes the puzzle (and
            // an open illustration first) and shows the open-book button again instead of opening
            // options. If the illustration blocks raycasts but its storyPic is not active, the
            // call returns true and changes nothing.
            if (puzzleGame.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                if (illustration.GetComponent<CanvasGroup>().blocksRaycasts && !illustration.storyPic.IsActive())
                    return true;

                if (illustration.GetComponent<CanvasGroup>().blocksRaycasts)
                    illustration.ClosePanel();

                puzzleGame.ClosePanel();
                openBook.gameObject.SetActive(true);
            }
            else
            {
                Options(true);
            }

            return true;
        }

        public void Options(bool isGameScene = false)
        {
            // The window sound is skipped only when the active scene has build index 1.
            if (SceneManager.GetActiveScene().buildIndex != 1)
                GameManager.PlayUISound(UISound.WindowActivity);

            optionsView.OpenView(isGameScene);
            // The zone is flipped rather than set, so opening and closing go through this same
            // call; ShowGameOptions refuses to open while the zone is shown.
            lockingZone.SetActive(!lockingZone.activeSelf);
        }

        public void UpdateOptionsSlidersValues()
        {
            optionsView.UpdateSlidersValues();
        }

        public void Restart()
        {
            // Saved data is wiped through Utils before the item objects in the shared list are
            // destroyed.
            Utils.ClearAllData();
            KillAllItems();
        }

        public void TutorialView()
        {
            GameManager.PlayUISound(UISound.WindowActivity);
            tutorialView.OpenView();
            lockingZone.SetActive(!lockingZone.activeSelf);
        }

        public void ShowAchievementsNotification(int id)
        {
            // id is used directly as the key into the achievements collection for the current
            // localization.
            var achievement = GameSettings.Localization.DataManager.GetAchievements[id];
            achievementsNotificationItem.Init(achievement.activeImage, achievement.titleId,
                achievement.descriptionId);
            achievementsAnimation.Play();
            GameManager.PlayUISound(UISound.AchievementsNotification);
        }

        public void OpenBook()
        {
            openBook.Event.Invoke();
            // Raycasts are blocked after the book's event fires; CloseBook does the reverse order
            // and unblocks.
            uiLockingZone.blocksRaycasts = true;
        }

        public void CloseBook()
        {
            closeBook.onClick.Invoke();
            uiLockingZone.blocksRaycasts = false;
        }

        public void OpenPuzzle()
        {
            puzzleButton.onClick.Invoke();
        }

        /// <summary>
        /// Input is blocked and the book opened at once, and the illustration animation is started
        /// only after a delay of 1 through Utils.DelayedAction, so it starts once the book is
        /// already opening.
        /// </summary>
        public void PlayIllustrationAnimation(byte id, bool autoHideLockingZone)
        {
            uiLockingZone.blocksRaycasts = true;
            openBook.Event.Invoke();
            StartCoroutine(Utils.DelayedAction(1, () => { illustration.PlayIllustrationAnimation(id, autoHideLockingZone); }));
        }

        public void PlayIllustrationsAnimation(byte startId, byte finId)
        {
            uiLockingZone.blocksRaycasts = true;
            openBook.Event.Invoke();
            StartCoroutine(Utils.DelayedAction(1, () => { illustration.PlayIllustrationsAnimation(startId, finId); }));
        }

        /// <summary>
        /// Reads uiLockingZone, not the lockingZone object that Options and TutorialView flip.
        /// </summary>
        public bool LockingZoneIsActive => uiLockingZone.blocksRaycasts;

        /// <summary>
        /// With the default false this unblocks raycasts; passing true blocks them instead.
        /// </summary>
        public void HideLockingZone(bool flag = false)
        {
            uiLockingZone.blocksRaycasts = flag;
        }

        /// <summary>
        /// AddItem with isNew false puts the object back in the slot holding its name, reactivates
        /// it and raises the panel through PickUp because load is false.
        /// </summary>
        private void ReleaseObject()
        {
            AddItem(_objectInCursor, false, false);
            _objectInCursor = null;
        }
    }
}
