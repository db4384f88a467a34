/*
 * Gathers public methods with at most one simple argument, a shape that UnityEvents and animation
 * events can call. Each forwards to GameManager to show messages, play sounds and cutscenes, open
 * scenes, unlock achievements and illustrations, or block input. Start shows each initialMessages
 * id only once across saves, using a saved bool keyed by that id. The roar methods share one
 * timestamp, lastFlytrapClick, as their cooldown, so any creature sound blocks all the others for
 * its interval. Each accepted roar also raises the FearFactor event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameSettings.Localization;
using Gameplay.Logic;

namespace Gameplay.GameText
{
    public class ShowMessage : MonoBehaviour
    {
        public GameObject mainBlock;
        [SerializeField] private List<int> initialMessages;
        /// <summary>
        /// Defaults to DateTime.MinValue, so the first roar always passes its cooldown.
        /// </summary>
        private DateTime lastFlytrapClick;
        
        private void Start()
        {
            initialMessages.ForEach(ShowOnce);
        }

        public void Show(int id)
        {
            GameManager.ShowMessage(id);
        }

        public void ShowOnce(int id)
        {
            // The key is the id as decimal text, for example 277 becomes "277". It shares Utils'
            // bool storage with every other key.
            if (Utils.GetBool(id.ToString()))
                return;

            GameManager.ShowMessage(id);
            Utils.SetBool(id.ToString(), true);
        }

        public void ShowGoDownLightCandles()
        {
            // Message 277 appears only while the candles save flag is unset.
            if (!Utils.GetBool(SaveKey.S1L4KeyCandlesIsLit.ToString()))
                GameManager.ShowMessage(277);
        }

        [Obsolete]
        public void PlayTaskSound()
        {
            GameManager.PlayUISound(UISound.TaskActivity);
        }

        public void PlayBangSound(bool onLoad)
        {
            // When onLoad is true, the sound is skipped.
            if (!onLoad)
                GameManager.PlaySound(ChapterOneSound.ВзрывПетард);
        }

        public void PlayRuneWrongSound()
        {
            GameManager.PlaySound(ChapterOneSound.НажимаемРунуНеправильно);
        }

        public void PlayGateOpenSound()
        {
            GameManager.PlaySound(ChapterOneSound.ОткрытиеВорот);
        }

        public void PlayBrokenChainSound()
        {
            GameManager.PlaySound(ChapterOneSound.РазрываниеЦепей);
        }

        public void PlayBrushOnBoatSound()
        {
            GameManager.PlaySound(ChapterOneSound.КистьНаЛодку);
        }
        
        public void PlayBrushOnPotSound()
        {
            GameManager.PlaySound(ChapterOneSound.КистиНаГоршок);
        }

        public void PlayOpenBallSound()
        {
            GameManager.PlaySound(ChapterOneSound.ОткрытиеНишиСШаром);
        }

        public void PlayHammerSound()
        {
            GameManager.PlaySound(ChapterOneSound.ЗабиваниеГвоздей);
        }

        /// <summary>
        /// Negative values wrap when cast to ushort.
        /// </summary>
        public void PlayMovieSound(int soundIndex)
        {
            GameManager.PlayMoviesSound((ushort) soundIndex);
        }
        
        public void PlayMovie()
        {
            // Saves the game before the cutscene starts, as PlayMovie2 through PlayMovie7 do too,
            // except PlayMovie6.
            GameManager.SaveGame();
            GameManager.PlayMovie();
        }

        public void PlayMovie2()
        {
            GameManager.SaveGame();
            GameManager.PlayMovie2();
        }

        public void PlayMovie3()
        {
            GameManager.SaveGame();
            GameManager.PlayMovie3();
        }

        public void PlayMovie5()
        {
            GameManager.SaveGame();
            GameManager.PlayMovie5();
        }
        
        public void PlayMovie6()
        {
            GameManager.PlayMovie6();
        }
        
        public void PlayMovie7()
        {
            GameManager.SaveGame();
            GameManager.PlayMovie7();
        }
        
        public void OpenScene5()
        {
            GameManager.OpenScene5();
        }
        
        public void OpenTitles()
        {
            GameManager.OpenTitles();
        }
        
        /// <summary>
        /// The raw int is cast to ChapterOneSound, so it must be that enum's underlying value.
        /// </summary>
        public void PlaySound(int soundIndex)
        {
            GameManager.PlaySound((ChapterOneSound) soundIndex);
        }

        public void PlayRoarOfFlytrap()
        {
            // Example: a roar at time t blocks any roar at t+3 s, and one at t+4.5 s plays. Only
            // this roar also shows message 614.
            if (DateTime.Now.Subtract(lastFlytrapClick).TotalSeconds > 4)
            {
                GameManager.PlaySound(ChapterOneSound.РыкМухоловки);
                Show(614);
                lastFlytrapClick = DateTime.Now;
				EventManager.TriggerEvent(MyEventType.FearFactor.ToString());
			}
        }

        public void PlayRoarOfSprut()
        {
            // Uses a 4.6 s interval. The timestamp is the same one the other roars use.
            if (DateTime.Now.Subtract(lastFlytrapClick).TotalSeconds > 4.6f)
            {
                GameManager.PlaySound(ChapterOneSound.РыкСпрута);
                lastFlytrapClick = DateTime.Now;
                EventManager.TriggerEvent(MyEventType.FearFactor.ToString());
            }
        }

        public void PlayRoarOfIceMan()
        {
            if (DateTime.Now.Subtract(lastFlytrapClick).TotalSeconds > 4)
            {
                GameManager.PlaySound(ChapterOneSound.РыкЛедяногоЧеловека);
                lastFlytrapClick = DateTime.Now;
                EventManager.TriggerEvent(MyEventType.FearFactor.ToString());
            }
        }

        public void PlayRoarOfShadow()
        {
            // Uses the shortest interval of the roars, 3.1 s.
            if (DateTime.Now.Subtract(lastFlytrapClick).TotalSeconds > 3.1f)
            {
                GameManager.PlaySound(ChapterOneSound.ШипениеТени);
                lastFlytrapClick = DateTime.Now;
                EventManager.TriggerEvent(MyEventType.FearFactor.ToString());
            }
        }

        public void PlayUIButtonSound(bool press)
        {
            GameManager.PlayUISound(press ? UISound.ButtonPress : UISound.ButtonHighlight);
        }

        public void UnlockAchievement(int index)
        {
            GameManager.UnlockAchievement(index);
        }
        
        public void UnlockMGSkipAchievement()
        {
        }

        public void UnlockIllustration(int id)
        {
            // The id is cast to byte, so values above 255 wrap.
            GameManager.Inventory.PlayIllustrationAnimation((byte) id, true);
        }

        public void UnlockFirstIllustrationBlock()
        {
            GameManager.Inventory.PlayIllustrationsAnimation(1, 3);
        }

        public void UnlockSecondIllustrationBlock()
        {
            GameManager.Inventory.PlayIllustrationsAnimation(4, 5);
        }

        public void UnlockThirdIllustrationBlock()
        {
            GameManager.Inventory.PlayIllustrationsAnimation(6, 8);
        }

        /// <summary>
        /// Blocks or unblocks both the scene and the inventory together. An event picks this
        /// overload or the float one by argument type.
        /// </summary>
        public void FullBlock(bool enableFlag)
        {
            mainBlock.SetActive(enableFlag);
            GameManager.Inventory.inventoryBlock.SetActive(enableFlag);
        }
        
        /// <summary>
        /// Each call schedules its own unblock. If calls overlap, the first timer to finish
        /// unblocks input for both.
        /// </summary>
        public void FullBlock(float time)
        {
            mainBlock.SetActive(true);
            GameManager.Inventory.inventoryBlock.SetActive(true);
            StartCoroutine(Utils.DelayedAction(time, () =>
            {
                mainBlock.SetActive(false);
                GameManager.Inventory.inventoryBlock.SetActive(false);
            }));
        }

        public void GoingDark(bool darkFlag)
        {
            GameManager.GoingDark(darkFlag);
        }
    }
}
