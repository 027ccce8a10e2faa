using UnityEngine;

/// <summary>
/// Host of the console's system dialogs (PS4 CommonDialog), added to the GameManager object at
/// start (GameManager.DialogSystem). The PC build opens no system dialog, so it holds nothing: the
/// game's popups go through UIEventPopup.
/// </summary>
public class CommonDialogUtils : MonoBehaviour
{
}
