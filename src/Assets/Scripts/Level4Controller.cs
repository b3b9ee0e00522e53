/*
 * Runs one level in which control passes back and forth between a goblin and a fairy, screen by
 * screen, until a set screen count ends the level. The fairy catches up to the goblin, and the
 * camera hands over to the goblin, which walks 50 units further. When it nears its target, the
 * camera zooms back onto the fairy for the next stretch. Plant triggers show a hide button that
 * darkens the fairy, and a hide phase makes the goblin look back before moving on. Hand-offs are
 * chained through DOTween completion callbacks, with the flags on both managers gating what each
 * frame update may do.
 */
using UnityEngine;
using DG.Tweening;

public class Level4Controller : LevelManager
{
	/// <summary>
	/// Current mode: fairy is the player's turn, goblin is the goblin's walk, and hide is set once
	/// the fairy touches an Edge_0 trigger.
	/// </summary>
	public enum GAMEPHASE
    {
		fairy,
		goblin,
		hide
    }

    public Transform bordersTr;

    /// <summary>
    /// Overwritten to 9 by InitData; once curScreen reaches this value, the next goblin hand-off
    /// clears the level instead of starting another screen.
    /// </summary>
    public int maxScreen;

    /// <summary>
    /// Only element 0 is used, as the camera colour tweened to over 5 seconds at start.
    /// </summary>
    public Color32[] cameraColor;

    private Transform fairyModelTr;

    /// <summary>
    /// When the fairy gets closer to the goblin than this (set to 15), control is handed to the
    /// goblin, unless the phase is hide.
    /// </summary>
    private float minDisGoblinFairy;

    private float curDisGoblinFairy;

    private bool gameBegin;

    public GAMEPHASE curPhase;

    /// <summary>
    /// Set by NextScreen and cleared by CameraPrepareFollowFairy, so the goblin's arrival is acted
    /// on only once per screen.
    /// </summary>
    private bool canCheckReachDestination;

	/// <summary>
	/// Wires both managers to the main camera and places the fairy at x = -25 and the goblin at x =
	/// 5. It starts the camera at the goblin and copies the border markers into both managers.
	/// Starting positions are set before each manager's InitData, which may read them.
	/// </summary>
	public override void InitData()
	{
        FairyManager._instance.activeCamera = Camera.main;
        GoblinManager._instance.activeCamera = Camera.main;
		ActiveCamera(GameSceneManager._instance.mainCameraTr);
		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 5f);

		bordersTr = transform.Find("Borders");
		fairyModelTr = FairyManager._instance.thisTransform.Find ("Fairy").Find("Object01");

        maxScreen = 9;
        minDisGoblinFairy = 15f;

        FairyManager._instance.startPos = new Vector3(-25, 0, 0);
        GoblinManager._instance.startPos = new Vector3(5, 1, 0);

        FairyManager._instance.InitData ();
        GoblinManager._instance.InitData ();

        CameraMovement._instance.InitPos(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.startPos);

		GetScreenBorders();

        SoundsManager._instance.InitData(FairyManager._instance.thisTransform.Find("Fairy"));
        SoundsManager._instance.PlaySound(SoundsManager._instance.narratorVoice, SoundsManager._instance.narratorVoiceClips[0]);
        SoundsManager._instance.FadeInNatureSound();
	}

	/// <summary>
	/// Clearing gameBegin makes the next UpdateData_01 replay the opening music crossfade and the
	/// first goblin hand-off.
	/// </summary>
	public override void ResetData()
	{
        gameBegin = false;
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 60f;

        BasicResetData ();

        FairyManager._instance.ResetData ();
        GoblinManager._instance.ResetData ();

        hasCameraBorder = false;
        canCameraFollow = true;

        // The camera is reset around the goblin, which moves first in every run.
        CameraMovement._instance.ResetData_04 (GameSceneManager._instance.mainCameraTr, GoblinManager._instance.transform);

        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(new Color32(120, 110, 70, 255), 0.5f);
    }

	/// <summary>
	/// Per-frame logic for both characters. While the fairy is playable, it watches the
	/// fairy-goblin distance; otherwise it waits for the goblin to near its target and then returns
	/// control to the fairy.
	/// </summary>
	public override void UpdateData_01()
	{
		if (FairyManager._instance.canPlay) {

            // Ratchets the fairy's left bound so it stays at most 15 units behind her and never
            // moves back left. For example, fairy at x = 40 with bound 20 gives 20 < 25, so the
            // bound becomes 25.
            if (FairyManager._instance.fairyMoveRange[0].x < FairyManager._instance.transform.position.x-15)
            {
                FairyManager._instance.fairyMoveRange[0].x = FairyManager._instance.transform.position.x - 15;
            }

            curDisGoblinFairy = Vector3.Distance(FairyManager._instance.thisTransform.position, GoblinManager._instance.thisTransform.position);

            // Catching up hands control to the goblin; in the hide phase the fairy may be near the
            // goblin without triggering this.
            if (curDisGoblinFairy < minDisGoblinFairy && curPhase != GAMEPHASE.hide)
            {
                CameraPrepareFollowGoblin();
            }
            else
            {
                if (canCameraFollow)
                {
                    CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                }

                FairyManager._instance.UpdateData_01();
            }
		}
		else {
			FairyManager._instance.UpdateData_02 ();

			// A 10-unit margin starts the switch to the fairy before the goblin finishes; the
			// 1.5-unit check below still stops the goblin later.
			if (canCheckReachDestination) {
                
                if (Mathf.Abs(GoblinManager._instance.moveTarget.x - GoblinManager._instance.thisTransform.position.x) < 10)
                {
                    Debug.Log("start following Fairy");

                    CameraPrepareFollowFairy();
                }
                else
                {
                    if (canCameraFollow)
                    {
                        CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                    }
                }
			}
		}

        // Runs every frame regardless of turn, halting the goblin once it is within 1.5 units of
        // its target x.
        if (Mathf.Abs(GoblinManager._instance.moveTarget.x - GoblinManager._instance.thisTransform.position.x) < 1.5f)
        {
            GoblinManager._instance.isInControl = false;
            GoblinManager._instance.canPlay = false;
            GoblinManager._instance.canMove = false;
            GoblinManager._instance.isMovingToNext = false;
        }

        FairyManager._instance.UpdateData_03();
        GoblinManager._instance.UpdateData_03();

        // First frame after a reset: fades into the level music and starts with the goblin's turn.
        if (!gameBegin)
        {
            gameBegin = true;

            SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM, SoundsManager._instance.levelBGM, 0f,
                                              1f, 5f, 10f);

            CameraPrepareFollowGoblin();
            GoblinManager._instance.goblinAnim.SetInteger("Animation", 0);
        }
	}

	public override void UpdateData_02()
	{

	}

	/// <summary>
	/// Ticks the sound manager and runs the shared per-frame update against the fairy's camera.
	/// </summary>
	public override void UpdateData_03()
	{
        SoundsManager._instance.UpdateData_04();

		BasicUpdateData_03 (FairyManager._instance.activeCamera);
	}

	/// <summary>
	/// Entering a PlantGroup that overlaps the fairy shows the hide button, unless one is already
	/// active. The plant's collider is disabled so it fires once.
	/// </summary>
	public override void CheckTriggerEnter2D(Collider2D _other)
	{
        if (_other.transform.name == "PlantGroup" && _other.GetComponent<BoxCollider2D>().IsTouching (FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>())
            && !buttonTr[0].gameObject.activeInHierarchy)
        {
            touchTr = _other.transform;
            touchTr.GetComponent<BoxCollider2D>().enabled = false;

            Debug.Log (touchTr.position);

            buttonTr[0].position = new Vector3(touchTr.position.x+2f, 
                                               touchTr.position.y+5f, 
                                               0f);

            buttonTr[0].gameObject.SetActive(true);
            
            // The button's collider is enabled only after the 2.4 s delay and the 0.5 s fade, so
            // it cannot be clicked while invisible.
            buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1, 0.5f).OnComplete(() => {ActiveButton(buttonTr[0]);}).SetDelay(2.4f);
            buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Play();

            FairyManager._instance.navAgent.Stop();
            FairyManager._instance.canMove = false;

            SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
        }

        // Entering Edge_0 sets the hide phase and makes the sibling Edge_1 solid, blocking the
        // fairy until the hide button restores it as a trigger.
        if (_other.transform.name == "Edge_0" && _other.GetComponent<BoxCollider2D>().IsTouching (FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>()))
        {
            curPhase = GAMEPHASE.hide;
            _other.transform.parent.Find("Edge_1").GetComponent<BoxCollider2D>().isTrigger = false;

            // Random.Range with ints excludes the upper bound, so this picks clip 0 or 1.
            SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[Random.Range(0,2)]);
        }

	}

	/// <summary>
	/// Same checks as on enter, for a fairy already inside when the state allows it. Here the
	/// button fades in without delay and no particle effect is started.
	/// </summary>
	public override void CheckTriggerStay2D(Collider2D _other)
	{
		if (_other.transform.name == "PlantGroup" && _other.GetComponent<BoxCollider2D>().IsTouching (FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>())
            && !buttonTr[0].gameObject.activeInHierarchy)
		{
			touchTr = _other.transform;
            touchTr.GetComponent<BoxCollider2D>().enabled = false;

			buttonTr[0].position = new Vector3(touchTr.position.x+2f, 
				                               touchTr.position.y+5f, 
											   0f);

			buttonTr[0].gameObject.SetActive(true);

            buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1, 0.5f).OnComplete(() => {ActiveButton(buttonTr[0]);});
			
            FairyManager._instance.navAgent.Stop();
            FairyManager._instance.canMove = false;

            SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
		}

        if (_other.transform.name == "Edge_0" && _other.GetComponent<BoxCollider2D>().IsTouching (FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>()))
        {
            curPhase = GAMEPHASE.hide;
            _other.transform.parent.Find("Edge_1").GetComponent<BoxCollider2D>().isTrigger = false;

            SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[Random.Range(0,2)]);
        }
	}

	public override void CheckTriggerExit2D(Collider2D _other)
	{

	}

	/// <summary>
	/// Contact with any object tagged Border, on enter and each stay, runs the fairy's
	/// UpdateData_02 step.
	/// </summary>
	public override void CheckCollisionEnter2D(Collision2D _other)
	{
		if (_other.transform.tag == "Border") {
			FairyManager._instance.UpdateData_02 ();
		}
	}

	public override void CheckCollisionStay2D(Collision2D _other)
	{
        if (_other.transform.tag == "Border")
        {
            FairyManager._instance.UpdateData_02();
        }
	}

	/// <summary>
	/// Only the button named HideButton is handled; touchTr is the plant stored by the trigger
	/// handlers.
	/// </summary>
	public override void ClickOnButton(Transform _tr)
	{
		if (_tr.name == "HideButton") {
			touchTr.GetComponent<BoxCollider2D> ().enabled = false;
			ClickOnHideButton ();
		}
	}

	public override void ClickOnItem(Transform _tr)
	{

	}

    /// <summary>
    /// Sends the fairy to a spot 2 right of and 2 below the plant. After 3 s it darkens her model
    /// and fades out the button, then hands the turn to the goblin in FinishClickingHideButton.
    /// </summary>
    public void ClickOnHideButton()
    {
        FairyManager._instance.SetDestination(new Vector3(touchTr.position.x+2f, touchTr.position.y-2f, 0));

        fairyModelTr.GetComponent<SkinnedMeshRenderer>().material.DOColor ( new Color(0,0,0,1), 1f).SetDelay(3f);
        FairyManager._instance.canMove = false;

        buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(0, 1f).SetDelay(3f).OnComplete(FinishClickingHideButton);
        
        // Disabled at once so a second click cannot restart the sequence during the fade.
        buttonTr[0].GetComponent<CircleCollider2D>().enabled = false;

        // Returns Edge_1 to a trigger, undoing the block set when Edge_0 was touched.
        touchTr.parent.Find("Edge_1").GetComponent<BoxCollider2D>().isTrigger = true;

        touchTr.parent.Find("Effect").GetComponent<ParticleSystem>().Stop();

        SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
    }

    private void FinishClickingHideButton()
    {
        buttonTr[0].gameObject.SetActive(false);
        CameraPrepareFollowGoblin();
    }

    /// <summary>
    /// Copies the Left, Right, Bottom and Top markers under the root's Borders child into indices 0
    /// to 3 of both managers' screenBorders.
    /// </summary>
    private void GetScreenBorders()
    {
        FairyManager._instance.screenBorders[0] = transform.root.Find("Borders").Find("Left").position;
        FairyManager._instance.screenBorders[1] = transform.root.Find("Borders").Find("Right").position;
        FairyManager._instance.screenBorders[2] = transform.root.Find("Borders").Find("Bottom").position;
        FairyManager._instance.screenBorders[3] = transform.root.Find("Borders").Find("Top").position;

        GoblinManager._instance.screenBorders[0] = transform.root.Find("Borders").Find("Left").position;
        GoblinManager._instance.screenBorders[1] = transform.root.Find("Borders").Find("Right").position;
        GoblinManager._instance.screenBorders[2] = transform.root.Find("Borders").Find("Bottom").position;
        GoblinManager._instance.screenBorders[3] = transform.root.Find("Borders").Find("Top").position;
    }

    /// <summary>
    /// Freezes both characters and, if screens remain, moves the camera to the goblin and starts
    /// its walk. In the hide phase the goblin first looks back before walking. The phase is always
    /// left as goblin.
    /// </summary>
    private void CameraPrepareFollowGoblin()
    {
        Debug.Log("Follow Goblin");

        FairyManager._instance.ForceToStop();
        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        if (curScreen < maxScreen)
        {
            Vector3 _pos = CameraMovement._instance.GetSubPos (GoblinManager._instance.thisTransform);

            // The goblin turns to -90 degrees, and GoblinTurnBack later starts the walk, so
            // NextScreen is not called from this branch.
            if (curPhase == GAMEPHASE.hide)
            {
                GoblinManager._instance.modelTr.DORotate(new Vector3(0, -90, 0), 0.5f, RotateMode.Fast).OnComplete(GoblinTurnBack);

                GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2f);
                GameSceneManager._instance.mainCameraTr.DOMove(_pos, 1f).SetDelay(2f);

            }
            else
            {
                GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2f);
                // With no hide, the walk starts once the camera settles, after a 0.5 s delay and a
                // 1 s move.
                GameSceneManager._instance.mainCameraTr.DOMove(_pos, 1f).OnComplete(()=> {NextScreen(true);}).SetDelay(0.5f);
            }
        }
        else
        {
            // Last screen reached: the goblin turns, the closing story clip plays and the level is
            // cleared.
            GoblinManager._instance.modelTr.DORotate(new Vector3(0, -90, 0), 0.5f, RotateMode.Fast);

            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[1]);
            GameSceneManager._instance.LevelClear();
        }

        curPhase = GAMEPHASE.goblin;
    }

    /// <summary>
    /// Turns the goblin forward after a 2 s pause, then starts the walk without a second voice,
    /// since this method already plays clip 2 or 3.
    /// </summary>
    private void GoblinTurnBack()
    {
        GoblinManager._instance.modelTr.DORotate(new Vector3(0, 90, 0), 0.5f, RotateMode.Fast).OnComplete(()=> {NextScreen(false);}).SetDelay(2f);
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[Random.Range(2,4)]);
    }

    /// <summary>
    /// Gives the turn back to the fairy. Her input stays off until the zoom finishes and
    /// ControlFairy runs.
    /// </summary>
    private void CameraPrepareFollowFairy()
    {
		Debug.Log ("Follow Player");

        curPhase = GAMEPHASE.fairy;

        canCheckReachDestination = false;

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        // A model still darkened from hiding is restored to white, starting after 2 s, during the
        // zoom.
        if (fairyModelTr.GetComponent<SkinnedMeshRenderer>().material.color != new Color(1,1,1,1))
        {
            CameraZoomIn();

            fairyModelTr.GetComponent<SkinnedMeshRenderer>().material.DOColor(new Color(1,1,1,1), 1f).SetDelay(2f);

        }
        else
        {
            CameraZoomIn();
        }
    }

    /// <summary>
    /// Starts the goblin's walk to the next screen while keeping the fairy frozen, and arms the
    /// arrival check in UpdateData_01.
    /// </summary>
    private void NextScreen(bool _playvoice)
    {
		Debug.Log ("Next Screen");

        canCheckReachDestination = true;

		FairyManager._instance.canPlay = false;
		FairyManager._instance.canMove = false;
		FairyManager._instance.isInControl = false;
        FairyManager._instance.setMoveRange();

        GoblinManager._instance.isInControl = true;
        GoblinManager._instance.canPlay = true;
        GoblinManager._instance.canMove = true;

        // Each screen is 50 units wide, and the target is 15 into it. For example, curScreen 0
        // gives x = 15 and curScreen 3 gives x = 165.
        GoblinManager._instance.SetDestination(new Vector3(curScreen*50+15, GoblinManager._instance.goblinMoveRange[0].y, 0));
        GoblinManager._instance.navAgent.Resume();

        GoblinManager._instance.setMoveRange();
        
        // The first walk plays story clip 0; later walks flag isMovingToNext and play a random
        // voice only if asked.
        if (curScreen == 0)
        {
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[0]);
        }
        else
        {
            GoblinManager._instance.isMovingToNext = true;

            if (_playvoice)
            {
                SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[Random.Range(2,4)]);
            }
        }
    }

    private void CameraZoomIn()
    {
        Vector3 _pos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);

        GameSceneManager._instance.mainCameraTr.DOMove(_pos, 1f).SetDelay(1f);
        // The FOV tween narrows from 60 to 45 and ends in ControlFairy, which is where the fairy
        // becomes playable again.
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2f).OnComplete(ControlFairy).SetDelay(1);
    }

    private void ControlFairy()
    {
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown ();

        FairyManager._instance.navAgent.Resume();

        // curScreen advances only here, once per fairy turn, and CameraPrepareFollowGoblin
        // compares it to maxScreen.
        curScreen++;
    }

    /// <summary>
    /// Makes the hide button clickable by enabling its circle collider, called when its fade-in
    /// completes.
    /// </summary>
    private void ActiveButton(Transform _tr)
    {
        _tr.GetComponent<CircleCollider2D>().enabled = true;
    }
}
