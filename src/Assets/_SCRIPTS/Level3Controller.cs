/*
 * Drives a level in which a goblin crosses four screens from right to left, collecting falling
 * leaves on each before a magic button moves the camera on to the next screen. Each screen sits at
 * x = screen index × 100, and the goblin's stopping point on it is that x plus 5. Play starts on
 * Screen_3, and curScreen counts down. SetMovementBorder lowers curScreen on arrival, so curScreen
 * + 1 is the screen the goblin stands on while it collects leaves and uses magic. The per-frame
 * phase checks start camera and light tweens, whose OnComplete callbacks hand control to the next
 * step; ending with curScreen at -1 clears the level.
 */
using UnityEngine;
using DG.Tweening;

public class Level3Controller : LevelManager
{
    public Transform bordersTr;
    public int maxScreen;
    /// <summary>
    /// Indexed by screen number, so it needs at least maxScreen entries.
    /// </summary>
    public Color32[] cameraColor;

    /// <summary>
    /// Parent of the inactive leaves; a leaf counts as free while it is a child here.
    /// </summary>
    private Transform leavePoolTr;
    private Transform curScreenLeavesTr;
    private int leaveAmount;
    private float spawnTime;
    private float curSpawnTimer;

    /// <summary>
    /// collect lets leaves spawn and be picked up, magic waits for the button, and auto is the
    /// scripted walk onto the first screen.
    /// </summary>
    public GAMEPhase curPhase;
    /// <summary>
    /// Picking up this many leaves on one screen ends the collect phase.
    /// </summary>
    private int maxLeaves;
    private int curLeaves;
    private Transform goblinCollectTr;
    private Color32 darkForest;
    private Color32 brightForest;

    private ColorfulLightsConfig colorfulLightsConfig;
    private Transform magicEffectTr;

    public enum GAMEPhase
    {
        collect,
        magic,
        auto
    }

    /// <summary>
    /// While set, each frame tests whether the goblin has reached the current screen's stopping
    /// point.
    /// </summary>
    public bool canCheckReachDestination;
    /// <summary>
    /// Cleared by ResetData so that the first UpdateData_01 call starts the auto walk exactly once.
    /// </summary>
    private bool gameBegin;

    public override void InitData()
    {
        GoblinManager._instance.activeCamera = Camera.main;
        ActiveCamera(GameSceneManager._instance.mainCameraTr);

        bordersTr = transform.Find("Borders");
        colorfulLightsConfig = GetComponent<ColorfulLightsConfig>();
        magicEffectTr = transform.Find("GMagicEffect");

        // With 4 screens, play starts at Screen_3 (x = 300) and ends after Screen_0.
        maxScreen = 4;

        darkForest = new Color32(20, 20, 20, 255);
        brightForest = new Color32(50, 10, 10, 255);

        maxLeaves = 3;
        spawnTime = 3f;
        leaveAmount = 20;
        Object leavePrefab = Resources.Load("Prefabs/Leaf");
        leavePoolTr = transform.Find("LeaveObjectPool");
        // Fills the pool once; with 20 leaves, no more than 20 can be on screen at a time.
        for (int i = 0; i < leaveAmount; i++)
        {
            GameObject go = Instantiate(leavePrefab) as GameObject;
            go.name = "Leaf";
            go.transform.parent = leavePoolTr;
            go.SetActive(false);
        }

        // The goblin starts 45 units to the right of its first stopping point at x = 305.
        GoblinManager._instance.startPos = new Vector3(345f, 0f, 0f);
        GoblinManager._instance.InitData();

        CameraMovement._instance.InitPos(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.startPos);

        GetScreenBorders();

        goblinCollectTr = GoblinManager._instance.transform.Find("Goblin").Find("CollectEffect");

        SoundsManager._instance.InitData(GoblinManager._instance.transform);
        SoundsManager._instance.PlaySound(SoundsManager._instance.narratorVoice, SoundsManager._instance.narratorVoiceClips[0]);
        SoundsManager._instance.FadeInNatureSound();
    }

    /// <summary>
    /// Puts the level back on its first screen, with every screen and its particles hidden except
    /// Screen_3.
    /// </summary>
    public override void ResetData()
    {
        gameBegin = false;
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 60f;
        BasicResetData();

        transform.Find("Cave").gameObject.SetActive(true);
        GoblinManager._instance.ResetData();

        hasCameraBorder = false;
        curScreen = maxScreen - 1;
        canCameraFollow = true;
        CameraMovement._instance.ResetData_02(GameSceneManager._instance.mainCameraTr);

        for (int i = 0; i < maxScreen; i++)
        {
            transform.Find("Screen_" + i.ToString()).Find("Particles").gameObject.SetActive(false);
            transform.Find("Screen_" + i.ToString()).gameObject.SetActive(false);
        }
        transform.Find("Screen_" + curScreen.ToString()).gameObject.SetActive(true);

        curSpawnTimer = 0f;

        // With curScreen at 3, this points leaf spawning at Screen_3/Leaves and zeroes that
        // screen's colorful lights.
        PrepareNextScreen();

        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
    }
    /// <summary>
    /// Per-frame update: in player control it spawns leaves and watches for arrival, otherwise it
    /// runs the scripted movement, then it moves the camera and starts the level on the first call.
    /// </summary>
    public override void UpdateData_01()
    {
        if (GoblinManager._instance.canPlay)
        {
            GoblinManager._instance.UpdateData_01();

            if (curPhase == GAMEPhase.collect)
            {
                CreateLeaves();
            }

            if (canCheckReachDestination)
            {
                // Tightens the right move limit to 15 units past the goblin's position and never
                // loosens it, so moving left also cuts how far the goblin can walk back.
                if (GoblinManager._instance.goblinMoveRange[1].x > GoblinManager._instance.transform.position.x + 15f)
                {
                    GoblinManager._instance.goblinMoveRange[1].x = GoblinManager._instance.transform.position.x + 15f;
                }

                // Arrival at curScreen × 100 + 5 (205 for screen 2) locks the goblin into that
                // screen. From 1.5 up to 40 units away, each frame restarts a fade of the light
                // and camera colors toward the new screen.
                if (Mathf.Abs(GoblinManager._instance.transform.position.x - (curScreen * 100 + 5)) < 1.5f)
                {
                    Debug.Log("< 1.5");
                    SetMovementBorder();
                }
                else if (Mathf.Abs(GoblinManager._instance.transform.position.x - (curScreen * 100 + 5)) < 40f)
                {
                    Debug.Log("< 5");
                    GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 2f);
                    GoblinManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen], 2f);
                }
            }
        }
        else
        {
            GoblinManager._instance.UpdateData_02();
            // During the auto walk, arrival is judged against the navigation target instead.
            if (canCheckReachDestination && curPhase == GAMEPhase.auto)
            {
                if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f)
                {
                    SetMovementBorder();
                }
            }
        }

        if (canCameraFollow)
        {
            CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
        }

        GoblinManager._instance.UpdateData_03();

        // Runs only after the other updates, so the first frame still moves the goblin and camera
        // before AutoMove takes over.
        if (!gameBegin)
        {
            gameBegin = true;
            AutoMove();

            SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM, SoundsManager._instance.levelBGM, 0f, 1f, 5f, 10f);
            GoblinManager._instance.goblinAnim.SetInteger("Animation", 0);
        }
    }
    public override void UpdateData_02()
    {

    }
    public override void UpdateData_03()
    {
        SoundsManager._instance.UpdateData_03();
        BasicUpdateData_03(GoblinManager._instance.activeCamera);
    }

    public override void ClickOnButton(Transform _tr)
    {
        if(_tr.name == "MagicButton")
        {
            ClickOnMagicButton();
        }
    }

    /// <summary>
    /// During collect, touching any collider whose parent is named Leaves counts as one pickup.
    /// </summary>
    public override void CheckTriggerEnter2D(Collider2D _other)
    {
        if(curPhase == GAMEPhase.collect)
        {
            if (_other.transform.parent.name == "Leaves")
            {
                curLeaves++;
                Debug.Log("Collect");

                _other.transform.DOPause();

                if (!goblinCollectTr.GetComponent<ParticleSystem>().isPlaying)
                {
                    goblinCollectTr.GetComponent<ParticleSystem>().Play();
                }

                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[0]);
                // The last pickup clears every leaf still on the screen before the magic phase
                // starts; earlier pickups remove only the leaf that was touched.
                if (curLeaves == maxLeaves)
                {
                    for (int i = 0; i < curScreenLeavesTr.childCount; i++)
                    {
                        GameObject _go = curScreenLeavesTr.GetChild(i).gameObject;
                        FadeOutLeave(_go);
                    }
                    EnterMagicPhase();
                }
                else
                {
                    FadeOutLeave(_other.gameObject);
                }
            }
        }
    }

    public override void CheckTriggerStay2D(Collider2D _other)
    {
        
    }

    public override void CheckTriggerExit2D(Collider2D _other)
    {

    }

    public override void CheckCollisionEnter2D(Collision2D _other)
    {

    }

    /// <summary>
    /// While the goblin rests against a Border object, the scripted movement update runs on each
    /// physics contact frame.
    /// </summary>
    public override void CheckCollisionStay2D(Collision2D _other)
    {
        if (_other.transform.tag == "Border")
        {
            GoblinManager._instance.UpdateData_02();
        }
    }

    /// <summary>
    /// Switches to the next screen, so later leaf spawning and light changes point at it.
    /// </summary>
    public void ClickOnMagicButton()
    {
        GoblinManager._instance.isUsingMagic = true;
        PrepareNextScreen();
        // Turning the collider off at once stops a second click. The fade-out starts after 3
        // seconds, lasts 1 second and then calls FinishClickingMagicButton.
        buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(0f, 1f).OnComplete(FinishClickingMagicButton).SetDelay(3f);
        buttonTr[0].GetComponent<CircleCollider2D>().enabled = false;
        magicEffectTr.GetComponent<ParticleSystem>().Play();
        // Places the effect 5 units in the goblin's facing direction and 2 units below it.
        magicEffectTr.position = new Vector3(GoblinManager._instance.transform.position.x + GoblinManager._instance.faceDir * 5f
            , GoblinManager._instance.transform.position.y - 2f, 0f);

        SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
    }
    /// <summary>
    /// Takes control away from the player, lights up the screen just finished, and pans the camera
    /// to that screen's center, x = (curScreen + 1) × 100.
    /// </summary>
    public void FinishClickingMagicButton()
    {
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;

        canCameraFollow = false;

        buttonTr[0].gameObject.SetActive(false);
        if (goblinCollectTr.GetComponent<ParticleSystem>().isPlaying)
        {
            goblinCollectTr.GetComponent<ParticleSystem>().Stop();
        }

        GameSceneManager._instance.mainCameraTr.DOMove(new Vector3((curScreen + 1) * 100, 5f, -30f), 4f).OnComplete(CameraMoveToNextScreen);

        LightingOnForest();
    }

    /// <summary>
    /// Copies the border markers into slots 0 to 3 as left, right, bottom and top. It is called
    /// after bordersTr moves so that the positions match the new screen.
    /// </summary>
    private void GetScreenBorders()
    {
        GoblinManager._instance.screenBorders[0] = transform.root.Find("Borders").Find("Left").position;
        GoblinManager._instance.screenBorders[1] = transform.root.Find("Borders").Find("Right").position;
        GoblinManager._instance.screenBorders[2] = transform.root.Find("Borders").Find("Bottom").position;
        GoblinManager._instance.screenBorders[3] = transform.root.Find("Borders").Find("Top").position;
    }

    /// <summary>
    /// Starts the scripted walk onto the first screen. The move range is widened by 200 units on
    /// each side so that the walk from the start position is not blocked, and the borders stay
    /// hidden until arrival.
    /// </summary>
    private void AutoMove()
    {
        GoblinManager._instance.canCheckJump = true;

        canCameraFollow = true;

        curPhase = GAMEPhase.auto;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = true;
        GoblinManager._instance.isUsingMagic = false;

        GoblinManager._instance.isInControl = true;

        GoblinManager._instance.isMovingToNext = true;

        GoblinManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen], 5f);

        bordersTr.position = new Vector3(curScreen * 100, 0f, 0f);
        GetScreenBorders();
        bordersTr.gameObject.SetActive(false);
        hasCameraBorder = false;

        canCheckReachDestination = true;

        GoblinManager._instance.setMoveRange();

        GoblinManager._instance.goblinMoveRange[0].x -= 200f;
        GoblinManager._instance.goblinMoveRange[1].x += 200f;

        GoblinManager._instance.ActiveAndInvokeNavAgent();
        GoblinManager._instance.SetDestination(new Vector3(curScreen * 100 + 5, GoblinManager._instance.goblinMoveRange[0].y, 0f));

        transform.Find("Screen_" + curScreen.ToString()).gameObject.SetActive(true);

        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[0]);
    }

    /// <summary>
    /// Runs on arrival at a screen and sets up the collect phase there. The borders close around
    /// the screen, and curScreen is then lowered, so afterwards it names the next screen to reach.
    /// </summary>
    private void SetMovementBorder()
    {
        canCheckReachDestination = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.isMovingToNext = false;

        bordersTr.position = new Vector3(curScreen * 100, 0f, 0f);
        bordersTr.gameObject.SetActive(true);
        GetScreenBorders();
        GoblinManager._instance.setMoveRange();

        CameraMovement._instance.ResetData_02(GameSceneManager._instance.mainCameraTr);
         
        hasCameraBorder = true;

        // Only the first screen zooms in to FOV 45 and gives control through PlayGame; on later
        // screens control comes back in MoveToNext, and the screen just left is hidden.
        if (curScreen == maxScreen - 1)
        {
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 2f).OnComplete(PlayGame);
            GoblinManager._instance.ForceToStop();
        }
        else
        {
            transform.Find("Screen_" + (curScreen + 1).ToString()).gameObject.SetActive(false);
        }

        curPhase = GAMEPhase.collect;

        curScreen--;
    }

    private void PlayGame()
    {
        hasCameraBorder = true;
        GoblinManager._instance.canPlay = true;
        GoblinManager._instance.canMove = true;
    }

    /// <summary>
    /// Does nothing once curScreen is -1, because no screen is left to prepare.
    /// </summary>
    private void PrepareNextScreen()
    {
        Debug.Log(curScreen);
        if (curScreen > -1)
        {
            transform.Find("Screen_" + curScreen.ToString()).gameObject.SetActive(true);
            curScreenLeavesTr = transform.Find("Screen_" + curScreen.ToString()).Find("Leaves");

            ColorfulLights(1);

            curLeaves = 0;
        }
    }

    /// <summary>
    /// Every 3 seconds of frame time, takes a leaf from the pool. If the pool is empty, the timer
    /// still resets and that spawn is skipped.
    /// </summary>
    private void CreateLeaves()
    {
        curSpawnTimer += Time.deltaTime;
        if (curSpawnTimer > spawnTime)
        {
            GameObject new_go = GetLeaveObject();
            if (new_go != null)
            {
                new_go.transform.parent = curScreenLeavesTr;
                // Picks a random x at least 5 units inside the move range and starts 5 units above
                // the y of the range's second entry.
                new_go.transform.position = new Vector3(Random.Range(GoblinManager._instance.goblinMoveRange[0].x + 5f, GoblinManager._instance.goblinMoveRange[1].x - 5f), GoblinManager._instance.goblinMoveRange[1].y + 5f, -2f);
                new_go.SetActive(true);

                new_go.GetComponent<CircleCollider2D>().enabled = true;

                // The integer overload returns 3, 4 or 5. For dur = 4, the leaf sways 4 units left
                // and back in 3.2-second legs while falling to the ground y over 30 seconds, then
                // fades out.
                float dur = Random.Range(3, 6);
                Vector3 destination = new Vector3(new_go.transform.position.x - dur, GoblinManager._instance.goblinMoveRange[0].y, -2f);
                new_go.transform.DOMoveX(destination.x, dur * 0.8f).SetLoops(-1, LoopType.Yoyo);
                new_go.transform.DOMoveY(destination.y, 30f).SetEase(Ease.OutCirc).OnComplete(() => FadeOutLeave(new_go));
                new_go.transform.DORotate(new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), 3f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental);
                new_go.transform.DOPlay();
                // Alpha must come back to 1, because FadeOutLeave left this pooled material at 0.
                new_go.GetComponent<SpriteRenderer>().material.DOFade(1f, 0.2f);

                if (curPhase == GAMEPhase.collect)
                {
                    new_go.GetComponent<CircleCollider2D>().enabled = true;
                }
                else
                {
                    new_go.GetComponent<CircleCollider2D>().enabled = false;
                }
            }
            curSpawnTimer = 0f;
        }
    }

    /// <summary>
    /// Zeroes the lights on curScreen, stops each particle system on the screen at curScreen + 1,
    /// and re-enables jump checks.
    /// </summary>
    private void LightingOffForest()
    {
        ColorfulLights(1);

        Transform parTr = transform.Find("Screen_" + (curScreen + 1).ToString()).Find("Particles");
        for(int i = 0; i < parTr.childCount; i++)
        {
            parTr.GetChild(i).GetComponent<ParticleSystem>().Stop();
        }
        
        GoblinManager._instance.canCheckJump = true;
    }

    /// <summary>
    /// Type 0 fades in the lights of the screen at curScreen + 1 to intensities taken from the
    /// config for this level and screen. Type 1 sets the lights on curScreen to 0 at once.
    /// </summary>
    private void ColorfulLights(int _type)
    {
        if (_type == 0)
        {
            Transform cLightsTr = transform.Find("Screen_" + (curScreen + 1).ToString()).Find("ColorfulLights");
            int childCount = cLightsTr.childCount;
            cLightsTr.gameObject.SetActive(true);
            colorfulLightsConfig.GetLightsColor(curLevel, curScreen+1);
            for (int i = 0; i < childCount; i++)
            {
                // The config list needs at least as many entries as there are light children.
                cLightsTr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3f).SetDelay(1f);
            }
        }
        else if (_type == 1)
        {
            Transform cLightsTr = transform.Find("Screen_" + (curScreen).ToString()).Find("ColorfulLights");
            int childCount = cLightsTr.childCount;
            for (int i = 0; i < childCount; i++)
            {
                cLightsTr.GetChild(i).GetComponent<Light>().intensity = 0f;
            }
        }
    }

    /// <summary>
    /// Freezes the goblin in place, clears the screen's leaves and zooms out, which leads to the
    /// magic button appearing.
    /// </summary>
    private void EnterMagicPhase()
    {
        curPhase = GAMEPhase.magic;

        canCameraFollow = false;

        GoblinManager._instance.canPlay = true;
        GoblinManager._instance.canMove = false;

        if (GoblinManager._instance.isOnGround)
        {
            GoblinManager._instance.ForceToStop();
        }
        GoblinManager._instance.canCheckJump = false;

        for (int i = 0; i < curScreenLeavesTr.childCount; i++)
        {
            GameObject _go = curScreenLeavesTr.GetChild(i).gameObject;
            FadeOutLeave(_go);
        }

        CameraZoomOutForLightingForest();
    }

    /// <summary>
    /// Returns the leaf without taking it out of the pool; the caller must move it to a new parent
    /// before the next call, or the same leaf comes back.
    /// </summary>
    private GameObject GetLeaveObject()
    {
        if(leavePoolTr.childCount > 0)
        {
            return leavePoolTr.GetChild(0).gameObject;
        }
        return null;
    }
    /// <summary>
    /// Kills the leaf's movement tweens and disables its collider so it cannot be picked up again,
    /// then sends it back to the pool after a 1-second fade.
    /// </summary>
    private void FadeOutLeave(GameObject _go)
    {
        DOTween.Kill(_go.transform, false);
        _go.GetComponent<CircleCollider2D>().enabled = false;
        _go.GetComponent<SpriteRenderer>().material.DOFade(0f, 1f).OnComplete(() => PutLeaveToPool(_go));
    }
    private void PutLeaveToPool(GameObject _go)
    {
        _go.SetActive(false);
        _go.transform.parent = leavePoolTr;
    }

    /// <summary>
    /// The zoom calls MakeMagic once it finishes after 4 seconds, and the light starts brightening
    /// 3 seconds in.
    /// </summary>
    private void CameraZoomOutForLightingForest()
    {
        // Zoom out the camera
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 4f).OnComplete(MakeMagic);

        // Lighting on the forest
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4f).SetDelay(3f);
    }

    /// <summary>
    /// Shows the button only if it is hidden. Its collider turns on after the fade-in, so it cannot
    /// be clicked while still invisible.
    /// </summary>
    private void MakeMagic()
    {
        if(!buttonTr[0].gameObject.activeInHierarchy)
        {
            buttonTr[0].localPosition = new Vector3(0f, 5f, -0.1f);
            buttonTr[0].gameObject.SetActive(true);

            buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1f, 0.5f).OnComplete(() => ActiveButton(buttonTr[0]));
        }

        SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[1]);
    }

    private void LightingOnForest()
    {
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.ForceToStop();
        ColorfulLights(0);
        transform.Find("Screen_" + (curScreen + 1).ToString()).Find("Particles").gameObject.SetActive(true);
    }

    /// <summary>
    /// If a screen remains, waits 4 seconds and pans over 4 seconds to curScreen × 100. Otherwise
    /// the goblin has finished Screen_0, and the level clears.
    /// </summary>
    private void CameraMoveToNextScreen()
    {
        if (curScreen > -1)
        {
            // A global DOTween setting, so it also affects every tween started after this.
            DOTween.useSmoothDeltaTime = true;
            GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 4f).SetDelay(4f);
            GoblinManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen], 4f).SetDelay(4f);
            GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(curScreen * 100, 5f, -30f), 4f).OnComplete(CameraPrepareForNext).SetDelay(4f);
        }
        else
        {
            // The integer overload picks clip 1 or 2.
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[Random.Range(1, 3)]);
            GameSceneManager._instance.LevelClear();
        }
    }

    /// <summary>
    /// Both color tweens and the zoom in CameraZoomInForNext start after a 4-second delay.
    /// </summary>
    private void CameraPrepareForNext()
    {
        GoblinManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen + 1],1f).SetDelay(4f);
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 1f).SetDelay(4f);
        CameraZoomInForNext();
    }
    private void CameraZoomInForNext()
    {
        GameSceneManager._instance.mainCameraTr.DOMove(CameraMovement._instance.GetSubPos(GoblinManager._instance.thisTransform), 1f).SetDelay(4f);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 1f).OnComplete(MoveToNext).SetDelay(4f);
    }

    /// <summary>
    /// Gives control back for the walk to the next screen. The right limit starts 5 units past the
    /// goblin and is then tightened each frame in UpdateData_01.
    /// </summary>
    private void MoveToNext()
    {
        canCheckReachDestination = true;
        hasCameraBorder = false;
        canCameraFollow = true;
        bordersTr.gameObject.SetActive(false);

        GoblinManager._instance.canPlay = true;
        GoblinManager._instance.canMove = true;
        GoblinManager._instance.canCheckJump = true;

        GoblinManager._instance.goblinMoveRange[0].x -= 200f;
        GoblinManager._instance.goblinMoveRange[1].x = GoblinManager._instance.transform.position.x + 5f;
    }

    private void ActiveButton(Transform _tr)
    {
        _tr.GetComponent<CircleCollider2D>().enabled = true;
    }


}
