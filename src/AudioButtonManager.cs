using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives a menu button its sound: the button posts its AudioButton event when clicked (Silent
/// posts nothing). The menus also post these sounds directly through PostAudioButton. The event is
/// "Menu/Button/" followed by the member name, e.g. "Menu/Button/Confirm".
/// </summary>
public class AudioButtonManager : MonoBehaviour
{
    public enum AudioButton
    {
        Confirm,
        Close,
        Move,
        TutorialOpen,
        TutorialClose,
        Silent,
    }

    public static string EventPrefix = "Menu/Button/";

    public AudioButton m_audioButton;

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }

    void OnButtonClick()
    {
        PostAudioButton(m_audioButton);
    }

    public void SetAudioButton(AudioButton audioButton)
    {
        m_audioButton = audioButton;
    }

    public static void PostAudioButton(AudioButton audioButton)
    {
        if (audioButton == AudioButton.Silent)
        {
            return;
        }

        MonoSingleton<AudioManager>.instance.PostEvent(EventPrefix + audioButton.ToString());
    }
}
