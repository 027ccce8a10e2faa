/*
 * Lists online Steam friends in pages of five plates and sends a game invite to the friend picked.
 * The friend dictionary from the Steam manager is copied into an ordered ID list, and the page
 * number indexes into that list to fill the plates, set the page buttons and resolve clicks. While
 * shown, the menu refreshes every 5 seconds. Showing it hides the caller menu, and hiding it
 * brings the caller back. Avatar textures are tracked so that replaced ones, and the rest on
 * destroy, are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sony.NP.Friends;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Steamworks;

public class UI_InviteMenu : MonoBehaviour
{
    /// <summary>
    /// Five plates, matching the page size of 5 used in every index calculation.
    /// </summary>
    public GameObject[] playerButtons = new GameObject[5];

    public List<UInt64> allFriendIDs = new List<UInt64>();
    public List<Friend> allFriendsPSN = new List<Friend>();
    /// <summary>
    /// Maps friend ID to display name and is filled by the Steam manager; the order of its keys
    /// sets the order of allFriendIDs.
    /// </summary>
    public Dictionary<UInt64, string> friendData = new Dictionary<ulong, string>();
    /// <summary>
    /// One-based: plate i on page p shows allFriendIDs[(p - 1) * 5 + i].
    /// </summary>
    public int currentPage = 1;
    public int nPages = 1;

    GameManager gm;
    private EventSystem m_eventSystem;

    public Button buttonRight;
    public Button buttonLeft;
    public Button buttonBack;
    public Button buttonAccept;

    public GameObject noFriendsPlate;

    public bool isActive = false;

    GameObject callerObj;

    /// <summary>
    /// Avatar textures collected here are released when replaced or in OnDestroy.
    /// </summary>
    List<UnityEngine.Object> toDestroy;
    /// <summary>
    /// Fetched lazily from the GameManager, so it depends on gm, which Start sets.
    /// </summary>
    public EventSystem eventSystem
    {
        get
        {
            if (!m_eventSystem)
            {
                m_eventSystem = gm.GetEventSystemRaw();
            }

            return m_eventSystem;
        }
    }

    // Use this for initialization
    void Start()
    {
        // toDestroy is created here, so the null check in OnDestroy covers an object destroyed
        // before Start runs.
        toDestroy = new List<UnityEngine.Object>();
        gm = MonoSingleton<GameManager>.instance;

        // Sony is awful about UV quads so we try to fix here
        // Use weird FX will affect this->better to fix here
        for (int i = 0; i < playerButtons.Length; i++)
        {
            var title = playerButtons[i].transform.FindChild("Image");
            // Negates each plate image's vertical scale once; calling it a second time would flip
            // the image back.
            FlipAvatarQuad(title, false, true);
        }
    }

    void OnDestroy()
    {
        if (toDestroy != null)
        {
            for (int i = 0; i < toDestroy.Count; ++i)
            {
                // Releases every avatar texture that is still tracked.
                UnityEngine.Object.DestroyImmediate(toDestroy[i]);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(isActive == false)
        {
            return;
        }

        // Pad input shows the accept prompt, refocuses the first plate when nothing is selected,
        // and turns tab presses into simulated clicks on the page buttons. Any other input hides
        // the prompt.
        if (gm.playerInput.LastInputType == InControl.BindingSourceType.DeviceBindingSource)
        {
            EnableButtonAccept(true);
            // Sorry but the focused button got disabled so we force...UI is IMPOSSIBLE
            if (eventSystem.currentSelectedGameObject == null)
            {
                eventSystem.SetSelectedGameObject(playerButtons[0]);
            }

            if (gm.playerInput.MenuTabRight.WasPressed)
            {
                GARRINO.SimulateButtonClick(buttonRight, eventSystem);
            }

            if (gm.playerInput.MenuTabLeft.WasPressed)
            {
                GARRINO.SimulateButtonClick(buttonLeft, eventSystem);
            }
        }
        else
        {
            EnableButtonAccept(false);
        }

        // Cancel closes the menu through the back button for any input type.
        if (gm.playerInput.MenuCancel.WasPressed)
        {
            GARRINO.SimulateButtonClick(buttonBack, eventSystem);
        }
    }

    public void Back()
    {
        // Marks the main menu's back handling as blocked before hiding this menu.
        gm.GetMainMenu().backBlocked = true;
        EnableUI(false);
    }

    public void EnableButtonAccept(bool enable)
    {
        if (enable)
        {
            // Acts only when the active state changes, so Reset on the input image runs once each
            // time the prompt is shown.
            if (!buttonAccept.gameObject.activeInHierarchy)
            {
                buttonAccept.gameObject.SetActive(true);
                buttonAccept.GetComponent<UIInputImage>().Reset();
            }
        }
        else
        {
            if (buttonAccept.gameObject.activeInHierarchy)
            {
                buttonAccept.gameObject.SetActive(false);
            }
        }
    }

    public void EnableUI(bool enable)
    {
        isActive = enable;

        if (enable)
        {
            // Every opening starts at the first page.
            currentPage = 1;
            nPages = 1;
        }

        // The list is refreshed on hide as well as on show.
        UpdateFriendsMenu();

        if (enable)
        {
            if (callerObj)
            {
                callerObj.GetComponent<CanvasGroupTools>().SetDesiredAlpha(0, true);
            }

            GetComponent<CanvasGroupTools>().SetDesiredAlpha(1, true);

            // The first repeat runs after 5 seconds, then every 5 seconds. CancelInvoke on hide
            // stops it, along with any other Invoke on this component.
            InvokeRepeating("UpdateFriendsMenu", 5f, 5f);
            eventSystem.SetSelectedGameObject(playerButtons[0]);
        }
        else
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(0, true);

            if (callerObj)
            {
                callerObj.GetComponent<CanvasGroupTools>().SetDesiredAlpha(1, true);
            }

            CancelInvoke();
            eventSystem.SetSelectedGameObject(null);
            CancelInvoke();
        }
    }

    public void UpdateFriendsMenu()
    {
        // Fills friendData by reference; the ID list and the plates are then rebuilt from it.
        SteamManagerRenravia.Instance.GetAllOnlineFriends(ref friendData);

        UpdateFullFriendList();
        UpdateFriendsMenuUI();
    }

    private void UpdateFriendsMenuUI()
    {
        // The page count rounds up: 12 friends give 2.4, so 3 pages.
        nPages = Mathf.CeilToInt((friendData.Count / 5f));

        // Goes back to page 1 when the list has shrunk below the page's first entry: on page 3
        // (first entry 10) with 8 friends left, 10 > 8 triggers the reset.
        if (((currentPage - 1) * 5) > allFriendIDs.Count)
        {
            currentPage = 1;
            Debug.LogError("Super hight page, redirecting to page 1");
        }

        CheckEnableButtons();

        // DEBUG MESSAGE "THERE ARE NO FRIENDS TO INVITE"
        if (allFriendIDs.Count == 0)
        {
            noFriendsPlate.SetActive(true);
        }
        else
        {
            noFriendsPlate.SetActive(false);
        }

        // Populate plates
        for (int i = 0; i < 5; i++)
        {
            // Plates past the end of the list are hidden: with 12 friends, page 3 fills plates 0
            // and 1 (entries 10 and 11) and hides the other three.
            int opsx = ((currentPage - 1) * 5);
            int currFriend = opsx + i;

            if (currFriend >= allFriendIDs.Count)
            {
                playerButtons[i].SetActive(false);
            }
            else
            {
                SetFriendPlate(playerButtons[i], currFriend);
            }
        }
    }

    private void UpdateFullFriendList()
    {
        allFriendIDs.Clear();

        foreach (UInt64 u in friendData.Keys)
        {
            allFriendIDs.Add(u);
        }
    }

    #region EX
    public void CheckEnableButtons()
    {
        // Right is enabled while friends remain beyond this page, as on page 2 with 12 > 10, but
        // not on page 3 where 12 > 15 fails. Left is enabled on any page after the first.
        bool nextExists = allFriendIDs.Count > currentPage * 5;
        bool currentExists = currentPage > 1;

        buttonRight.interactable = nextExists;
        buttonLeft.interactable = currentExists;
    }

    private void SetFriendPlate(GameObject f, int friend)
    {
        f.SetActive(true);

        Transform t1 = f.transform.FindChild("name");
        Transform avatar = f.transform.FindChild("Image");

        // Set texts..
        UInt64 friendID = allFriendIDs[friend];
        string s = friendData[friendID];

        // Name
        t1.GetComponent<Text>().text = s;

        /// AVATAR
        // Avatar STEAM
        Texture2D tex = SteamManagerRenravia.Instance.GetFriendAvatar((CSteamID)friendID);
        Texture oldTex = avatar.GetComponent<RawImage>().texture;
        // An old texture is destroyed only if it was in the tracked list, and Remove takes it off
        // that list. The new texture is then tracked so it can be released later.
        if (oldTex != null && oldTex != tex && toDestroy.Remove(oldTex))
        {
            UnityEngine.Object.Destroy(oldTex);
        }
        toDestroy.Add(tex);

        avatar.GetComponent<RawImage>().texture = tex;
    }

    public void SetCallerObject(GameObject o)
    {
        callerObj = o;
    }
    #endregion

    // We need to do this in a better way
    public void FlipAvatarQuad(Transform quad, bool flipX, bool flipY)
    {
        // Each flag negates one axis of the local scale; applying the same flag twice restores the
        // original.
        if (flipY)
        {
            Vector3 auxScale = quad.transform.localScale;
            auxScale.y = -auxScale.y;
            quad.transform.localScale = auxScale;
        }

        if (flipX)
        {
            Vector3 auxScale = quad.transform.localScale;
            auxScale.x = -auxScale.x;
            quad.transform.localScale = auxScale;
        }
    }

    #region Buttons -> changed to SammyButton
    public void ButtonRight()
    {
        // A call while the button is not interactable does nothing, so tab presses stop at the
        // first and last pages.
        if (!buttonRight.interactable)
        {
            return;
        }

        if ((((currentPage - 1) * 5) > allFriendIDs.Count))
        {
            Debug.LogError("Super hight page, we cant go right");
            return;
        }

        currentPage = currentPage + 1;
        UpdateFriendsMenuUI();
    }

    public void ButtonLeft()
    {
        if (!buttonLeft.interactable)
        {
            return;
        }

        if ((currentPage < 1))
        {
            Debug.LogError("Super low page, we cant go left");
            return;
        }

        currentPage = currentPage - 1;
        UpdateFriendsMenuUI();
    }

    public void ButtonFriend(int index)
    {
        // Converts the plate index to a list index: plate 2 on page 3 is entry 12.
        int opsx = index + ((currentPage - 1) * 5);

        // Invites
        CSteamID ids = (CSteamID)allFriendIDs[opsx];
        SteamManagerRenravia.Instance.InviteUserToGame(ids);
        Debug.Log("Sending Invite to: " + SteamManagerRenravia.Instance.GetSteamName(ids));

        // Hiding the menu after the invite also brings the caller menu back.
        EnableUI(false);
    }
    #endregion

    #region MEMORY SAVING
    public void InitData()
    {
        // Creates any missing collection and empties all three, including the PSN friend list.
        if (allFriendIDs == null)
        {
            allFriendIDs = new List<ulong>();
        }
        allFriendIDs.Clear();

        if (allFriendsPSN == null)
        {
            allFriendsPSN = new List<Friend>();
        }
        allFriendsPSN.Clear();

        if(friendData == null)
        {
            friendData = new Dictionary<ulong, string>();
        }
        friendData.Clear();
    }
    #endregion
}
