using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class UIMainMenu : GameMenu
{
	#region Enums
	///	Indicates the current game state type enum. GAME_TYPE
	public enum GAME_TYPE
	{
		///	The show. STORY
		STORY,
		///	The skill. MISSIONS
		MISSIONS,
		///	The multiplayer. COMMUNITY
		COMMUNITY
	}
	
	///	Indicates the current menu state type enum. MENU_TYPE
	public enum MENU_TYPE
	{
		///	The main. MAIN
		MAIN,
		///	The playmode. PLAYMODE
		PLAYMODE,
		///	The chapter selection. CHAPTER_SELECTION
		CHAPTER_SELECTION,
		///	The matchmaker. MATCHMAKER
		MATCHMAKER,
		///	Main skilltree. SKILLTREE
		SKILLTREE,
		///	The multiplayer. MULTIPLAYER
		MULTIPLAYER,
		///	Type of the multi room. MULTI_ROOM
		MULTI_ROOM
	}
	#endregion

	#region Vars Serialized

	///	Gameobject. btnDefault
	public GameObject btnDefault;
	#endregion

	#region Vars

	///	Indicates if the user pressed a button this frame. activatedThisFrame
	private bool activatedThisFrame = false;
	///	Type of the actual menu. actualMenu
	public MENU_TYPE actualMenu;
	///	Type of the game. gameType
	public GAME_TYPE gameType;

	///	The match maker. matchMaker
	public MatchMaker matchMaker;
	///	The menus. Menus
	public List<GameObject> Menus = new List<GameObject>();

	///	The camera animator. animatorCamera
	private Animator animatorCamera;
	
	///	The invite menu. inviteMenu
	public UI_InviteMenu inviteMenu;
	
	///	The name plates. namePlates
	public List<GameObject> namePlates = new List<GameObject>();

	///	History of previous menus. comingFrom
	public List<MENU_TYPE> comingFrom = new List<MENU_TYPE>();

	///	The other aragami. otherAragami
	public MenuAragamiMulti otherAragami;

	///	Button to join room. buttonJoin
	public GameObject buttonJoin, 
	///	Button to host room. buttonHost
	buttonHost, 
	///	Button to toggle type room. buttonTypeRoom
	buttonTypeRoom, 
	///	Button to invite contacts. buttonInvite
	buttonInvite,
	///	Button to choose chapters on multi. buttonMulti
	buttonMulti, 
	///	Button main menu to singleplayer. buttonHistory
	buttonHistory,
	///	Button multiroom menu to multichapters. buttonMultiChapters
	buttonMultiChapters,
	///	Button multiroom menu to go back (not possible when readyToPlay). backButtonMultiRoom
	backButtonMultiRoom,

	///	Button to exit the game. buttonQuit
	buttonQuit,
	///	Button to go to options. buttonOptions
	buttonOptions,
	///	Button to signleplayer menu. buttonSingle
	buttonSingle,
	///	Button to continue game. buttonContinue
	buttonContinue;
	///	Game Object (Multiplayer Button Root). buttonContinueContainer
	public GameObject buttonContinueContainer;
	///	Text (Continue Chapter). textContinueDesc
	public TMPro.TextMeshProUGUI textContinueDesc;
	///	Allows internationalizacion on buttonContinue. ContinueDesc
	public Localize ContinueDesc;

	///	The ready tick. ReadyTick
	public Sprite ReadyTick;
	///	The ready cross. ReadyCross
	public Sprite ReadyCross;
	///	Color of the ready tick. ReadyTickColor
	public Color ReadyTickColor;
	///	Color of the ready cross. ReadyCrossColor
	public Color ReadyCrossColor;

	///	Re-enables the main buttons. timerEnableButtons
	public GARRINOTimer  timerEnableButtons, 
	///	Re-enables the back button on the multi room. timerEnableBackButton
	timerEnableBackButton,
	///	Sets when the multi button is interactable. timerEnableMultiButton
	timerEnableMultiButton,
	///	Sets when the options button is interactable. timerEnableOptionButtons
	timerEnableOptionButtons;

	///	Blocks the back action until the cancel button is released. backBlocked
	public bool backBlocked;
	///	Indicates if a level is already being loaded. loadingNewLevel
	public bool loadingNewLevel;
	///	Indicates if the command lines still have to be read. readCommandLines
	public bool readCommandLines = true;

	#endregion
	///	Start this instance. Start
	public override void Start()
	{
		base.Start();
		loadingNewLevel = false;

		animatorCamera = gm.GetMainCamera().GetComponent<Animator>();
		gm.SetMultiplayerGame(false);
		gm.gamePaused = false;
		gm.isInMainMenu = true;

		// Start begins outside multiplayer: single-player mode is set and the match maker leaves.
		matchMaker.Leave();

	 	if(otherAragami == null) otherAragami = FindObjectOfType<MenuAragamiMulti>();

		LevelState ls = LevelState.instance;

		bool isNext = false;
		string scene = ls.GetContinueSceneName(out isNext);

		MySceneData sd = gm.sceneManager.sceneDatabase.GetItemByName(scene);


		// There is no valid continue scene. The continue button is hidden and the DefaultButton
		// tag moves to the history button, so gamepad selection lands on a visible button.
		if( string.IsNullOrEmpty(scene) || sd == null || !sd.isGameScene || ! gm.sceneManager.sceneDatabase.gameScenes.Contains(sd.id)){
			scene = "Level_1-1";
			buttonContinueContainer.SetActive(false);
			buttonContinueContainer.tag = "Untagged";
			buttonHistory.tag = "DefaultButton";
		} else {
			buttonContinueContainer.SetActive(true);
			// isNext means the saved chapter is finished, so continue goes to the next game scene.
			// A result of MainMenu is replaced by Level_1-1.
			if(isNext) scene = gm.sceneManager.NextGameScene(scene);
			if(string.Equals(scene, "MainMenu")) scene = "Level_1-1";

			MySceneData scenaData = gm.sceneManager.sceneDatabase.GetItemByName(scene);

			if(scenaData != null) scene = scenaData.GetTranslatedTitle();

			textContinueDesc.text = scene;
			// The term is set to the scene ID, so the localizer can replace the title text set
			// just above.
			if(scenaData != null) ContinueDesc.Term = scenaData.GetID();

			if(!isNext && !string.IsNullOrEmpty(scene)){
				scene.Split(':');
			}
		}

		if(gm.pendingInvite != null){
			ParseCloseJoin(gm.pendingInvite.conectString);
			// The pending invite is consumed once.
			gm.pendingInvite = null;
		}


		// The flag is cleared before opening chapters, so the request is handled only once.
		if(gm.GetLaunchChapterMenu()){
			gm.SetLaunchChapterMenu(false);
			ButtonChapters(true);
		}
		if(readCommandLines) ReadCommandLines();
	}

	public void ParseCloseJoin(string connectStr){
		// connectStr needs at least two space-separated parts; the second is the room name.
		string[] parameters = connectStr.Split(' ');
		Debug.LogError(parameters[1]);
		StartCoroutine(CloseAndJoin(parameters[1]));
	}

	public void StartCloseJoin(string roomName){
		StartCoroutine(CloseAndJoin(roomName));
	}

	///	Reads the command lines.
	public void ReadCommandLines(){
		
		if(GARRINO.IsDebug()) {
			Debug.LogError("Inspecting Command Lines");
		}
		string[] args = System.Environment.GetCommandLineArgs();
		for (int i = 0; i < args.Length; i++) {
			if(GARRINO.IsDebug()) {
				Debug.LogError (args [i] ) ;}
					
			// The join flag must be followed by the room name. The bound check skips a flag given
			// as the last argument.
			if (args [i].Equals (Constants.JOIN_ROOM_MSG) && i + 1 < args.Length) {
				if(GARRINO.IsDebug() ) {
					Debug.Log("Runing the game From a join request: Joining the game");}
				StartCloseJoin(args[i+1]);
			}
		}

		// Cleared so the join argument is acted on only by the first read.
		readCommandLines = false;
	}

	///	Update this instance. Update
	private void Update()
	{
		if(timerEnableButtons.Count()) EnableButtonsOnInviteAccepted();

		if(timerEnableBackButton.Count()) SetBackButtonOnMultiRoomInteractable();

		if(timerEnableMultiButton.Count()) SetMultiButtonInteractable();

		if(timerEnableOptionButtons.Count()) SetOptionsButtonInteractable();

		// Input is left to the invite, event or chapters menu while one of them is open.
		if( !isActive  || gm.GetInviteMenu().isActive || gm.GetEventPopup().isActive || gm.GetChaptersMenu().isActive){
			return;
		}

		// Swallows the frame in which the flag was set, so the press that opened this menu or
		// switched the device does not also click a button on it. Button callbacks check the same
		// flag.
		if(activatedThisFrame){
			activatedThisFrame = false;
			return;
		}

		gm.SetMouseCursor(CursorLockMode.Confined, true);

		if(gm.playerInput.LastInputType == InControl.BindingSourceType.DeviceBindingSource){
			// The press that switched to a gamepad is not taken as a click. If nothing is
			// selected, a default button gets focus so the pad can navigate.
			if(gm.deviceChanged) activatedThisFrame = true;
			if(eventSystem.currentSelectedGameObject == null) SelectCustomDefaultButton();
		} else {
			// Mouse and keyboard users get no highlighted button.
			if(gm.deviceChanged) eventSystem.SetSelectedGameObject(null);
		}

		// Back stays blocked until cancel is released, so one held press cannot go back twice.
		if( GameManager.instance.playerInput.MenuCancel.WasReleased && backBlocked) {
			backBlocked = false;
		}
		// Back also works only while the multi-room back button is interactable, so the timed lock
		// on that button covers the cancel input too.
		if( GameManager.instance.playerInput.MenuCancel.WasPressed && !backBlocked && backButtonMultiRoom.GetComponent<Button>().interactable ){
			ButtonBack();
		}
	}

	///	Enables the user interface.
	/// <param name="isTrue">If set to <c>true</c> is true.</param>
	public override void EnableUI(bool isTrue)
	{	
		// Worked out before base.EnableUI so the comparison uses the state from before this call.
		// The delayed switch only starts on a real change.
		bool changes = (isTrue != isActive);
		base.EnableUI(isTrue);

		if(actualMenu == MENU_TYPE.MULTI_ROOM){
			if(isTrue){
				UpdatePlayerInfoUI();
			} else {
				DisableAllNamePlates();
			}
		}
		if(changes) StartCoroutine(EnableUISafe(isTrue));

	}

	/// <summary>
	/// Waits 0.1 s of unscaled time, so it also runs while the time scale is zero. Only then are
	/// isActive and activatedThisFrame set, so input is ignored during the fade-in delay.
	/// </summary>
	public IEnumerator EnableUISafe(bool isTrue){
		float ft = 0;
		while(ft < 0.1f){
			ft += Time.unscaledDeltaTime;
			yield return null;
		}
			
		isActive = isTrue;
		activatedThisFrame = true;

		if(isTrue)
			GetComponent<CanvasGroupTools>().SetDesiredAlpha(1.0f, true, false, 1.0f);
		else	
			GetComponent<CanvasGroupTools>().SetDesiredAlpha(0.0f, true, true, 1.0f);
	}

	public void SelectDefaultButton(GameObject btn){
		eventSystem.SetSelectedGameObject(btn);
	}

	///	Switches the menu.
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public void SwitchMenu(int from, int to, bool storeBackMenu = true){

		// Fades the old menu out and the new one in.
		GetMenu(from).GetComponent<CanvasGroupTools>().SetDesiredAlpha(0.0f, true, true, 1.0f);

		GetMenu(to).GetComponent<CanvasGroupTools>().SetDesiredAlpha(1.0f, true, false, 1.0f);

		actualMenu = (MENU_TYPE) to;

		// Back navigation passes false so it does not push the menu it just left.
		if(storeBackMenu) comingFrom.Add((MENU_TYPE)from);

		// With mouse input no button is preselected.
		if(gm.playerInput.LastInputType == InControl.BindingSourceType.MouseBindingSource) return;
		SelectCustomDefaultButton();
	}



	///	Selects the custom default button.
	public void SelectCustomDefaultButton(){

		// Each child tagged DefaultButton is selected in turn, so the last one found stays
		// selected.
		Transform[] childs = GetMenu((int)actualMenu).GetComponentsInChildren<Transform>();

		foreach(Transform t in childs){
			if(t.gameObject.CompareTag("DefaultButton")){
				SelectDefaultButton(t.gameObject);
			}
		}	
	}
	#region Callbacks (ButtonClicks)

	///	Options Button callback.
	public void ButtonOptions(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		GameMenu opts = gm.LaunchOptionsMenu(this);
		opts.EnableUI(true);
		this.EnableUI(false);
	}

	///	Exit Button callback.
	public void ButtonQuit(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		Application.Quit();
	}

	///	Continue Button callback.
	public void ButtonContinue(){
		if( !isActive || activatedThisFrame ){
			return;
		}
		// Guards against a second press starting another load. Only Start clears this flag.
		if(loadingNewLevel) return;
		loadingNewLevel = true;
		try{
			bool isNext = false;

			this.GetComponent<CanvasGroupTools>().SetDesiredAlpha(0);

			GARRINOSceneManager sm = GARRINOSceneManager.instance;


			string scene = LevelState.instance.GetContinueSceneName(out isNext);
			if(string.IsNullOrEmpty(scene)){
				sm.LoadScene("Level_1-1");
				return;
			}

			if(isNext) scene = gm.sceneManager.NextGameScene(scene);

			if(string.Equals(scene, "MainMenu")) scene = "Level_1-1";	

			Debug.Log("Loading Level: " + scene);
			// Boss scenes always load fresh. Other scenes use LoadAndContinue only when resuming
			// the saved chapter itself, and load fresh when moving to the next one.
			if(IsBossScene(scene)){
				sm.LoadScene(scene);
			} else if (!isNext){
				sm.LoadAndContinue(scene);
			} else {
				sm.LoadScene(scene);
			}
		}catch(System.Exception e){
			Debug.LogError(e + "catched");
			GARRINOSceneManager.instance.LoadScene("Level_1-1");
		}
	}

	public bool IsBossScene(string s){
		return s.Equals("Level_3-3") || s.Equals("Level_4-3") || s.Equals("Level_4-4");
	}

	///	Story Button callback.
	public void ButtonStory(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		gameType = GAME_TYPE.STORY;
		SwitchMenu((int)actualMenu, (int)MENU_TYPE.PLAYMODE);
	}

	///	Singleplayer button callback.
	public void ButtonSinglePlayer(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		UI_Chapters uic = gm.GetChaptersMenu();
		uic.Init(this.gameObject, true);


		gm.GetChaptersMenu().EnableUI(true);
	}

	///	Multiplayer Button callback.
	public void ButtonMultiplayer(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		animatorCamera.SetBool("Multiplayer", true);
		MonoSingleton<GameManager>.instance.SetMultiplayerGame(true);

		SwitchMenu((int)actualMenu, (int)MENU_TYPE.MULTIPLAYER);


		matchMaker.enabled = true;
		matchMaker.SetTypeGame();
	}

	///	Joines to a closing platform.
	/// <returns>
	///	The enumerator.
	/// </returns>
	public IEnumerator CloseAndJoin(string name){

		if(GameManager.instance.GetOptionsMenu() != null) {
			GameManager.instance.GetOptionsMenu().OptionsClose();
		}
		if(GameManager.instance.GetChaptersMenu() != null) {
			GameManager.instance.GetChaptersMenu().Back();
		}
		if(GameManager.instance.GetInviteMenu() != null) {
			GameManager.instance.GetInviteMenu().Back();
		}

		if(GARRINO.IsDebug()) {
			Debug.LogError("CloseAndJoin 1");}
		// OnInviteAccepted does nothing while the menu is inactive or in its activation frame, so
		// the join waits here until it would be accepted.
		while(!isActive || activatedThisFrame){
			yield return null;
		}
		if(GARRINO.IsDebug()) {
			Debug.LogError("CloseAndJoin 2");}
		OnInviteAccepted(name);
	}

	///	It is called when the user accepts an invitation.
	/// <param name="roomName">Room name.</param>
	public void OnInviteAccepted(string roomName){

		if(GARRINO.IsDebug()) {
			Debug.LogError("OnInviteAccepted " + roomName);}

		if( !isActive || activatedThisFrame ){
			return;
		}
		if(GARRINO.IsDebug()) {
			Debug.LogError("OnInviteAccepted Entered");}

		animatorCamera.SetBool("Multiplayer", true);
		MonoSingleton<GameManager>.instance.SetMultiplayerGame(true);
		matchMaker.enabled = true;

		matchMaker.JoinRoom(roomName, true);
	}

	///	Host Game Button callback.
	public void ButtonHost(){

		if( !isActive || activatedThisFrame ){
			return;
		}

		matchMaker.CreateRoom();
	}

	///	Join Random Button callback.
	public void ButtonJoin(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		matchMaker.JoinRandom();
	}

	///	Multi Play Button callback.
	public void ButtonMultiPlay(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		matchMaker.ToggleReadyToPlay();
	}

	///	Invite Friends Button callback.
	public void ButtonInvite(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		inviteMenu.SetCallerObject(GetMenu((int)actualMenu));
		inviteMenu.EnableUI(true);
	}

	///	Type Room Button callback.
	public void ButtonTypeRoom(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		matchMaker.ChangeIsPublicRoom();

	}

	///	Chapters Button callback.
	public void ButtonChapters(bool loadOnSelect = false){
		if( !isActive || activatedThisFrame ){
			return;
		}
		UI_Chapters uic = gm.GetChaptersMenu();
		uic.Init(this.gameObject, loadOnSelect);
		this.EnableUI(false);

		gm.GetChaptersMenu().EnableUI(true);
	}

	///	Back Button callback.
	public void ButtonBack(){

		if( !isActive || activatedThisFrame ){
			return;
		}
		// MAIN has no menu to go back to.
		if(actualMenu == MENU_TYPE.MAIN){
			return;
		}
		MENU_TYPE amBack = GetBackMenu();
		SwitchMenu((int)actualMenu, (int)amBack, false);
	}
	#endregion
	/// <summary>
	/// Disabling also starts a 15 s timer, and Update calls this method again to re-enable when it
	/// fires. Enabling stops that timer.
	/// </summary>
	public void EnableButtonsOnInviteAccepted(bool enabled = true, bool hideText = true){
		btnDefault.GetComponent<Button>().interactable = enabled;
		buttonHistory.GetComponent<Button>().interactable = enabled;
		buttonSingle.GetComponent<Button>().interactable = enabled;
		buttonJoin.GetComponent<Button>().interactable = enabled;
		buttonHost.GetComponent<Button>().interactable = enabled;
		if(MonoSingleton<GameManager>.instance.GetMultiText() != null && hideText) MonoSingleton<GameManager>.instance.GetMultiText().Deactivate();


		if(!enabled){
			SetTimerButtons(15.0f);
		} else {
			timerEnableButtons.Stop(false);
		}
	}

	/// <summary>
	/// Disabling starts a 20 s timer that re-enables the button from Update.
	/// </summary>
	public void SetMultiButtonInteractable(bool interactable = true){
		buttonMulti.GetComponent<Button>().interactable = interactable;
		if(!interactable){
			SetTimerMultiButton(20.0f);
		} else {
			timerEnableMultiButton.Stop(false);
		}
	}
	
	public void SetInviteButtonInteractable(bool interactable){
		buttonInvite.GetComponent<Button>().interactable = interactable;
	}

	public void SetTimerMultiButton(float time){
		// The timer is created on first use if none was assigned.
		if(timerEnableMultiButton == null) timerEnableMultiButton = new GARRINOTimer();
		timerEnableMultiButton.SetTarget(time);
	}

		//Buttons that were disabled after leaving/leaving someone's room
	public void SetBackButtonOnMultiRoomInteractable(bool interactable = true){
		backButtonMultiRoom.GetComponent<Button>().interactable = interactable;
		if(!interactable){
			SetTimerBackButtonMultiRoom(10.0f);
		} else {
			timerEnableBackButton.Stop(false);
		}
	}
	
	public void SetTimerBackButtonMultiRoom(float time){
		if(timerEnableBackButton == null) timerEnableBackButton = new GARRINOTimer();
		timerEnableBackButton.SetTarget(time);
	}

	/// <summary>
	/// Disabling starts a 10 s timer that re-enables the button from Update.
	/// </summary>
	public void SetOptionsButtonInteractable(bool interactable = true){
		buttonOptions.GetComponent<Button>().interactable = interactable;
		if(!interactable){
			SetTimerOptionsButton(10.0f);
		} else {
			timerEnableOptionButtons.Stop(false);
		}

	}

	public void SetTimerOptionsButton(float time){
		if(timerEnableOptionButtons == null) timerEnableOptionButtons = new GARRINOTimer();
		timerEnableOptionButtons.SetTarget(time);
	}


	public void OnDisconnectedFromPhotonUI(){
		buttonJoin.GetComponent<Button>().interactable = false;
		buttonHost.GetComponent<Button>().interactable = false;
	}

	public void LeaveMultiSafe(){
		OnDisconnectedFromPhotonUI();
		MonoSingleton<GameManager>.instance.SetMultiplayerGame(false);
		animatorCamera.SetBool("Multiplayer", false);
		SwitchMenu((int)actualMenu, (int)MENU_TYPE.MAIN);
		// The history is cleared after switching to MAIN, so nothing is left to go back to.
		comingFrom.Clear();
		animatorCamera.SetBool("Multiplayer", false);
		otherAragami.DoDissolve();
		DisableAllNamePlates();
	}

	public void OnConnectedToPhotonUI(){
		buttonJoin.GetComponent<Button>().interactable = true;
		buttonHost.GetComponent<Button>().interactable = true;
	}

	public void OnStartMultiReceived(){

		// Fades the menu out before the multiplayer level loads.
		GetComponent<CanvasGroupTools>().SetDesiredAlpha(0.0f, false, true, 1.0f);
		MonoSingleton<GameManager>.instance.SetMultiplayerGame(true);
		MonoSingleton<GARRINOSceneManager>.instance.LoadScene(matchMaker.multiLevel);
	}


	public void OnJoinedRoomUI(){

		SwitchMenu((int)actualMenu, (int)MENU_TYPE.MULTI_ROOM);

		ChangeButtonTypeRoomText();
		CustomizeMultiRoomMenu();
		otherAragami.DoRessurret();
		UpdatePlayerInfoUI();
		if(MonoSingleton<GameManager>.instance.GetMultiText() != null) MonoSingleton<GameManager>.instance.GetMultiText().Deactivate();

	}

	public void OnCreatedRoomUI(){

		SwitchMenu((int)actualMenu, (int)MENU_TYPE.MULTI_ROOM);

		buttonTypeRoom.GetComponent<Button>().interactable = true;

		CustomizeMultiRoomMenu();
		UpdatePlayerInfoUI();
	}

	public void SetTimerButtons(float time){
		if(timerEnableButtons == null) timerEnableButtons = new GARRINOTimer();
		timerEnableButtons.SetTarget(time);
	}

	///	Gets the menu.
	/// <returns>
	///	Gets the menu.
	/// </returns>
	/// <param name="index">Index.</param>
	public GameObject GetMenu(int index){

		// Menus is indexed by the MENU_TYPE values, so the list order in the editor must match the
		// enum. An index past the end throws instead of logging.
		GameObject ret = Menus[index];
		if(ret == null){
			Debug.LogError("Invalid Index: " + index + "go to UIMainMenu in the editor and check menus list");
		}
		return ret;
	}

	///	Gets the back menu.
	/// <returns>
	///	Gets the back menu.
	/// </returns>
	public MENU_TYPE GetBackMenu(){

		MENU_TYPE ret;
		try{
			// An empty history throws in the indexer. The catch returns MAIN without running the
			// leave steps below.
			ret = comingFrom[comingFrom.Count - 1];
			comingFrom.RemoveAt(comingFrom.Count - 1);
		} catch {
			return MENU_TYPE.MAIN;
		}

		// The steps below depend on the menu being left, not the one returned.
		if(actualMenu == MENU_TYPE.PLAYMODE) {
		} else if(actualMenu == MENU_TYPE.CHAPTER_SELECTION){
		} else if(actualMenu == MENU_TYPE.MULTIPLAYER){
			animatorCamera.SetBool("Multiplayer", false);
			MonoSingleton<GameManager>.instance.SetMultiplayerGame(false);
			otherAragami.DoDissolve();
			matchMaker.Leave();
		} else if(actualMenu == MENU_TYPE.MULTI_ROOM){
			matchMaker.LeaveRoom();
			otherAragami.DoDissolve();
			DisableAllNamePlates();
		}

		return ret;
	}

	///	Customizes the multi room menu.
	public void CustomizeMultiRoomMenu(){
		// Only the master client may change the room type, invite players or pick the chapter.
		bool isHost = PhotonNetwork.isMasterClient;
		
		buttonTypeRoom.GetComponent<Button>().interactable = isHost;
		buttonInvite.GetComponent<Button>().interactable = isHost;
		buttonMultiChapters.GetComponent<Button>().interactable = isHost;
	}

	///	Changes the type button text.
	public void ChangeButtonTypeRoomText(){
		
		Localize loc = buttonTypeRoom.GetComponentInChildren<Localize>();

		if(matchMaker.GetIsPublicGame())
		{loc.SetTerm("UI/Public");}
		else
		{loc.SetTerm("UI/Private");}
	}

	///	Changes the chapters button text.
	/// <param name="level">Level.</param>
	public void ChangeButtonChaptersText(string level){
		MySceneData sd = gm.sceneManager.sceneDatabase.GetItemByName(level);

		if(sd != null) level = sd.GetTranslatedTitle();

		if(!string.IsNullOrEmpty(level)){
			// Keeps only the part of the translated title before the first colon. A title without
			// a colon stays whole.
			level = level.Split(':')[0];
		}

		buttonMultiChapters.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = level;
	}

	///	Resets the menu.
	private void ResetMenu(){
		SwitchMenu((int)actualMenu, (int)MENU_TYPE.MAIN);
		matchMaker.Leave();
		matchMaker.enabled = false;
	}

	///	Gets the type of the game.
	/// <returns>
	///	Gets the type of the game.
	/// </returns>
	public GAME_TYPE GetGameType(){
		return gameType;
	}

	public void UpdatePlayerInfoUI(){
		GameManager.instance.UpdatePlayerInfos();
		int counter = 0;
		bool myPS4 = false;
		if(PhotonNetwork.player.customProperties.ContainsKey("PS4user")) myPS4 = (bool)PhotonNetwork.player.customProperties["PS4user"];
		foreach(GameManager.PlayerInfo info in GameManager.instance.playerInfos){
			if(info == null) {
				// An empty slot hides its name plate.
				namePlates[counter].SetActive(false);
				continue;
			}
			PhotonPlayer pPlayer = GameManager.instance.GetPhotonPlayer(info.PhotonID);
			TMPro.TextMeshProUGUI  nameText = namePlates[info.index].GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
			bool isPS4 = false;
			if(pPlayer.customProperties.ContainsKey("PS4user"))
				isPS4 = (bool) pPlayer.customProperties["PS4user"];
			nameText.text = info.playerName;

			// Plates are shown only while the menu is active. EnableUI calls this method again
			// when the menu is activated.
			if(isActive) namePlates[info.index].SetActive(true);

			UpdateReadyTick( pPlayer,  info );
			counter++;
		}
	}

	public void UpdateReadyTick( PhotonPlayer pp, GameManager.PlayerInfo pInfo ){
		UnityEngine.UI.Image tickIm = namePlates[pInfo.index].transform.FindChild("Ready").GetComponent<UnityEngine.UI.Image>();
		// A player without the LobbyReady property is shown as not ready.
		if(pp.customProperties.ContainsKey("LobbyReady")){
			if((bool)pp.customProperties["LobbyReady"]){
				tickIm.sprite = ReadyTick;
				tickIm.color = ReadyTickColor;
			} else {
				tickIm.sprite = ReadyCross;
				tickIm.color = ReadyCrossColor;
			}
		} else {
			tickIm.sprite = ReadyCross;
			tickIm.color = ReadyCrossColor;
		}
	}

	public void DisableAllNamePlates(){
		foreach( GameObject nPlate in namePlates){
			nPlate.SetActive(false);
		}
	}
}
