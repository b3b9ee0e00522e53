/*
 * Runs a level of four side-by-side screens, 100 units apart on x, in which a fairy first lights
 * every light on a screen and then blooms every plant on the next. ResetData starts the chain by
 * calling NextScreen, which walks the fairy to the next screen on its own. UpdateData_01 notices
 * when it arrives and calls SetMovementBorder, which zooms the camera in and hands control back
 * through PlayGame. Trigger callbacks show a button over a touched light or plant, and the click
 * handlers count progress. Lighting the last light starts a chain of camera tweens that ends in
 * NextScreen; blooming the last plant goes back to NextScreen directly, and after the last screen
 * the fairy walks to the cave and the level is cleared.
 */
using UnityEngine;
using DG.Tweening;

public class Level2Controller : LevelManager
{

    /// <summary>
    /// Parent of the Left, Right, Bottom and Top marker transforms; NextScreen moves it to each
    /// screen's x and GetScreenBorders copies the marker positions into the fairy.
    /// </summary>
    public Transform bordersTr;
    /// <summary>
    /// Set to 4 by InitData; screens are looked up by name as Screen_0 through Screen_3.
    /// </summary>
    public int maxScreen;
    /// <summary>
    /// Indexed by screen; NextScreen and CameraMoveToFlowerScreen read cameraColor[curScreen] while
    /// curScreen is below maxScreen, so it needs at least maxScreen entries.
    /// </summary>
    public Color32[] cameraColor;
    /// <summary>
    /// curPhase decides which trigger objects react; nextPhase decides what NextScreen prepares and
    /// becomes curPhase in PlayGame.
    /// </summary>
    public GAMEPhase curPhase, nextPhase;
    /// <summary>
    /// The max values are child counts of the current screen's Lights or Plants, set in NextScreen;
    /// each click handler raises a cur counter that is compared with == to its max.
    /// </summary>
    private int maxLighting, curLighting, maxBlooming, curBlooming;
    /// <summary>
    /// Directional light colors: dark while lights are being found, bright while a finished screen
    /// is shown lit.
    /// </summary>
    private Color32 darkForest, brightForest;
    private ColorfulLightsConfig colorfulLightsConfig;
    private FlowerBloom flowerBloom;
    private Transform magicEffTr, flowerMarkTr;
    /// <summary>
    /// gameBegin lets the first UpdateData_01 start the level music once; canCheckReachDestination
    /// is on only while the fairy walks itself to a new screen, so arrival is handled once.
    /// </summary>
    private bool gameBegin, canCheckReachDestination;


    /// <summary>
    /// bordersTr is found before GetScreenBorders reads its children, and startPos is assigned
    /// before it is passed to CameraMovement.InitPos.
    /// </summary>
    public override void InitData()
    {
        FairyManager._instance.activeCamera = Camera.main;
        ActiveCamera(GameSceneManager._instance.mainCameraTr);
        bordersTr = transform.Find("Borders");
        colorfulLightsConfig = GetComponent<ColorfulLightsConfig>();
        flowerBloom = GetComponent<FlowerBloom>();
        magicEffTr = transform.Find("FMagicEffect");
        maxScreen = 4;
        darkForest = new Color32(60, 50, 40, 255);
        brightForest = new Color32(120, 110, 70, 255);
        FairyManager._instance.startPos = new Vector3(-15.0f, 5.0f, 0.0f);
        FairyManager._instance.InitData();
        CameraMovement._instance.InitPos(GameSceneManager._instance.mainCameraTr, FairyManager._instance.startPos);
        GetScreenBorders();
        flowerBloom.InitData();
        flowerMarkTr = transform.Find("FlowerMark");
        SoundsManager._instance.InitData(FairyManager._instance.transform);
        SoundsManager._instance.PlaySound(SoundsManager._instance.narratorVoice, SoundsManager._instance.narratorVoiceClips[0]);
        SoundsManager._instance.FadeInNatureSound();
    }

    /// <summary>
    /// Hides every screen and its particles, then shows Screen_0 again and calls NextScreen with
    /// lighting queued, so the fairy walks into the first screen.
    /// </summary>
    public override void ResetData()
    {
        gameBegin = false;
        // 60 is the wide view used while walking; SetMovementBorder zooms to 45 for play.
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 60;
        BasicResetData();
        transform.Find("Cave").gameObject.SetActive(false);
        FairyManager._instance.ResetData();
        for(int i = 0;i < maxScreen;i++)
        {
            transform.Find("Screen_" + i).gameObject.SetActive(false);
            transform.Find("Screen_" + i).Find("Particles").gameObject.SetActive(false);
        }
        flowerBloom.ResetData(maxScreen);
        nextPhase = GAMEPhase.lighting;
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
        transform.Find("Screen_" + 0).gameObject.SetActive(true);
        NextScreen();
    }


    /// <summary>
    /// While the player has control the fairy runs its normal update; otherwise it runs its
    /// automatic update and arrival at the target is checked here.
    /// </summary>
    public override void UpdateData_01()
    {
        if (FairyManager._instance.canPlay)
        {
            FairyManager._instance.UpdateData_01();
        }
        else
        {
            FairyManager._instance.UpdateData_02();
            if (canCheckReachDestination)
            {
                // A fairy that lands while walking on its own is put back into flight.
                if (FairyManager._instance.isOnGround)
                {
                    FairyManager._instance.FixFly();
                }
                // Arrival is judged on x alone, within 0.1 units: with a target at x 85, a fairy
                // at 84.95 counts as arrived.
                if (Mathf.Abs(FairyManager._instance.thisTransform.position.x - FairyManager._instance.moveTarget.x) < 0.1f)
                {
                    SetMovementBorder();
                }
            }
        }
        flowerBloom.Bloom();
        // On the first frame after a reset the pre-level music crossfades into the level music.
        if (!gameBegin)
        {
            SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM, SoundsManager._instance.levelBGM, 0.0f, 1.0f, 5.0f, 10.0f);
            gameBegin = true;
        }
        // The bloom finish is polled here because ClickOnBloomButton's fade has no completion
        // callback; isDone is cleared so FinishClickingBloomButton runs once.
        if(flowerBloom.isDone)
        {
            Debug.Log("Finish Bloom");
            FinishClickingBloomButton();
            flowerBloom.isDone = false;
        }
        if (canCameraFollow)
        {
            CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
        }
        FairyManager._instance.UpdateData_03();
    }

    public override void UpdateData_02()
    {
        
    }

    public override void UpdateData_03()
    {
        // Sound updates run before the base late update, which is given the fairy's active camera.
        SoundsManager._instance.UpdateData_02();
        BasicUpdateData_03(FairyManager._instance.activeCamera);
    }

    /// <summary>
    /// Buttons are told apart by object name; any other name is ignored.
    /// </summary>
    public override void ClickOnButton(Transform _tr)
    {
        if (_tr.name == "LightButton")
        {
            ClickOnLightButton();
        }
        else if (_tr.name == "BloomButton")
        {
            ClickOnBloomButton();
        }
    }

    public override void ClickOnItem(Transform _tr)
    {

    }

    /// <summary>
    /// Reacts only to children of an object named Lights in the lighting phase, or of one named
    /// Plants in the blooming phase; in the auto phase nothing happens, and a visible button blocks
    /// a second touch.
    /// </summary>
    public override void CheckTriggerEnter2D(Collider2D _other)
    {
        Debug.Log(_other.transform.parent.name);
        if (curPhase == GAMEPhase.lighting)
        {
            if (_other.transform.parent.name == "Lights")
            {
                if (!buttonTr[0].gameObject.activeInHierarchy)
                {
                    touchTr = _other.transform;
                    // Turning off the touched object's collider stops it from firing again.
                    // ActiveButton turns on the button's collider only after the 0.5 s fade-in, so
                    // the button cannot be clicked while it appears.
                    touchTr.GetComponent<CircleCollider2D>().enabled = false;
                    buttonTr[0].position = new Vector3(touchTr.position.x, touchTr.position.y + 2.0f, 0.0f);
                    buttonTr[0].gameObject.SetActive(true);
                    buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1.0f, 0.5f).OnComplete(() => { ActiveButton(buttonTr[0]); });
                    buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Play();
                    // The fairy is halted at the object it touched until the button's follow-up
                    // lets it move again.
                    FairyManager._instance.ForceToStop();
                    SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                }
            }
        }
        else if (curPhase == GAMEPhase.blooming)
        {
            if (_other.transform.parent.name == "Plants")
            {
                if (!buttonTr[1].gameObject.activeInHierarchy)
                {
                    touchTr = _other.transform;
                    touchTr.GetComponent<CircleCollider2D>().enabled = false;
                    buttonTr[1].position = new Vector3(touchTr.position.x - 1.0f, touchTr.position.y + 5f, 0.0f);
                    buttonTr[1].gameObject.SetActive(true);
                    buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(1.0f, 0.5f).OnComplete(() => { ActiveButton(buttonTr[1]); });
                    buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Play();
                    FairyManager._instance.ForceToStop();
                    SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                }
            }
        }
    }

    /// <summary>
    /// Repeats the Enter logic on every physics step that the fairy stays inside an object. An
    /// object the fairy already overlapped while the other button was still showing gets its button
    /// once that button is hidden. The blooming offset here is (-1.75, +3.75), where Enter uses
    /// (-1, +5).
    /// </summary>
    public override void CheckTriggerStay2D(Collider2D _other)
    {
        if (curPhase == GAMEPhase.lighting)
        {
            if (_other.transform.parent.name == "Lights")
            {
                if (!buttonTr[0].gameObject.activeInHierarchy)
                {
                    touchTr = _other.transform;
                    touchTr.GetComponent<CircleCollider2D>().enabled = false;
                    buttonTr[0].position = new Vector3(touchTr.position.x, touchTr.position.y + 2.0f, 0.0f);
                    buttonTr[0].gameObject.SetActive(true);
                    buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1.0f, 0.5f).OnComplete(() => { ActiveButton(buttonTr[0]); });
                    buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Play();
                    FairyManager._instance.ForceToStop();
                    SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                }
            }
        }
        else if (curPhase == GAMEPhase.blooming)
        {
            if (_other.transform.parent.name == "Plants")
            {
                if (!buttonTr[1].gameObject.activeInHierarchy)
                {
                    touchTr = _other.transform;
                    touchTr.GetComponent<CircleCollider2D>().enabled = false;
                    buttonTr[1].position = new Vector3(touchTr.position.x - 1.75f, touchTr.position.y + 3.75f, 0.0f);
                    buttonTr[1].gameObject.SetActive(true);
                    buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(1.0f, 0.5f).OnComplete(() => { ActiveButton(buttonTr[1]); });
                    buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Play();
                    Debug.Log("Flower");
                    FairyManager._instance.ForceToStop();
                    SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                }
            }
        }
    }

    public override void CheckTriggerExit2D(Collider2D _other)
    {
        if (curPhase == GAMEPhase.lighting)
        {
            if (_other.transform.parent.name == "Lights")
            {
                if (buttonTr[0].gameObject.activeInHierarchy)
                {
                }
            }
        }
        else if (curPhase == GAMEPhase.blooming)
        {
            if (_other.transform.parent.name == "Plants")
            {
                if (buttonTr[1].gameObject.activeInHierarchy)
                {

                }
            }
        }
    }

    public override void CheckCollisionEnter2D(Collision2D _other)
    {
        
    }

    public override void CheckCollisionStay2D(Collision2D _other)
    {
        
    }

    /// <summary>
    /// Counts one more light, plays the magic effect on the touched light and fades the button out,
    /// and FinishClickingLightButton runs when the fade ends.
    /// </summary>
    public void ClickOnLightButton()
    {
        curLighting++;
        FairyManager._instance.isUsingMagic = true;
        magicEffTr.GetComponent<ParticleSystem>().Play();
        magicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, magicEffTr.position.z);
        // The model turns only when the light is more than 1 unit to one side: with the fairy at x
        // 3 and the light at x 5, 3 < 4, so it turns to y 90.
        if (FairyManager._instance.transform.position.x < touchTr.position.x - 1.0f)
        {
            FairyManager._instance.modelTr.DORotate(new Vector3(0.0f, 90.0f, 0.0f), 0.5f);
        }
        else if (FairyManager._instance.transform.position.x > touchTr.position.x + 1.0f)
        {
            FairyManager._instance.modelTr.DORotate(new Vector3(0.0f, -90.0f, 0.0f), 0.5f);
        }
        touchTr.GetComponent<ParticleSystem>().Stop();
        buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Stop();
        // The button stays for 3 s and fades for 1 s before the follow-up decides whether to
        // continue or start the forest sequence.
        buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(0.0f, 1.0f).SetDelay(3.0f).OnComplete(FinishClickingLightButton);
        // Prevents a second click from counting the same light twice.
        buttonTr[0].GetComponent<CircleCollider2D>().enabled = false;
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
        // Random.Range with ints excludes the upper bound, so this picks clip 0 or 1; the bloom
        // handler picks 2 or 3.
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[Random.Range(0, 2)]);
        // On the last light the level music fades toward the pre-level track before the camera
        // sequence.
        if (curLighting == maxLighting)
        {
            SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM, null, 0.0f, 1.0f, 6.0f, 1.2f);
        }
    }

    /// <summary>
    /// Like the light handler, except the fade-out has no callback; FinishClickingBloomButton is
    /// reached through flowerBloom.isDone after ActiveFlower runs.
    /// </summary>
    public void ClickOnBloomButton()
    {
        curBlooming++;
        FairyManager._instance.isUsingMagic = true;
        magicEffTr.GetComponent<ParticleSystem>().Play();
        magicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, magicEffTr.position.z);
        if (FairyManager._instance.transform.position.x < touchTr.position.x - 1.0f)
        {
            FairyManager._instance.modelTr.DORotate(new Vector3(0.0f, 90.0f, 0.0f), 0.5f);
        }
        else if (FairyManager._instance.transform.position.x > touchTr.position.x + 1.0f)
        {
            FairyManager._instance.modelTr.DORotate(new Vector3(0.0f, -90.0f, 0.0f), 0.5f);
        }
        transform.Find("BloomEffect").GetComponent<ParticleSystem>().Play();
        transform.Find("BloomEffect").position = new Vector3(touchTr.position.x, touchTr.position.y, 0.0f);
        buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Stop();
        buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(0.0f, 1.0f).SetDelay(3.0f);
        buttonTr[1].GetComponent<CircleCollider2D>().enabled = false;
        flowerBloom.ActiveFlower(touchTr);
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[Random.Range(2, 4)]);
    }


    /// <summary>
    /// Fills the fairy's screenBorders in the order left, right, bottom, top.
    /// </summary>
    private void GetScreenBorders()
    {
        FairyManager._instance.screenBorders[0] = bordersTr.Find("Left").position;
        FairyManager._instance.screenBorders[1] = bordersTr.Find("Right").position;
        FairyManager._instance.screenBorders[2] = bordersTr.Find("Bottom").position;
        FairyManager._instance.screenBorders[3] = bordersTr.Find("Top").position;
    }

    
    /// <summary>
    /// After the last light the camera stops following and the forest sequence starts with blooming
    /// queued; otherwise the fairy drops back into play.
    /// </summary>
    private void FinishClickingLightButton()
    {
        if (curLighting == maxLighting)
        {
            canCameraFollow = false;
            nextPhase = GAMEPhase.blooming;
            CameraZoomOutForLightingForest();
        }
        else
        {
            FairyManager._instance.canMove = true;
            FairyManager._instance.FallingDown();
        }
        buttonTr[0].gameObject.SetActive(false);
    }

    /// <summary>
    /// After the last plant the field of view widens back to 60 and NextScreen runs with lighting
    /// queued. A different story clip plays when curScreen has reached maxScreen, which is after
    /// the final screen's blooms.
    /// </summary>
    private void FinishClickingBloomButton()
    {
        if (curBlooming == maxBlooming)
        {
            nextPhase = GAMEPhase.lighting;
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2.0f).OnComplete(NextScreen);
            if (curScreen < maxScreen)
            {
                SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[2]);
            }
            else
            {
                SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[3]);
            }
        }
        else
        {
            FairyManager._instance.canMove = true;
            FairyManager._instance.FallingDown();
        }
        buttonTr[1].gameObject.SetActive(false);
    }


    /// <summary>
    /// Puts the fairy into the auto phase and walks it to the screen at curScreen, preparing that
    /// screen for nextPhase; past the last screen it walks to the cave.
    /// </summary>
    private void NextScreen()
    {
        canCameraFollow = true;
        curPhase = GAMEPhase.auto;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;
        FairyManager._instance.isUsingMagic = false;
        FairyManager._instance.isMovingToNext = true;
        bordersTr.gameObject.SetActive(false);
        hasCameraBorder = false;
        canCheckReachDestination = true;
        FairyManager._instance.isInControl = true;
        FairyManager._instance.navAgent.speed = 6;
        // The move range is widened by 200 on each side for the walk; SetMovementBorder calls
        // setMoveRange once the fairy arrives.
        FairyManager._instance.fairyMoveRange[0].x -= 200.0f;
        FairyManager._instance.fairyMoveRange[1].x += 200.0f;
        if (curScreen < maxScreen)
        {
            FairyManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen], 5.0f);
            // Screen n starts at x n*100, and the fairy is sent 15 units to the left of it:
            // curScreen 2 gives a target at x 185 with the borders at x 200.
            FairyManager._instance.SetDestination(new Vector3(curScreen * 100 - 15, 5.0f, 0.0f));
            bordersTr.position = new Vector3(curScreen * 100, 0.0f, 0.0f);
            transform.Find("Screen_" + curScreen).gameObject.SetActive(true);
            if (nextPhase == GAMEPhase.lighting)
            {
                Transform lightsTr = transform.Find("Screen_" + curScreen).Find("Lights");
                // The number of lights in this screen becomes the target for ClickOnLightButton.
                maxLighting = lightsTr.childCount;
                curLighting = 0;
                for (int i = 0; i < maxLighting; i++)
                {
                    lightsTr.GetChild(i).GetComponent<ParticleSystem>().Play();
                }
                // The colored lights of the screen being entered are switched off until it has
                // been lit.
                ColorfulLights(1);
                GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 20.0f);
                flowerMarkTr.gameObject.SetActive(false);
                for (int i = 0; i < flowerMarkTr.childCount; i++)
                {
                    flowerMarkTr.GetChild(i).GetComponent<ParticleSystem>().Stop();
                }
            }
            else if (nextPhase == GAMEPhase.blooming)
            {
                Transform plantsTr = transform.Find("Screen_" + curScreen).Find("Plants");
                maxBlooming = plantsTr.childCount;
                curBlooming = 0;
            }
        }
        else
        {
            // With curScreen 4, the target is x 340, 40 units right of Screen_3's origin, where
            // the cave is shown.
            FairyManager._instance.SetDestination(new Vector3((curScreen - 1) * 100 + 40, 5.0f, 0.0f));
            bordersTr.position = new Vector3((curScreen - 1) * 100 + 40, 0.0f, 0.0f);
            transform.Find("Cave").gameObject.SetActive(true);
        }
        // Refreshed after bordersTr has moved.
        GetScreenBorders();
    }

    /// <summary>
    /// Runs once on arrival: it restores the fairy's movement range and the camera, zooms in
    /// through PlayGame, or clears the level at the cave.
    /// </summary>
    private void SetMovementBorder()
    {
        canCheckReachDestination = false;
        FairyManager._instance.isMovingToNext = false;
        FairyManager._instance.setMoveRange();
        CameraMovement._instance.ResetData_01(GameSceneManager._instance.mainCameraTr);
        if (nextPhase == GAMEPhase.lighting && curScreen > 0)
        {
            SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM, SoundsManager._instance.levelBGM_01, 0.0f, 1.0f, 1.0f, 4.0f);
        }
        if(curScreen == 0)
        {
            // On the first screen the zoom-in starts only after a 5 s delay, while the opening
            // story clip plays.
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2.0f).OnComplete(PlayGame).SetDelay(5.0f);
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[0]);
            SoundsManager._instance.NatureMixBGM();
            // The following screen's colored lights are set to zero and hidden, so that
            // ColorfulLights(0) or LightingOnFlowerScreen can fade them in later.
            Transform colorfulLightsTr = transform.Find("Screen_" + (curScreen + 1)).Find("ColorfulLights");
            int colorfulLightsChildCount = colorfulLightsTr.childCount;
            for(int i = 0;i < colorfulLightsChildCount;i++)
            {
                colorfulLightsTr.GetChild(i).GetComponent<Light>().intensity = 0.0f;
            }
            colorfulLightsTr.gameObject.SetActive(false);
        }
        else if(curScreen < maxScreen - 1)
        {
            Transform colorfulLightsTr = transform.Find("Screen_" + (curScreen + 1)).Find("ColorfulLights");
            int colorfulLightsChildCount = colorfulLightsTr.childCount;
            for (int i = 0; i < colorfulLightsChildCount; i++)
            {
                colorfulLightsTr.GetChild(i).GetComponent<Light>().intensity = 0.0f;
            }
            colorfulLightsTr.gameObject.SetActive(false);
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2.0f).OnComplete(PlayGame);
        }
        else if (curScreen < maxScreen)
        {
            // The last screen has no following screen whose lights need hiding.
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2.0f).OnComplete(PlayGame);
        }
        else
        {
            // Reached only on arrival at the cave, when curScreen equals maxScreen.
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[4]);
            GameSceneManager._instance.LevelClear();
        }
        // Raised after the branch, so during play curScreen is one past the index of the screen
        // just entered.
        curScreen++;
    }

    /// <summary>
    /// Runs when the zoom-in ends. Entering Screen_2 leaves curScreen at 3, so Screen_1 is hidden
    /// here. Copying nextPhase into curPhase is what makes the trigger handlers react again.
    /// </summary>
    private void PlayGame()
    {
        if(curScreen < maxScreen && curScreen > 1)
        {
            transform.Find("Screen_" + (curScreen - 2)).gameObject.SetActive(false);
        }
        bordersTr.gameObject.SetActive(true);
        hasCameraBorder = true;
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown();
        curPhase = nextPhase;
    }

    /// <summary>
    /// Stops the fairy, fades in the finished screen's colored lights and turns on particles for
    /// both it and the screen ahead.
    /// </summary>
    private void LightingOnForest()
    {
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;
        FairyManager._instance.ForceToStop();
        ColorfulLights(0);
        transform.Find("Screen_" + (curScreen - 1)).Find("Particles").gameObject.SetActive(true);
        transform.Find("Screen_" + (curScreen)).gameObject.SetActive(true);
        transform.Find("Screen_" + (curScreen)).Find("Particles").gameObject.SetActive(true);
    }

    /// <summary>
    /// Type 0 fades in the finished screen's lights (curScreen - 1) to the intensities from the
    /// config; type 1 sets the lights of the current screen to zero at once and hides them.
    /// </summary>
    private void ColorfulLights(int _type)
    {
        if(_type == 0)
        {
            Transform colorfulLightsTr = transform.Find("Screen_" + (curScreen - 1)).Find("ColorfulLights");
            int colorfulLightsChildCount = colorfulLightsTr.childCount;
            colorfulLightsTr.gameObject.SetActive(true);
            colorfulLightsConfig.GetLightsColor(curLevel, curScreen - 1);
            for (int i = 0; i < colorfulLightsChildCount; i++)
            {
                // lightColor values are used as target intensities, indexed by child, so the
                // config needs at least one per light.
                colorfulLightsTr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3.0f);
            }
        }
        else if(_type == 1)
        {
            Transform colorfulLightsTr = transform.Find("Screen_" + (curScreen)).Find("ColorfulLights");
            int colorfulLightsChildCount = colorfulLightsTr.childCount;
            for(int i = 0;i < colorfulLightsChildCount;i++)
            {
                colorfulLightsTr.GetChild(i).GetComponent<Light>().intensity = 0.0f;
            }
            colorfulLightsTr.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Two tweens run side by side: the field of view reaches 60 after 4 s and calls
    /// LightingOnForest, while the move starts after 2 s and ends at 6 s in
    /// CameraMoveToFlowerScreen.
    /// </summary>
    private void CameraZoomOutForLightingForest()
    {
        GameSceneManager._instance.mainCameraTr.DOMove(new Vector3((curScreen - 1) * 100, 5.0f, -30.0f), 4.0f).OnComplete(CameraMoveToFlowerScreen).SetDelay(2.0f);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60,4.0f).OnComplete(LightingOnForest);
        SoundsManager._instance.CrossFade(null, SoundsManager._instance.levelBGM_02, 0.0f, 0.8f, 6.0f, 4.0f);
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4.0f).SetDelay(3.0f);
        flowerMarkTr.gameObject.SetActive(true);
        for (int i = 0; i < flowerMarkTr.childCount; i++)
        {
            // Each flower mark is placed on the plant with the same index in the next screen, so
            // Plants needs at least as many children as FlowerMark.
            flowerMarkTr.GetChild(i).position = transform.Find("Screen_" + (curScreen)).Find("Plants").GetChild(i).position;
            flowerMarkTr.GetChild(i).GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// After a 4 s delay the light dims, the background takes the next screen's color and the
    /// camera pans 100 units right to that screen.
    /// </summary>
    private void CameraMoveToFlowerScreen()
    {
        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[1]);
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 1.0f).SetDelay(4.0f);
        FairyManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen], 1.0f).SetDelay(4.0f);
        GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(curScreen * 100, 5.0f, -30.0f), 1.0f).OnComplete(LightingOnFlowerScreen).SetDelay(4.0f);
    }

    /// <summary>
    /// Fades in the next screen's colored lights; the brightening light then calls
    /// CameraPrepareForNext.
    /// </summary>
    private void LightingOnFlowerScreen()
    {
        Transform colorfulLightsTr = transform.Find("Screen_" + (curScreen)).Find("ColorfulLights");
        int colorfulLightsChildCount = colorfulLightsTr.childCount;
        colorfulLightsTr.gameObject.SetActive(true);
        colorfulLightsConfig.GetLightsColor(curLevel, curScreen);
        for (int i = 0; i < colorfulLightsChildCount; i++)
        {
            colorfulLightsTr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3.0f).SetDelay(0.5f);
        }
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 2.0f).SetDelay(3.0f).OnComplete(CameraPrepareForNext);
    }

    private void CameraPrepareForNext()
    {
        // The fairy is still on the screen it just lit, so that screen's background color comes
        // back as the camera returns to it.
        FairyManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[curScreen - 1], 1.0f).SetDelay(1.0f);
        // NextScreen then walks the fairy to the screen just shown, with blooming queued.
        GameSceneManager._instance.mainCameraTr.DOMove(CameraMovement._instance.GetPos(FairyManager._instance.thisTransform), 1.0f).SetDelay(1.0f).OnComplete(NextScreen);
    }


    /// <summary>
    /// Turns camera follow back on and returns control to the fairy.
    /// </summary>
    private void EnterBloomingPhase()
    {
        canCameraFollow = true;
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown();
    }


    /// <summary>
    /// Called when the button's fade-in ends, so the button can be clicked only once it is fully
    /// shown.
    /// </summary>
    private void ActiveButton(Transform _tr)
    {
        _tr.GetComponent<CircleCollider2D>().enabled = true;
    }

	/// <summary>
	/// auto is the phase while the fairy walks on its own; neither trigger handler tests for it, so
	/// no buttons appear.
	/// </summary>
	public enum GAMEPhase
	{
		lighting=0,
		blooming=1,
		auto=2
	}
}
