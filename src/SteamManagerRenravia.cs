using UnityEngine;
using Steamworks;
using System.Collections.Generic;
using System;

/// <summary>
/// Simple wrapper for otherwise complex Steamworks code. Have a SteamworksManager component on a manager object.
/// </summary>
[DisallowMultipleComponent]
class SteamManagerRenravia : MonoBehaviour
{
    /// <summary>
    /// Only this instance may initialize or shut down Steam; Awake destroys any duplicate before it
    /// reaches SteamAPI.Init.
    /// </summary>
    static SteamManagerRenravia s_instance;
    /// <summary>
    /// Static, so it outlives destroyed instances. It is set only after a successful Init, so a
    /// failed Init can be retried, but a second success in one session throws.
    /// </summary>
    static bool s_EverInialized;
    private bool m_bInitialized;
    SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

    /// <summary>
    /// Same app id passed to RestartAppIfNecessary; GetFriendsPlayingMyGame uses it to keep only
    /// friends running this game.
    /// </summary>
    CGameID AragamiGameID = new CGameID((ulong)280160);

    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    protected Callback<GameRichPresenceJoinRequested_t> m_RichPresenceJoinRequested;

    // lobbies
    protected Callback<LobbyCreated_t> m_LobbyCreated;
    protected Callback<LobbyEnter_t> m_lobbyEnter;
    protected Callback<LobbyKicked_t> m_LobbyKicked;
    protected Callback<LobbyChatUpdate_t> m_LobbyChatUpdate;

    // achi
    protected Callback<UserAchievementStored_t> m_AchievementStored;

    // invitation
    protected Callback<GameLobbyJoinRequested_t> m_GameLobbyJoinRequested_t;

    /// <summary>
    /// A value of 0 means "no lobby"; CreateLobby and ActivateInviteOverlay check for it alongside
    /// inLobby.
    /// </summary>
    private CSteamID currentLobby;
    private bool inLobby = false;
    /// <summary>
    /// Set when the invite dialog is requested before a lobby exists; OnSteamLobbyCreated opens the
    /// dialog once the lobby id arrives.
    /// </summary>
    private bool inviteOverlayPending = false;
    /// <summary>
    /// Blocks a second CreateLobby while a request is in flight. It is cleared by the
    /// LobbyCreated callback or by LeaveLobby.
    /// </summary>
    public bool creatingLobby;

    public static SteamManagerRenravia Instance
    {
        get
        {
            // AddComponent runs Awake at once, so Steam initialization happens before this
            // returns. Reading Instance after shutdown therefore builds a new manager.
            return s_instance ?? new GameObject("SteamManagerRenravia").AddComponent<SteamManagerRenravia>();
        }
    }

    public static bool Initialized
    {
        get
        {
            // Goes through Instance, so just asking this can create the manager and start Steam.
            return Instance.m_bInitialized;
        }
    }

    static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    // Awake is called when the script object is being loaded.
    void Awake()
    {
        // Could be called during edit and play mode so prevent running dual instances
        if (!Application.isPlaying)
        {
            return;
        }

        if (Application.isConsolePlatform)
        {
            Destroy(gameObject);
            return;
        }

        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        // Assigned before initialization so that Instance, if read while Awake runs, returns this
        // object rather than building another.
        s_instance = this;

        if (s_EverInialized)
        {
            // This is almost always an error.
            // The most common case of this happening is when SteamManager gets destroyed,
            // because of Application.Quit(),
            // and then some Steamworks code in some other OnDestroy gets called afterwards,
            // creating a new SteamManager instance.
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }

        // Persist the SteamManager across new Scene loads.
        // Handy when features might need a restart.
        DontDestroyOnLoad(gameObject);

        if (!Packsize.Test())
        {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }

        if (!DllCheck.Test())
        {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
        }

        try
        {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
            // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
            // See the Valve documentation for more information: https://partner.steamgames.com/documentation/drm#rar
            if (SteamAPI.RestartAppIfNecessary(new AppId_t(280160)))
            {
                Application.Quit();
                return;
            }
        }
        catch (System.DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurrence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

            Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/documentation/bootstrap_error
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            // Only the component is destroyed. OnDestroy then clears s_instance and skips Shutdown
            // because m_bInitialized is false.
            Destroy(this);
            return;
        }

        // Set only here, after Init succeeded, so a failed start can be tried again.
        s_EverInialized = true;
    }

    // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
    void OnEnable()
    {
        // Could be called during edit and play mode so prevent running dual instances
        if (!Application.isPlaying)
        {
            return;
        }

        // In the editor this returns before any callback is registered, so lobby, invite and
        // achievement callbacks never fire there.
        if (Application.isEditor)
        {
            return;
        }

        if (Application.isConsolePlatform)
        {
            return;
        }

        // Statics are reset by an assembly reload, so the surviving component re-registers itself.
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (!m_bInitialized)
        {
            return;
        }

        // The delegate is kept in a field so it stays alive while native code holds it.
        if (m_SteamAPIWarningMessageHook == null)
        {
            // Set up our callback to recieve warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }

        // These handlers are invoked from SteamAPI.RunCallbacks in Update, on the main thread.
        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

        m_RichPresenceJoinRequested = Callback<GameRichPresenceJoinRequested_t>.Create(OnRichPrecenceJoinRequested);

        // lobbies
        m_LobbyCreated = Callback<LobbyCreated_t>.Create(OnSteamLobbyCreated);
        m_lobbyEnter = Callback<LobbyEnter_t>.Create(OnSteamLobbyEnter);
        m_LobbyKicked = Callback<LobbyKicked_t>.Create(OnSteamLobbyKicked);
        m_LobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnSteamLobbyChatUpdate);

        // achi
        m_AchievementStored = Callback<UserAchievementStored_t>.Create(OnSteamAchievementStored);

        // invitation
        m_GameLobbyJoinRequested_t = Callback<GameLobbyJoinRequested_t>.Create(OnJoinLobbyRequested);
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
    }

    private void OnSteamAchievementStored(UserAchievementStored_t pCallback)
    {
        Debug.LogError("Achievement stored succesfully");
    }

    /// <summary>
    /// The connect string is the "JOIN_ROOM_MSG room" text built by InviteUserToGame. In a game
    /// scene it is parked as a pending invite and the game returns to the title screen. Otherwise
    /// it goes straight to the main menu. It is dropped if neither applies.
    /// </summary>
    private void OnRichPrecenceJoinRequested(GameRichPresenceJoinRequested_t pCallback)
    {
        Debug.LogError("Received JoinRoom: " + pCallback.m_rgchConnect + " from Steam");

        if (GameManager.instance.levelState.currentSceneData.isGameScene)
        {
            GameManager.instance.pendingInvite = new GameManager.PendingJoinRequest(pCallback.m_rgchConnect);
            GameManager.instance.ForceGoToTitleScreen();
        }
        else if (GameManager.instance.GetMainMenu())
        {
            GameManager.instance.GetMainMenu().ParseCloseJoin(pCallback.m_rgchConnect);
        }
    }

    private void OnJoinLobbyRequested(GameLobbyJoinRequested_t pCallback)
    {
        //steam sends this call when the user presses Join Game
        Debug.LogError("Received JoinRoom: " + pCallback.m_steamIDLobby + " from Steam");
    }    

    private void OnSteamLobbyCreated(LobbyCreated_t pCallback)
    {
        if(pCallback.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogError("Error creating the lobby: Error Code: " + pCallback.m_eResult.ToString());
            creatingLobby = false;
        }            
        else
        {
            Debug.LogError("Created a lobby");

            creatingLobby = false;
            inLobby = true;
           
            currentLobby = (CSteamID)pCallback.m_ulSteamIDLobby;
            // Joiners read the Photon room name from this lobby key in OnSteamLobbyEnter.
            SteamMatchmaking.SetLobbyData(currentLobby, Constants.JOIN_ROOM_MSG, PhotonNetwork.room.name);
            // The dialog needs a lobby id, so a request made before creation is completed here.
            if (inviteOverlayPending)
            {
                ActivateInviteOverlay();
                inviteOverlayPending = false;
            }
            
        }
    }

    public void OnSteamLobbyEnter(LobbyEnter_t pCallback)
    {
        Debug.LogError("Entered a lobby");

        inLobby = true;
        currentLobby = (CSteamID)pCallback.m_ulSteamIDLobby;
 
        // A member already in a Photon room, such as the lobby creator, keeps its room. Only a
        // player outside a room acts on the lobby data.
        if (PhotonNetwork.room == null)
        {
            string data = SteamMatchmaking.GetLobbyData(currentLobby, Constants.JOIN_ROOM_MSG);
            if (string.IsNullOrEmpty(data))
            {
                Debug.LogError("No data found in lobby");
            }
            else
            {
                // Adds the prefix so the menu parses the same "JOIN_ROOM_MSG room" format that
                // rich-presence invites carry. Empty or missing data is passed on unchanged.
                data = Constants.JOIN_ROOM_MSG + " " + data;
            }

            if (GameManager.instance.levelState.currentSceneData.isGameScene)
            {
                GameManager.instance.pendingInvite = new GameManager.PendingJoinRequest(data);
                GameManager.instance.ForceGoToTitleScreen();
            }
            else if (GameManager.instance.GetMainMenu())
            {
                GameManager.instance.GetMainMenu().ParseCloseJoin(data);
            }
        }
    }

    public void OnSteamLobbyKicked(LobbyKicked_t pCallback)
    {
        inLobby = false;
        currentLobby = (CSteamID)0;
    }

    public void OnSteamLobbyChatUpdate(LobbyChatUpdate_t pCallback)
    {
        string code = String.Empty;
        // The state is a bit field compared by equality, so only a pure "entered" change gets a
        // label. Leaving or kicking logs the name alone.
        if (pCallback.m_rgfChatMemberStateChange == (uint)EChatMemberStateChange.k_EChatMemberStateChangeEntered)
        {
            code = "entered";
        }

        Debug.LogError("LobbyChat state changed because of: " + GetSteamName((CSteamID)pCallback.m_ulSteamIDUserChanged) + code);
    }    

    // OnDestroy is called when the SteamManager game object is destroyed.
    // No need to call this yourself
    void OnDestroy()
    {
        // A duplicate destroyed in Awake must neither clear the singleton nor shut Steam down.
        if (s_instance != this)
        {
            return;
        }

        s_instance = null;

        if (!m_bInitialized)
        {
            return;
        }

        // s_EverInialized stays true, so any new instance created after this throws in Awake.
        SteamAPI.Shutdown();
    }

    // Update is called every frame by Unity's game loop. and executes basically all of Steamworks.NET's C++
    // callbacks. Steamworks.NET as detailed in the technical overview only uses Valve's "Manual Dispatch"
    // system which is all called from/within the SteamAPI_RunCallbacks convenience function. Without calling
    // this function (or SteamAPI_RunCallbacks) your game will receive none of the callbacks Steamworks is trying
    // to send.
    void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.RunCallbacks();
    }

    public string GetMySteamName()
    {
        if (!Ready())
        {
            return string.Empty;
        }

        return SteamFriends.GetPersonaName();
    }

    public CSteamID GetMySteamID()
    {
        if (!Ready())
        {
            return new CSteamID();
        }

        return SteamUser.GetSteamID();
    }

    /// <summary>
    /// Unlike the other getters, this has no Ready check.
    /// </summary>
    public string GetSteamName( CSteamID friend )
    {
        return SteamFriends.GetFriendPersonaName(friend);
    }

    public Texture2D GetFriendAvatar(CSteamID friend)
    {
        if (!Ready())
        {
            return null;
        }

        int avatarHandle = SteamFriends.GetMediumFriendAvatar(friend);
        uint width;
        uint height;
        // A handle with no loaded image makes this fail, and null is returned.
        bool worked = SteamUtils.GetImageSize(avatarHandle, out width, out height);
        if (!worked)
        {
            Debug.LogError("Avatar not found");
            return null;
        }

        // 4 bytes per RGBA pixel. A 64x64 avatar needs 4*64*64 = 16384 bytes.
        byte[] image = new byte[4 * (int)height * (int)width];
        worked = SteamUtils.GetImageRGBA(avatarHandle, image, 4 * (int)height * (int)width);
        if (!worked)
        {
            Debug.LogError("Avatar not found");
            return null;
        }

        // Linear, so the raw Steam bytes are used without sRGB conversion.
        Texture2D avatar = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
        avatar.LoadRawTextureData(image);
        avatar.Apply();
        return avatar;
    }

    public void CreateLobby(int maxMembers)
    {
        if (!Ready())
        {
            return;
        }

        if (!ConnectedAndInRoom())
        {
            return;
        }

        // The LobbyCreated callback for the earlier request is still pending.
        if (creatingLobby)
        {
            return;
        }
       
        if (inLobby && !currentLobby.Equals(0))
        {
            Debug.LogError("You are in a lobby, you cant create another one");
            return;
        }

        // only invited players can join:
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, maxMembers);

        // Set after the request is made; OnSteamLobbyCreated clears it when the reply arrives.
        creatingLobby = true;
    }

    public void LeaveLobby()
    {
        if (!Ready())
        {
            return;
        }

        if (inLobby)
        {
            Debug.LogError("Leaving lobby");
            SteamMatchmaking.LeaveLobby(currentLobby);
            currentLobby = (CSteamID)0;
        }
        inLobby = false;

        // Cleared so a lobby created after leaving does not open the invite dialog.
        inviteOverlayPending = false;
        creatingLobby = false;
    }

    public void InviteUserToGame(CSteamID id)
    {
        if (!Ready())
        {
            return;
        }

        if (!ConnectedAndInRoom())
        {
            return;
        }

        // The receiver gets this text as m_rgchConnect in OnRichPrecenceJoinRequested.
        SteamFriends.InviteUserToGame(id, Constants.JOIN_ROOM_MSG + " " + PhotonNetwork.room.name);
    }

    public void ActivateInviteOverlay()
    {
        if (!Ready())
        {
            return;
        }

        if (!ConnectedAndInRoom())
        {
            return;
        }

        // Lobby size follows the main menu's matchmaker player limit.
        int maxMembers = GameManager.instance.GetMainMenu().matchMaker.maxPlayers;

        if (!inLobby || currentLobby.Equals(0))
        {
            Debug.Log("you are not in a Steam Lobby, creating one");
            // If a creation is already pending, CreateLobby returns early, but the flag below
            // still makes that lobby open the dialog when it arrives.
            CreateLobby(maxMembers);
            inviteOverlayPending = true;
        }
        else
        {
            SteamFriends.ActivateGameOverlayInviteDialog(currentLobby);
            inviteOverlayPending = false;
        }        
    }

    /// <summary>
    /// Adds to the caller's dictionary rather than replacing it. Ids already present are skipped.
    /// Returns true only if this call added at least one friend. Only immediate friends who are
    /// running this game count.
    /// </summary>
    public bool GetFriendsPlayingMyGame(ref Dictionary<ulong, string> friends)
    {
        if(!Ready())
        {
            return false;
        }

        bool ret = false;

        // check which users are friends
        int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
        for (int i = 0; i < friendCount; ++i)
        {
            CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
            if(friends.ContainsKey(friend.m_SteamID))
            {
                continue;
            }

            string name = SteamFriends.GetFriendPersonaName(friend);

            FriendGameInfo_t friendInfo;

            // Friends not running any game are skipped.
            if (SteamFriends.GetFriendGamePlayed(friend, out friendInfo))
            {
                // App is running, check player
                // check that game is renravia
                if (!friendInfo.m_gameID.Equals(AragamiGameID))
                {
                    continue;
                }

                ret = true;
                friends.Add(friend.m_SteamID, name);
            }            
        }
        return ret;
    }

    /// <summary>
    /// Same dictionary contract as GetFriendsPlayingMyGame. Every persona state except offline
    /// counts as online.
    /// </summary>
    public bool GetAllOnlineFriends(ref Dictionary<ulong, string> friends)
    {
        if (!Ready())
        {
            return false;
        }

        bool ret = false;

        // check which users are friends
        int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
        for (int i = 0; i < friendCount; ++i)
        {
            CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
            if(friends.ContainsKey(friend.m_SteamID))
            {
                continue;
            }

            string name = SteamFriends.GetFriendPersonaName(friend);

            EPersonaState state = SteamFriends.GetFriendPersonaState(friend);
            
            if(state == EPersonaState.k_EPersonaStateOffline)
            {
                continue;
            }

            ret = true;
            friends.Add(friend.m_SteamID, name);  
        }
        return ret;
    }

    public void TriggerAchievement(string aName)
    {
        if (!Ready())
        {
            return;
        }

        // An already unlocked achievement returns early, which avoids a needless StoreStats
        // upload. If the lookup fails, value stays false and the unlock is still attempted.
        bool value = false;
        SteamUserStats.GetAchievement(aName, out value);
        if (value)
        {
            return;
        }
        SteamUserStats.SetAchievement(aName);
        // Uploads the change; success comes back through OnSteamAchievementStored.
        SteamUserStats.StoreStats();
    }

    public void ClearAchievement(string aName)
    {
        if (!Ready())
        {
            return;
        }

        SteamUserStats.ClearAchievement(aName);
        SteamUserStats.StoreStats();
    }

    private bool Ready()
    {
        if (!m_bInitialized)
        {
            Debug.LogWarning("SteamManagerRenravia not initialized");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Callers read PhotonNetwork.room.name right after this, so both checks must pass.
    /// </summary>
    private bool ConnectedAndInRoom()
    {
        if(!PhotonNetwork.connectedAndReady)
        {
            Debug.LogError("Sending Invite and You are not connected to photon");
            return false;
        }

        if(PhotonNetwork.room == null)
        {
            Debug.LogError("PhotonRoom is null");
            return false;
        }

        return true;
    }
}
