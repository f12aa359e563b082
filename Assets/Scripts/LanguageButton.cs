/*
 * Shows a flag sprite on its Image and, when clicked, switches to its language code and closes the
 * languages popup.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LanguageButton : MonoBehaviour
{
    public string language = "";

    public void SetFlag(Sprite newFlag)
    {
        GetComponent<Image>().sprite = newFlag;
    }

    public void Clicked()
    {
        Localization.ChangeLanguage(language);
        PopupsManager.Languages.Cancel();
    }
}
