/*
 * Plays a dialog cutscene built from a conversation loaded by dialogID. The camera cuts to the
 * current speaker's frame, the subtitle is shown, and voice audio plays for each line.
 * StartSegment moves the actors into place, shows the dialog UI and schedules the first line.
 * Update reads player input and calls NextLine, which steps through the conversation's lines and
 * ends the segment after the last one. In multiplayer the master sends each advance and the ending
 * to the other clients; non-master clients can't skip.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class CinematicDialogSegment : CinematicSegment
{
	[Serializable]
	public class Actor_Properties
	{
		public GameObject gameObject;

		/// <summary>
		/// Filled by StartSegment before the actor is tweened, and restored by EndSegment.
		/// </summary>
		public Vector3 originalPosition;

		public Quaternion originalRotation;

		public Transform desiredTransform;

		public Transform cameraFrame;

		public Transform DoF_Transform;

		/// <summary>
		/// Used only when DoF_Transform is unset and the name is longer than two characters; it is
		/// resolved with GameObject.Find.
		/// </summary>
		public string DoF_Transform_Name;

		public bool isAragami;
	}

	[Tooltip("Configure actors. The n� of actors must be the same as in the database.")]
	public Actor_Properties[] actorProperties;

	[Tooltip("Set the dialog ID to execute.")]
	public string dialogID = "DIALOG_ID";

	public string dialogTrigger = "Dialog";

	public bool executingDialog;

	public float camShakeMinTime = 6f;

	public float camShakeMaxTime = 12f;

	public float camShakeMaxForce = 1.5f;

	/// <summary>
	/// Starts at -1, which no speaker index matches, so the first executed line always moves the
	/// camera.
	/// </summary>
	private int currentSpeaker = -1;

	private CinematicDialogUI ui;

	private ConversationData dialog;

	/// <summary>
	/// Index into dialog.lines of the line being shown.
	/// </summary>
	private int line;

	private ConversationData.D_Line currentLine;

	private GameManager gm;

	private GameObject mainCamera;

	private CameraSettings camSettings;

	public GameObject convObject;

	[Header("DepthOfField")]
	public bool setDepthOfField = true;

	public float focalPlane = 0.18f;

	public float fStops = 14.3f;

	private float segmentTime;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		gm = MonoSingleton<GameManager>.instance;
		dialog = gm.conversationsDatabase.GetConversationData(dialogID);
		ui = gm.GetCinematicDialogUI();
		mainCamera = gm.GetMainCamera();
		camSettings = mainCamera.GetComponent<CameraSettings>();
		InjectAragami();
	}

	public override void InjectAragami()
	{
		Actor_Properties[] actors = actorProperties;
		foreach (Actor_Properties actor_Properties in actors)
		{
			if (actor_Properties.isAragami)
			{
				actor_Properties.gameObject = MonoSingleton<GameManager>.instance.GetPlayer();
			}
		}
	}

	public override void Update()
	{
		// base.Update is skipped as well when the segment isn't playing and triggered.
		if (!isPlaying || !triggered)
		{
			return;
		}
		base.Update();
		if (executingDialog)
		{
			segmentTime += Time.deltaTime;
			// Skip input is ignored until more than one second of dialog time has built up, so a
			// press that started the dialog doesn't advance it.
			if (segmentTime > 1f && (gm.playerInput.Interact.WasPressed || gm.playerInput.MenuCancel.WasPressed || Input.GetMouseButtonDown(0)))
			{
				if (gm.MultiAndNonMaster())
				{
					gm.GetCantSkipUI().ShowPrompt();
				}
				else
				{
					NextLine();
				}
			}
			// The camera is pinned to the speaker's frame every frame, which overrides any other
			// camera movement while the dialog runs.
			if (currentLine != null)
			{
				Actor_Properties actor_Properties = actorProperties[currentLine.speaker];
				Transform cameraFrame = actor_Properties.cameraFrame;
				mainCamera.transform.position = cameraFrame.position;
				mainCamera.transform.rotation = cameraFrame.rotation;
			}
			IKControllerEdu ikControllerEdu = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<IKControllerEdu>();
			// Using Time.deltaTime as the lerp factor moves the player's head only a small part of
			// the way toward the cinematic rotation each frame.
			ikControllerEdu.headT.localRotation = Quaternion.Lerp(ikControllerEdu.headT.localRotation, ikControllerEdu.cinematicHeadRotation, Time.deltaTime);
		}
	}

	public override void StartSegment()
	{
		StartSegmentPre();
		timeElapsed = 0f;
		Actor_Properties[] actors = actorProperties;
		foreach (Actor_Properties actor_Properties in actors)
		{
			if (actor_Properties.desiredTransform != null && actor_Properties.gameObject != null)
			{
				actor_Properties.originalPosition = actor_Properties.gameObject.transform.position;
				actor_Properties.originalRotation = actor_Properties.gameObject.transform.rotation;
				// Actors tween to the desired pose over 0.25 seconds; their original pose was
				// stored first.
				actor_Properties.gameObject.transform.DOMove(actor_Properties.desiredTransform.position, 0.25f);
				actor_Properties.gameObject.transform.DORotate(actor_Properties.desiredTransform.rotation.eulerAngles, 0.25f);
			}
			actor_Properties.gameObject.GetComponent<Animator>().enabled = true;
			// Every actor gets the dialog trigger, whether or not it was moved.
			actor_Properties.gameObject.GetComponent<Animator>().SetTrigger(dialogTrigger);
		}
		StartSegmentPost();
		camSettings.SetDOFParams(null, focalPlane, fStops, 0.75f);
		gm.gameDialog = true;
		executingDialog = true;
		ui.StartCinematicDialog();
		line = 0;
		// The conversation must have at least one line, or this index fails.
		currentLine = dialog.lines[line];
		Actor_Properties speakerProperties = actorProperties[currentLine.speaker];
		Transform cameraFrame = speakerProperties.cameraFrame;
		mainCamera.transform.position = cameraFrame.position;
		mainCamera.transform.rotation = cameraFrame.rotation;
		camSettings.Steadicam(1);
		// ExecuteLine runs through Invoke with a tiny delay instead of being called directly.
		Invoke("ExecuteLine", 0.001f);
	}

	public void ExecuteLine()
	{
		Actor_Properties actor_Properties = actorProperties[currentLine.speaker];
		// The camera cuts only when the speaker changes, so lines from the same speaker keep the
		// shot.
		if (currentLine.speaker != currentSpeaker)
		{
			currentSpeaker = currentLine.speaker;
			Transform cameraFrame = actor_Properties.cameraFrame;
			mainCamera.transform.position = cameraFrame.position;
			mainCamera.transform.rotation = cameraFrame.rotation;
			camSettings.Steadicam(1);
		}
		Transform transform = actor_Properties.DoF_Transform;
		if (transform == null && actor_Properties.DoF_Transform_Name != null && actor_Properties.DoF_Transform_Name.Length > 2)
		{
			GameObject gameObject = GameObject.Find(actor_Properties.DoF_Transform_Name);
			if (gameObject != null)
			{
				transform = gameObject.transform;
			}
		}
		string translation = LocalizationManager.GetTranslation(string.Empty, currentLine.lineId, string.Empty);
		// Subtitle colour comes from the line's audio author, and the text from the localized
		// lineId.
		ui.subtitleText.color = ConversationData.D_Line.GetAuthorColor(currentLine.audioAuthor);
		ui.SetText(translation);
		if (actor_Properties.gameObject.GetComponent<BlendShapesScript>() != null)
		{
			actor_Properties.gameObject.GetComponent<BlendShapesScript>().SetEmotion(currentLine.emotion);
		}
		// convObject is passed as the object that the voice audio event is posted on.
		ConversationData.PostAudioEvent(currentLine, convObject);
	}

	public override void EndSegment()
	{
		EndSegmentPre();
		camSettings.StopSteadicam();
		Actor_Properties[] actors = actorProperties;
		foreach (Actor_Properties actor_Properties in actors)
		{
			if (actor_Properties.desiredTransform != null && actor_Properties.gameObject != null)
			{
				// Only actors that were tweened in StartSegment are snapped back; the restore is
				// instant, with no tween.
				actor_Properties.gameObject.transform.position = actor_Properties.originalPosition;
				actor_Properties.gameObject.transform.rotation = actor_Properties.originalRotation;
			}
		}
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			// The master tells other clients to end this dialog, naming the segment object and its
			// parent.
			MonoSingleton<GameManager>.instance.GetNetworkManager().GetComponent<PhotonView>().RPC("EndDialogRemote", PhotonTargets.Others, base.gameObject.name, base.gameObject.transform.parent.name);
		}
		ui.EndCinematicDialog();
		gm.gameDialog = false;
		executingDialog = false;
		camSettings.SetDOFLongRange();
		camSettings.SetDOFFocus(null);
		EndSegmentPost();
	}

	private void LookAt(Transform t)
	{
		MonoSingleton<GameManager>.instance.GetMainCamera().transform.LookAt(t.position);
	}

	public void NextLine()
	{
		if (gm.MultiAndMaster())
		{
			// The master sends the line index before it is increased, plus the animation state, so
			// clients repeat the same step through NextLineMulti.
			gm.GetNetworkManagerRaw().pView.RPC("NextDialogLineRemote", PhotonTargets.Others, base.gameObject.name, base.gameObject.transform.parent.name, line, ui.lineAnimation);
		}
		// While the current line's text is still animating, a press only finishes the animation
		// and does not advance.
		if (ui.lineAnimation)
		{
			ui.skipLineAnimation = true;
			return;
		}
		MonoSingleton<AudioManager>.instance.PostEvent("UI/CinematicDialog/Forward");
		MonoSingleton<AudioManager>.instance.PostEvent("VO/Stop");
		line++;
		if (line >= dialog.lines.Count)
		{
			EndSegment();
			return;
		}
		currentLine = dialog.lines[line];
		ExecuteLine();
	}

	public void NextLineMulti(int wich, bool lineAni)
	{
		// Sets the line index and animation state from the master before NextLine, so the client
		// takes the same branch and moves to the same next line.
		line = wich;
		ui.lineAnimation = lineAni;
		NextLine();
	}
}
