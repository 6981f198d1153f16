using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The name entry: shows the stored name; its buttons OK (0) and skip (1) close it and hand the typed
/// text on.
/// </summary>
public class BInputField : MonoBehaviour
{
    public interface IBInputFieldListener
    {
        void BInputField_ButtonClicked(string text, int buttonIndex);
    }

    IBInputFieldListener listener;

    public void addInputFieldListener(IBInputFieldListener listener)
    {
        this.listener = listener;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        GetComponent<InputField>().text = PlayerPrefs.GetString("Name");
    }

    public void ClickButton(int buttonIndex)
    {
        gameObject.SetActive(false);
        listener.BInputField_ButtonClicked(GetComponent<InputField>().text, buttonIndex);
    }
}
