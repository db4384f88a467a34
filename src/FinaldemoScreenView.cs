/*
 * Button handlers for the final demo screen: UI sounds, returning to the main menu, and opening
 * external pages, one of whose addresses comes from localized text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalDemoScreenView : MonoBehaviour
{
    /// <summary>
    /// press chooses between the press sound and the highlight sound.
    /// </summary>
    public void PlayUIButtonSound(bool press)
    {
        GameManager.PlayUISound(press ? UISound.ButtonPress : UISound.ButtonHighlight);
    }

    public void Quit()
    {
        GameManager.LoadMainMenu();
    }

    public void AddToWishList()
    {
        Application.OpenURL("steam://store/STEAM_APP_ID");
    }

    public void Discord()
    {
        Application.OpenURL("https://www.studio.example/");
    }

    public void Giveaway()
    {
        // The address is read from the localization table, so it can differ per language.
        Application.OpenURL(GameSettings.Localization.DataManager.GetTranslate(764));
    }
}
