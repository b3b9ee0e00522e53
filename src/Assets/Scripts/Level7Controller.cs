/*
 * Runs a two-lane level in which a fairy forest at y 0 and a goblin forest at y -100 advance
 * together screen by screen, each screen 100 units further along x. On each screen the player
 * controls one character and FairyAI or GoblinAI drives the other, and NextScreen swaps which is
 * which. The fairy lights every light and then blooms every plant, while the goblin collects
 * pooled falling leaves and then casts a magic button that darkens its forest. Each side's last
 * tween callback sets its sub-phase to auto, and NextScreen only advances once both are auto.
 * Between screens both characters walk on under UpdateData_02, and SetMovementBorder restores play
 * and increments curScreen once both arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core.Enums;

public class Level7Controller : LevelManager
{
    public Transform[] bordersTr;
    public Transform[] connectionTr;
    /// <summary>
    /// Index 0 is the fairy camera and index 1 the goblin camera; bordersTr, connectionTr and the
    /// CameraMovement calls use the same order.
    /// </summary>
    public Transform[] cameraTr;
    public int maxScreen;
    /// <summary>
    /// NextScreen reads this by curScreen before its curScreen &lt; maxScreen check, so it is also
    /// read at index maxScreen when the caves are reached and needs maxScreen + 1 entries.
    /// </summary>
    public Color32[] cameraColor;
    /// <summary>
    /// Which character the player controls on the current screen; the other one is run by its AI.
    /// </summary>
    enum GAMEPhase { fairy, goblin }
    GAMEPhase curPhase;
    Transform enFairy;
    Transform lightingTr;
    Transform bloomingTr;
    /// <summary>
    /// Fairy sub-phase: lighting, then blooming, then auto once every plant has bloomed; NextScreen
    /// only runs when this is auto.
    /// </summary>
    enum GAMEPhase_F { lighting, blooming, auto }
    GAMEPhase_F curPhase_F;
    int maxLighting;
    int curLighting;
    int maxBlooming;
    int curBlooming;
    /// <summary>
    /// Child index of the light or plant FairyAI is walking to; reset to 0 at each new screen and
    /// when blooming starts.
    /// </summary>
    int activeCounter;
    Transform enGoblin;
    /// <summary>
    /// Goblin sub-phase: collect leaves, then magic, then auto once the forest has gone dark.
    /// </summary>
    enum GAMEPhase_G { collect, magic, auto }
    GAMEPhase_G curPhase_G;
    int maxLeaves;
    int curLeaves;
    Transform goblinLightTr;
    /// <summary>
    /// Only filled in InitData; a leaf counts as free by being a child of leavePoolTr, not by this
    /// list.
    /// </summary>
    List<GameObject> pooledLeaves;
    Transform leavePoolTr;
    /// <summary>
    /// The Leaves child of the goblin's current screen; spawned leaves are parented here so
    /// GoblinAI can find them.
    /// </summary>
    Transform curScreenLeavesTr;
    int leaveAmount;
    float spawnTime;
    /// <summary>
    /// Seconds since the last spawn attempt; reset even when the pool is empty, so the next try
    /// waits a full spawnTime.
    /// </summary>
    float curSpawnTimer;
    Color32 darkForest;
    Color32 brightForest;
    ColorfulLightsConfig colorfulLightsConfig;
    /// <summary>
    /// Set by NextScreen and cleared by SetMovementBorder, so the arrival check in UpdateData_01
    /// fires once per screen change.
    /// </summary>
    bool canCheckReachDestination;

    public override void InitData()
    {
        GameSceneManager._instance.maskTr = transform.Find("Mask");
        GameSceneManager._instance.maskTr.gameObject.SetActive(true);
        enFairy = transform.Find("Environment_Fairy");
        enGoblin = transform.Find("Environment_Goblin");

        cameraTr = new Transform[2];
        cameraTr[0] = enFairy.Find("Camera");
        // Each manager keeps its own camera; UpdateData_03 picks one by curPhase.
        FairyManager._instance.activeCamera = cameraTr[0].GetComponent<Camera>();
        cameraTr[1] = enGoblin.Find("Camera");
        GoblinManager._instance.activeCamera = cameraTr[1].GetComponent<Camera>();
        GameSceneManager._instance.mainCameraTr.position = cameraTr[0].position;
        InactiveCamera(GameSceneManager._instance.mainCameraTr);

        bordersTr = new Transform[2];
        bordersTr[0] = enFairy.Find("Borders");
        bordersTr[1] = enGoblin.Find("Borders");

        connectionTr = new Transform[2];
        connectionTr[0] = enFairy.Find("Connection");
        connectionTr[1] = enGoblin.Find("Connection");

        colorfulLightsConfig = transform.GetComponent<ColorfulLightsConfig>();

        maxScreen = 5;
        darkForest = new Color32(0, 0, 0, 255);
        brightForest = new Color32(15, 15, 15, 255);

        maxLeaves = 5;
        spawnTime = 5f;
        pooledLeaves = new List<GameObject>();
        // Twenty leaves are made up front and parked inactive under leavePoolTr.
        leaveAmount = 20;
        UnityEngine.Object leavePrefab = Resources.Load("Prefabs/Leaf");
        leavePoolTr = enGoblin.Find("LeaveObjectPool");
        for (int i = 0; i < leaveAmount; i++)
        {
            GameObject new_go = (GameObject)Instantiate(leavePrefab);
            new_go.name = "Leaf";
            new_go.transform.parent = leavePoolTr;
            new_go.SetActive(false);
            pooledLeaves.Add(new_go);
        }

        FairyManager._instance.startPos = new Vector3(-10f, 0.3f, 0f);
        FairyManager._instance.InitData();
        // The goblin starts 99 units below the fairy, in line with its forest's offset of -100 on
        // y.
        GoblinManager._instance.startPos = new Vector3(-10f, -99f, 0f);
        GoblinManager._instance.InitData();
        goblinLightTr = GoblinManager._instance.thisTransform.Find("GoblinLight");

        GetScreenBorders();
    }

    public override void ResetData()
    {
        BasicResetData();

        // Caves are only shown after the last screen, by NextScreen.
        enFairy.Find("Cave").gameObject.SetActive(false);
        enGoblin.Find("Cave").gameObject.SetActive(false);
        FairyManager._instance.ResetData();
        GoblinManager._instance.ResetData();
        CameraMovement._instance.ResetData_03(cameraTr[0], cameraTr[1]);

        for (int i = 0; i < maxScreen; i++)
        {
            enFairy.Find("Screen_" + i).gameObject.SetActive(false);
            enFairy.Find("Screen_" + i).Find("Particles").gameObject.SetActive(false);
        }
        // Goblin screens start with particles on and fairy screens with them off;
        // LightingOffForest and LightingOnForest flip each side.
        for (int i = 0; i < maxScreen; i++)
        {
            enGoblin.Find("Screen_" + i).gameObject.SetActive(false);
            enGoblin.Find("Screen_" + i).Find("Particles").gameObject.SetActive(true);
        }

        // Connection pieces sit 75 units into screen 0 and are moved forward by SetMovementBorder.
        connectionTr[0].position = new Vector3(75f, 0f, 0f);
        connectionTr[1].position = new Vector3(75f, -100f, 0f);
        curScreen = 0;
        curSpawnTimer = 0f;
        // Goblin plus two auto sub-phases lets NextScreen pass its guard and hand control to the
        // fairy for screen 0.
        curPhase = GAMEPhase.goblin;
        curPhase_F = GAMEPhase_F.auto;
        curPhase_G = GAMEPhase_G.auto;
        NextScreen();
    }

    public override void UpdateData_01()
    {
        // While either character is playable, the player's character takes input through
        // UpdateData_01 and the other runs on its AI; leaves only spawn in this state.
        if (GoblinManager._instance.canPlay || FairyManager._instance.canPlay)
        {
            if (curPhase == GAMEPhase.fairy)
            {
                FairyManager._instance.UpdateData_01();
                GoblinAI();
            }
            else
            {
                GoblinManager._instance.UpdateData_01();
                FairyAI();
            }
            CreateLeaves();
        }
        else
        {
            // Otherwise both characters are walking to the next screen; once both are within 1.5
            // units of their target x, SetMovementBorder opens the screen.
            FairyManager._instance.UpdateData_02();
            GoblinManager._instance.UpdateData_02();
            if (canCheckReachDestination)
            {
                if (Mathf.Abs(FairyManager._instance.thisTransform.position.x - FairyManager._instance.moveTarget.x) < 1.5f)
                {
                    if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f)
                    {
                        SetMovementBorder();
                    }
                }
            }
        }
        // Camera and per-character UpdateData_03 run every frame in both states.
        CameraMovement._instance.UpdateData_03(cameraTr[0], cameraTr[1], hasCameraBorder);
        FairyManager._instance.UpdateData_03();
        GoblinManager._instance.UpdateData_03();
    }

    public override void UpdateData_02()
    {
    }

    public override void UpdateData_03()
    {
        // Uses the camera of whichever character the player controls.
        BasicUpdateData_03(curPhase == GAMEPhase.fairy ? FairyManager._instance.activeCamera : GoblinManager._instance.activeCamera);
    }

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
        else if (_tr.name == "MagicButton")
        {
            ClickOnMagicButton();
        }
    }

    public override void ClickOnItem(Transform _tr)
    {
        // Tapping a plant bobs it 0.2 units up and back (two yoyo loops of 0.2 s after 0.1 s); the
        // TouchPlant id blocks another bob, and another fairy resume, until it ends.
        if (_tr.parent.name == "Plants")
        {
            if (!DOTween.IsTweening("TouchPlant"))
            {
                _tr.DOMoveY(_tr.transform.position.y + 0.2f, 0.2f).SetLoops(2, LoopType.Yoyo).SetDelay(0.1f).SetId("TouchPlant");
                FairyManager._instance.navAgent.Resume();
                FairyManager._instance.FallingDown();
            }
        }
    }

    public override void CheckTriggerEnter2D(Collider2D _other)
    {
        // During lighting, touching a light stops the fairy on it and stores it in touchTr for
        // ClickOnLightButton.
        if (curPhase_F == GAMEPhase_F.lighting)
        {
            if (_other.transform.parent.name == "Lights")
            {
                if (_other.GetComponent<CircleCollider2D>().IsTouching(FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>()) && buttonTr[0].gameObject.activeInHierarchy == false)
                {
                    touchTr = _other.transform;
                    // Only the player gets the light button, placed 0.5 units above the light;
                    // when the fairy is AI-driven it triggers the light itself if the button
                    // collider is enabled.
                    if (curPhase == GAMEPhase.fairy)
                    {
                        buttonTr[0].position = new Vector3(touchTr.position.x, touchTr.position.y + 0.5f, -1f);
                        buttonTr[0].gameObject.SetActive(true);
                        buttonTr[0].GetComponent<BoxCollider2D>().enabled = true;
                        buttonTr[0].GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 255, 255, 255), "_Color", 0.5f);
                    }
                    FairyManager._instance.ForceToStop();
                    if (curPhase == GAMEPhase.goblin && buttonTr[0].GetComponent<BoxCollider2D>().enabled)
                    {
                        ClickOnLightButton();
                    }
                }
            }
        }
        else if (curPhase_F == GAMEPhase_F.blooming)
        {
            // Mirrors the lighting branch with plants and buttonTr[1].
            if (_other.transform.parent.name == "Plants")
            {
                if (_other.GetComponent<CircleCollider2D>().IsTouching(FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>()) && buttonTr[1].gameObject.activeInHierarchy == false)
                {
                    touchTr = _other.transform;
                    if (curPhase == GAMEPhase.fairy)
                    {
                        buttonTr[1].position = new Vector3(touchTr.position.x, touchTr.position.y + 0.5f, -1f);
                        buttonTr[1].gameObject.SetActive(true);
                        buttonTr[1].GetComponent<BoxCollider2D>().enabled = true;
                        buttonTr[1].GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 255, 255, 255), "_Color", 0.5f);
                    }
                    FairyManager._instance.ForceToStop();
                    if (curPhase == GAMEPhase.goblin && buttonTr[1].GetComponent<BoxCollider2D>().enabled)
                    {
                        ClickOnBloomButton();
                    }
                }
            }
        }

        // Leaf checks sit outside the fairy branches, so they run in every fairy sub-phase.
        if (curPhase_G == GAMEPhase_G.collect)
        {
            if (_other.name == "Leaf")
            {
                if (_other.GetComponent<CircleCollider2D>().IsTouching(GoblinManager._instance.thisTransform.GetComponent<BoxCollider2D>()))
                {
                    // Each leaf doubles the goblin light's target intensity: 1 leaf gives 2, 5
                    // leaves give 32.
                    curLeaves++;
                    Debug.Log("Collect");
                    // The leaf's tweens are paused and the goblin halts until PutLeaveToPool,
                    // after the 1 s fade, lets it move again.
                    DOTween.Pause(_other.transform);
                    goblinLightTr.GetComponent<Light>().DOIntensity(Mathf.Pow(2f, curLeaves), 0.5f);
                    GoblinManager._instance.canMove = false;
                    FadeOutLeave(_other.gameObject);
                    // With maxLeaves 5 the fifth leaf starts the magic phase.
                    if (curLeaves == maxLeaves)
                    {
                        EnterMagicPhase();
                    }
                }
            }
        }
    }

    public override void CheckTriggerStay2D(Collider2D _other)
    {
        // Repeats the lighting and blooming checks every frame the fairy stays in a trigger, so a
        // light or plant still counts if the button was showing when the fairy entered.
        if (curPhase_F == GAMEPhase_F.lighting)
        {
            if (_other.transform.parent.name == "Lights")
            {
                if (_other.GetComponent<CircleCollider2D>().IsTouching(FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>()) && buttonTr[0].gameObject.activeInHierarchy == false)
                {
                    touchTr = _other.transform;
                    if (curPhase == GAMEPhase.fairy)
                    {
                        buttonTr[0].position = new Vector3(touchTr.position.x, touchTr.position.y + 0.5f, -1f);
                        buttonTr[0].gameObject.SetActive(true);
                        buttonTr[0].GetComponent<BoxCollider2D>().enabled = true;
                        buttonTr[0].GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 255, 255, 255), "_Color", 0.5f);
                    }
                    Debug.Log("Light");
                    FairyManager._instance.ForceToStop();
                    if (curPhase == GAMEPhase.goblin && buttonTr[0].GetComponent<BoxCollider2D>().isActiveAndEnabled)
                    {
                        ClickOnLightButton();
                    }
                }
            }
        }
        else if (curPhase_F == GAMEPhase_F.blooming)
        {
            if (_other.transform.parent.name == "Plants")
            {
                if (_other.GetComponent<CircleCollider2D>().IsTouching(FairyManager._instance.thisTransform.GetComponent<BoxCollider2D>()) && buttonTr[1].gameObject.activeInHierarchy == false)
                {
                    touchTr = _other.transform;
                    if (curPhase == GAMEPhase.fairy)
                    {
                        buttonTr[1].position = new Vector3(touchTr.position.x, touchTr.position.y + 0.5f, -1f);
                        buttonTr[1].gameObject.SetActive(true);
                        buttonTr[1].GetComponent<BoxCollider2D>().enabled = true;
                        buttonTr[1].GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 255, 255, 255), "_Color", 0.5f);
                    }
                    FairyManager._instance.ForceToStop();
                    if (curPhase == GAMEPhase.goblin && buttonTr[1].GetComponent<BoxCollider2D>().isActiveAndEnabled)
                    {
                        ClickOnBloomButton();
                    }
                }
            }
        }
    }

    public override void CheckTriggerExit2D(Collider2D _other)
    {
        
    }

    public override void CheckCollisionEnter2D(Collision2D _other)
    {
        
    }

    public override void CheckCollisionStay2D(Collision2D _other)
    {
        
    }

    public void ClickOnLightButton()
    {
        // Counts the light in touchTr and disables its collider so it is not counted twice and
        // FairyAI moves past it; after 3 s the point light rises to 2 over 1 s, then
        // FinishClickingLightButton runs.
        curLighting++;
        FairyManager._instance.isUsingMagic = true;
        touchTr.GetComponent<ParticleSystem>().Play();
        touchTr.Find("LightDot").GetComponent<ParticleSystem>().Stop();
        touchTr.Find("PointLight").GetComponent<Light>().DOIntensity(2f, 1f).OnComplete(FinishClickingLightButton).SetDelay(3f);
        touchTr.GetComponent<CircleCollider2D>().enabled = false;        
    }

    public void ClickOnBloomButton()
    {
        // Same pattern for a plant: its material turns pink over 1 s after a 3 s delay, then
        // FinishClickingBloomButton runs.
        curBlooming++;
        FairyManager._instance.isUsingMagic = true;
        touchTr.GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 165, 165, 255), 1f).OnComplete(FinishClickingBloomButton).SetDelay(3f);
        touchTr.GetComponent<CircleCollider2D>().enabled = false;
    }

    public void ClickOnMagicButton()
    {
        // Hiding the button also stops GoblinAI from pressing it again; the forest then darkens
        // and the goblin light fades to 0 over 1 s.
        buttonTr[2].gameObject.SetActive(false);
        GoblinManager._instance.ForceToStop();
        LightingOffForest();
        goblinLightTr.GetComponent<Light>().DOIntensity(0f, 1f);
    }

    void GetScreenBorders()
    {
        // Copies the Left, Right, Bottom and Top border positions into slots 0 to 3 of each
        // manager; NextScreen calls this again after moving the borders.
        FairyManager._instance.screenBorders[0] = enFairy.transform.Find("Borders").Find("Left").position;
        FairyManager._instance.screenBorders[1] = enFairy.transform.Find("Borders").Find("Right").position;
        FairyManager._instance.screenBorders[2] = enFairy.transform.Find("Borders").Find("Bottom").position;
        FairyManager._instance.screenBorders[3] = enFairy.transform.Find("Borders").Find("Top").position;
        GoblinManager._instance.screenBorders[0] = enGoblin.transform.Find("Borders").Find("Left").position;
        GoblinManager._instance.screenBorders[1] = enGoblin.transform.Find("Borders").Find("Right").position;
        GoblinManager._instance.screenBorders[2] = enGoblin.transform.Find("Borders").Find("Bottom").position;
        GoblinManager._instance.screenBorders[3] = enGoblin.transform.Find("Borders").Find("Top").position;
    }

    void GoblinAI()
    {
        // While collecting, the AI goblin heads for the x of the first leaf on the current screen
        // at ground height goblinMoveRange[0].y; with no leaves it picks a random x in its range,
        // re-rolled each frame it may move.
        if (GoblinManager._instance.canMove && curPhase_G == GAMEPhase_G.collect)
        {
            if (curScreenLeavesTr.childCount > 0)
            {
                Vector3 _movePos = new Vector3(curScreenLeavesTr.GetChild(0).position.x, GoblinManager._instance.goblinMoveRange[0].y, 0f);
                GoblinManager._instance.SetDestination(_movePos);
            }
            else
            {
                Vector3 _movePos = new Vector3(Random.Range(GoblinManager._instance.goblinMoveRange[0].x, GoblinManager._instance.goblinMoveRange[1].x), GoblinManager._instance.goblinMoveRange[0].y, 0f);
                GoblinManager._instance.SetDestination(_movePos);
            }
        }
        // In the magic phase it presses the button once ActiveButton has enabled its collider.
        if (curPhase_G == GAMEPhase_G.magic && buttonTr[2].GetComponent<BoxCollider2D>().isActiveAndEnabled)
        {
            ClickOnMagicButton();
        }
    }

    void FairyAI()
    {
        // Walks the fairy to the lights, then the plants, in child order; a child with its
        // collider disabled is already used, so activeCounter steps past it, one child per frame.
        if (FairyManager._instance.canMove)
        {
            if (curPhase_F == GAMEPhase_F.lighting)
            {
                if (lightingTr.GetChild(activeCounter).GetComponent<CircleCollider2D>().enabled)
                {
                    FairyManager._instance.SetDestination(lightingTr.GetChild(activeCounter).position);
                }
                else
                {
                    activeCounter++;
                }
            }
            else if (curPhase_F == GAMEPhase_F.blooming)
            {
                if (bloomingTr.GetChild(activeCounter).GetComponent<CircleCollider2D>().enabled)
                {
                    FairyManager._instance.SetDestination(bloomingTr.GetChild(activeCounter).position);
                }
                else
                {
                    activeCounter++;
                }
            }
        }
    }

    void FinishClickingLightButton()
    {
        // Hides the light button and frees the fairy; once every light on the screen is lit, the
        // forest lights up.
        buttonTr[0].gameObject.SetActive(false);
        FairyManager._instance.navAgent.Resume();
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown();
        if (curLighting == maxLighting)
        {
            LightingOnForest();
        }
    }

    void FinishClickingBloomButton()
    {
        buttonTr[1].gameObject.SetActive(false);
        FairyManager._instance.navAgent.Resume();
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown();
        // With every plant bloomed the fairy side is done; NextScreen only advances if the goblin
        // side is already auto, otherwise FinishLightingOffForest makes that call later.
        if (curBlooming == maxBlooming)
        {
            curPhase_F = GAMEPhase_F.auto;
            NextScreen();
        }
    }

    void NextScreen()
    {
        // The first side to finish returns here without effect.
        if (curPhase_F == GAMEPhase_F.auto && curPhase_G == GAMEPhase_G.auto)
        {
            // The player's side gets field of view 45 and the audio listener, the other side 64.
            if (curPhase == GAMEPhase.fairy)
            {
                curPhase = GAMEPhase.goblin;
                enFairy.Find("Camera").GetComponent<AudioListener>().enabled = false;
                enFairy.Find("Camera").GetComponent<Camera>().DOFieldOfView(64f, 1f);
                enGoblin.Find("Camera").GetComponent<AudioListener>().enabled = true;
                enGoblin.Find("Camera").GetComponent<Camera>().DOFieldOfView(45f, 1f);
            }
            else
            {
                curPhase = GAMEPhase.fairy;
                enFairy.Find("Camera").GetComponent<AudioListener>().enabled = true;
                enFairy.Find("Camera").GetComponent<Camera>().DOFieldOfView(45f, 1f);
                enGoblin.Find("Camera").GetComponent<AudioListener>().enabled = false;
                enGoblin.Find("Camera").GetComponent<Camera>().DOFieldOfView(64f, 1f);
            }
            // Both characters lose play while they walk on; UpdateData_01 then moves them with
            // UpdateData_02.
            FairyManager._instance.canPlay = false;
            FairyManager._instance.canMove = false;
            FairyManager._instance.isUsingMagic = false;
            GoblinManager._instance.canPlay = false;
            GoblinManager._instance.canMove = true;
            GoblinManager._instance.isUsingMagic = false;
            // Borders are hidden and moved to the new screen, e.g. curScreen 2 puts them at x 200,
            // y 0 or -100; SetMovementBorder shows them on arrival.
            bordersTr[0].gameObject.SetActive(false);
            bordersTr[0].position = new Vector3(curScreen * 100f, 0f, 0f);
            bordersTr[1].gameObject.SetActive(false);
            bordersTr[1].position = new Vector3(curScreen * 100f, -100f, 0f);
            hasCameraBorder = false;
            canCheckReachDestination = true;
            cameraTr[0].GetComponent<Camera>().DOColor(cameraColor[curScreen], 5f);
            cameraTr[1].GetComponent<Camera>().DOColor(cameraColor[curScreen], 5f);
            FairyManager._instance.navAgent.Stop();
            // Both walk to 10 units before the new screen's origin, e.g. x 190 for curScreen 2.
            FairyManager._instance.SetDestination(new Vector3(curScreen * 100f - 10f, 5f, 0f));
            FairyManager._instance.navAgent.Resume();
            FairyManager._instance.isInControl = true;
            FairyManager._instance.navAgent.speed = 6f;
            // Move ranges widen by 200 on each side so the old screen's range does not hold the
            // walk; SetMovementBorder calls setMoveRange on arrival.
            FairyManager._instance.fairyMoveRange[0].x -= 200f;
            FairyManager._instance.fairyMoveRange[1].x += 200f;
            GoblinManager._instance.ActiveAndInvokeNavAgent();
            GoblinManager._instance.SetDestination(new Vector3(curScreen * 100f - 10f, GoblinManager._instance.goblinMoveRange[0].y, 0f));
            GoblinManager._instance.navAgent.speed = 6f;
            GoblinManager._instance.goblinMoveRange[0].x -= 200f;
            GoblinManager._instance.goblinMoveRange[1].x += 200f;
            // Past the last screen only the caves are shown.
            if (curScreen < maxScreen)
            {
                activeCounter = 0;
                enFairy.Find("Screen_" + curScreen).gameObject.SetActive(true);
                enGoblin.Find("Screen_" + curScreen).gameObject.SetActive(true);
                GetScreenBorders();

                curPhase_F = GAMEPhase_F.lighting;
                curPhase_G = GAMEPhase_G.collect;

                lightingTr = enFairy.Find("Screen_" + curScreen).Find("Lights");
                // The Finish callbacks compare the click counters against these child counts.
                maxLighting = lightingTr.childCount;
                curLighting = 0;
                for (int i = 0; i < maxLighting; i++)
                {
                    // Lights start with dot particles on and point lights faded to 0; plants fade
                    // to alpha 150.
                    lightingTr.GetChild(i).Find("LightDot").GetComponent<ParticleSystem>().Play();
                    lightingTr.GetChild(i).Find("PointLight").GetComponent<Light>().DOIntensity(0f, 1f);
                }

                bloomingTr = enFairy.Find("Screen_" + curScreen).Find("Plants");
                maxBlooming = bloomingTr.childCount;
                curBlooming = 0;
                for (int i = 0; i < maxBlooming; i++)
                {
                    bloomingTr.GetChild(i).GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 255, 255, 150), 1f);
                }

                // Both directional light tweens take as many seconds as the character's distance
                // to its target in units.
                GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, Vector3.Distance(FairyManager._instance.transform.position, FairyManager._instance.moveTarget));

                curScreenLeavesTr = enGoblin.Find("Screen_" + curScreen).Find("Leaves");
                curScreenLeavesTr.parent.gameObject.SetActive(true);
                // The new fairy screen's coloured lights start off and the goblin's start on, the
                // reverse of how each side ends.
                ColorfulLights(1);
                ColorfulLights(2);
                curLeaves = 0;
                goblinLightTr.GetComponent<Light>().intensity = 0f;
                GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, Vector3.Distance(GoblinManager._instance.transform.position, GoblinManager._instance.moveTarget));
            }
            else
            {
                enFairy.Find("Cave").gameObject.SetActive(true);
                enGoblin.Find("Cave").gameObject.SetActive(true);
            }
        }
    }

    void SetMovementBorder()
    {
        // Runs once both characters arrive: hides the screen they left, moves the connection
        // pieces 75 units into the new screen, shows the borders and restores play.
        canCheckReachDestination = false;
        FairyManager._instance.setMoveRange();
        GoblinManager._instance.setMoveRange();
        CameraMovement._instance.ResetData_03(cameraTr[0], cameraTr[1]);

        if (curScreen > 0)
        {
            enFairy.Find("Screen_" + (curScreen - 1)).gameObject.SetActive(false);
            enGoblin.Find("Screen_" + (curScreen - 1)).gameObject.SetActive(false);
        }
        connectionTr[0].position = new Vector3(curScreen * 100f + 75f, 0f, 0f);
        connectionTr[1].position = new Vector3(curScreen * 100f + 75f, -100f, 0f);
        bordersTr[0].gameObject.SetActive(true);
        bordersTr[1].gameObject.SetActive(true);
        hasCameraBorder = true;
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        GoblinManager._instance.canPlay = true;
        GoblinManager._instance.canMove = true;
        FairyManager._instance.FallingDown();

        // From here curScreen is one past the screen being played, which is why the forest
        // lighting methods and ColorfulLights type 0 use curScreen - 1.
        curScreen++;
    }

    void LightingOnForest()
    {
        // Freezes the fairy, turns on the screen's coloured lights and particles, fades the light
        // points out and plants to full white, and brightens the directional light over 3 s after
        // 1 s; EnterBloomingPhase runs at its end.
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;
        FairyManager._instance.navAgent.Stop();
        
        ColorfulLights(0);

        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 3f).OnComplete(EnterBloomingPhase).SetDelay(1f);
        enFairy.Find("Screen_" + (curScreen - 1)).Find("Particles").gameObject.SetActive(true);
        Transform _tr = enFairy.Find("Screen_" + (curScreen - 1)).Find("Lights");
        for (int i = 0; i < maxLighting; i++)
        {
            _tr.GetChild(i).Find("PointLight").GetComponent<Light>().DOIntensity(0f, 3f);
        }
        Transform _tr2 = enFairy.Find("Screen_" + (curScreen - 1)).Find("Plants");
        for (int i = 0; i < maxBlooming; i++)
        {
            _tr2.GetChild(i).GetComponent<SpriteRenderer>().DOColor(new Color32(255, 255, 255, 255), 1f);
        }
        FairyManager._instance.navAgent.Resume();
    }

    void LightingOffForest()
    {
        // Takes play from the goblin, clears the goblin screen's coloured lights and particles,
        // and darkens the directional light; FinishLightingOffForest runs at its end.
        GoblinManager._instance.canPlay = false;
        ColorfulLights(3);
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 3f).OnComplete(FinishLightingOffForest).SetDelay(1f);
        enGoblin.Find("Screen_" + (curScreen - 1)).Find("Particles").gameObject.SetActive(false);
    }

    void ColorfulLights(int _type)
    {
        // Type 0 lights the fairy screen being played and type 1 clears the fairy screen being set
        // up; types 2 and 3 light and clear the goblin screen that holds curScreenLeavesTr.
        if (_type == 0)
        {
            Transform _tr = enFairy.Find("Screen_" + (curScreen - 1)).Find("ColorfulLights");
            int numOfLights = _tr.childCount;
            _tr.gameObject.SetActive(true);
            // After GetLightsColor with the level and screen index, entry j of lightColor becomes
            // child j's intensity, so it needs an entry for each light.
            colorfulLightsConfig.GetLightsColor(curLevel, curScreen - 1);
            for (int j = 0; j < numOfLights; j++)
            {
                _tr.GetChild(j).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[j], 3f).SetDelay(1f);
            }
        }
        else if (_type == 1)
        {
            Transform _tr = enFairy.Find("Screen_" + (curScreen)).Find("ColorfulLights");
            int numOfLights = _tr.childCount;
            for (int j = 0; j < numOfLights; j++)
            {
                _tr.GetChild(j).GetComponent<Light>().intensity = 0f;
            }
            _tr.gameObject.SetActive(false);
        }
        else if (_type == 2)
        {
            Transform _tr = curScreenLeavesTr.parent.Find("ColorfulLights");
            int numOfLights = _tr.childCount;
            _tr.gameObject.SetActive(true);
            colorfulLightsConfig.GetLightsColor(curLevel, curScreen);
            for (int j = 0; j < numOfLights; j++)
            {
                _tr.GetChild(j).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[j], 3f).SetDelay(1f);
            }
        }
        else if (_type == 3)
        {
            Transform _tr = curScreenLeavesTr.parent.Find("ColorfulLights");
            int numOfLights = _tr.childCount;
            for (int j = 0; j < numOfLights; j++)
            {
                _tr.GetChild(j).GetComponent<Light>().intensity = 0f;
            }
            _tr.gameObject.SetActive(false);
        }
    }

    void EnterMagicPhase()
    {
        // canPlay stays true so UpdateData_01 keeps running GoblinAI, but the goblin is stopped;
        // the button fades in at the goblin, rises 5 units over 1 s, and only then does
        // ActiveButton make it clickable.
        curPhase_G = GAMEPhase_G.magic;
        GoblinManager._instance.canPlay = true;
        GoblinManager._instance.canMove = false;
        GoblinManager._instance.ForceToStop();
        if (buttonTr[2].gameObject.activeInHierarchy == false)
        {
            buttonTr[2].position = GoblinManager._instance.transform.position;
            buttonTr[2].gameObject.SetActive(true);
            buttonTr[2].GetComponent<SpriteRenderer>().DOFade(1f, 0.5f);
            Vector3 _movePos = new Vector3(GoblinManager._instance.thisTransform.position.x, GoblinManager._instance.thisTransform.position.y + 5f, 0f);
            buttonTr[2].DOMove(_movePos, 1f).OnComplete(ActiveButton);
            buttonTr[2].gameObject.SetActive(true);
            buttonTr[2].GetComponent<SpriteRenderer>().material.DOColor(new Color32(255, 255, 255, 255), "_Color", 0.5f);
        }
    }

    void EnterBloomingPhase()
    {
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        // Calls UpdateData_02 once, then switches to blooming and restarts FairyAI at the first
        // plant.
        FairyManager._instance.UpdateData_02();
        curPhase_F = GAMEPhase_F.blooming;
        activeCounter = 0;
    }

    void FinishLightingOffForest()
    {
        // Goblin side finished; NextScreen advances only if the fairy side is auto too.
        curPhase_G = GAMEPhase_G.auto;
        NextScreen();
    }

    void CreateLeaves()
    {
        // Every spawnTime (5 s) takes one pooled leaf and drops it from 5 units above the goblin's
        // range, at a random x at least 5 units inside either edge.
        curSpawnTimer += Time.deltaTime;
        if (curSpawnTimer > spawnTime)
        {
            GameObject new_go = GetLeaveObject();
            if (new_go != null)
            {
                new_go.transform.parent = curScreenLeavesTr;
                new_go.transform.position = new Vector3(Random.Range(GoblinManager._instance.goblinMoveRange[0].x + 5f, GoblinManager._instance.goblinMoveRange[1].x - 5f), GoblinManager._instance.goblinMoveRange[1].y + 5f, -2f);
                new_go.SetActive(true);
                // Integer Random.Range(2, 5) gives a drift of 2, 3 or 4 units left, reached over
                // 20 s while the leaf falls to ground height over 18 s.
                Vector3 _fallPos = new Vector3(new_go.transform.position.x - Random.Range(2, 5), GoblinManager._instance.goblinMoveRange[0].y, -2f);
                // The x tween is the longer one, so its end fades the leaf and returns it to the
                // pool if it was not collected first.
                new_go.transform.DOMoveX(_fallPos.x, 20f).OnComplete(() =>
                {
                    FadeOutLeave(new_go);
                }).SetEase(Ease.OutExpo);
                new_go.transform.DOMoveY(_fallPos.y, 18f).SetEase(Ease.OutCirc);
                new_go.transform.DORotate(new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), 3f).SetLoops(-1, LoopType.Incremental);
                new_go.transform.DOPlay();
                new_go.GetComponent<SpriteRenderer>().DOFade(1f, 0.2f);
                // Leaves spawned outside the collect phase cannot be collected.
                if (curPhase_G == GAMEPhase_G.collect)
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

    GameObject GetLeaveObject()
    {
        // Returns the first free leaf without removing it; CreateLeaves reparents it at once,
        // which takes it out of the pool. Null while all 20 are in use.
        if (leavePoolTr.childCount > 0)
        {
            return leavePoolTr.GetChild(0).gameObject;
        }
        return null;
    }

    void ActiveButton()
    {
        buttonTr[2].GetComponent<BoxCollider2D>().enabled = true;
    }

    void FadeOutLeave(GameObject _go)
    {
        _go.GetComponent<SpriteRenderer>().DOFade(0f, 1f).OnComplete(() =>
        {
            PutLeaveToPool(_go);
        });
    }

    void PutLeaveToPool(GameObject _go)
    {
        _go.SetActive(false);
        // Kills every tween on the leaf, including the paused ones of a collected leaf, before
        // parenting it back; the goblin regains movement only while collecting, since the magic
        // phase keeps it still.
        DOTween.Kill(_go.transform);
        _go.transform.parent = leavePoolTr;
        if (GoblinManager._instance.canMove == false && curPhase_G == GAMEPhase_G.collect)
        {
            GoblinManager._instance.canMove = true;
        }
    }
}
