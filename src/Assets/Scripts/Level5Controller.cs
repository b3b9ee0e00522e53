/*
 * Runs a scripted forest level in which control passes back and forth between a goblin character
 * and a fairy character through a chain of phases: leaf collecting, a goblin spell, lighting
 * lamps, blooming plants, waking fireflies and a final run. UpdateData_01 is the per-frame driver.
 * It dispatches on curPhase, updating whichever character has canPlay set; when neither has it, it
 * steers scripted moves and polls for arrival instead. Trigger contacts and button clicks raise
 * counters, and a counter reaching its goal starts DOTween camera moves whose OnComplete callbacks
 * chain into the next step. Many handoffs set curPhase to a wait phase, store the target in
 * nextPhase, and let ControlFairy or ControlGoblin copy nextPhase into curPhase once the camera
 * settles. InitData builds the transforms, leaf pool and goal counts that ResetData and
 * UpdateData_01 rely on, so it has to run first.
 */
using UnityEngine;

#region DOTween
using DG.Tweening;

using System;
#endregion

public class Level5Controller : LevelManager {
                                                                    // Border
    public Transform bordersTr;
    public int maxScreen;                                           // 5
     /// <summary>
     /// Only index 0 is read: InitData tweens the main camera's colour to it over 5 seconds, so the
     /// array needs at least one entry.
     /// </summary>
     public Color32[] cameraColor;
    #region Phase
    /// <summary>
    /// curPhase selects the branch that runs in UpdateData_01 and CheckTriggerEnter2D. fairy_wait
    /// and goblin_wait park the game while a camera tween runs. next, fix and fairy_show are
    /// scripted walks that are polled in the branch where neither character can play.
    /// </summary>
    public enum GAMEPhase {
        goblin_leaf,
        fairy_leaf,
        fairy_show,
        goblin_magic,
        fairy_light,
        fairy_bloom,
        goblin_autobloom,
        goblin_bloom,
        default_firefly,
        fairy_run,
        fairy_wait,
        goblin_wait,
        fairy_next,
        next,
        fix
    }
    public GAMEPhase curPhase;
    /// <summary>
    /// Target of the pending handoff. ControlFairy and ControlGoblin copy it into curPhase, and
    /// SetMovementBorder and the fix branch read it to decide which Enter method to call.
    /// </summary>
    public GAMEPhase nextPhase;
    #endregion 
    #region Forest
    // Lighting
    private Transform lightingTr;
    private Transform bloomingTr;
    /// <summary>
    /// Set from the number of Lights children. curLighting counts light-button clicks, and equality
    /// ends the light phase in FinishClickingLightButton.
    /// </summary>
    private int maxLighting;
    private int curLighting;
    /// <summary>
    /// curBlooming counts fairy bloom clicks. When it equals maxBlooming, FinishClickingBloomButton
    /// hands the level over to the goblin.
    /// </summary>
    private int maxBlooming;
    private int curBlooming;
    #endregion
    #region Fairy & Goblin
    #region Goblin's Leaf
    // Leaves
    private int maxLeaves;
    /// <summary>
    /// Each leaf the goblin touches in goblin_leaf adds one. At maxLeaves every on-screen leaf
    /// fades out and ShowFairy runs.
    /// </summary>
    private int curLeaves;
    /// <summary>
    /// Particle effect on the goblin. It starts on a collected leaf and is stopped by
    /// ClickOnMagicButton and FinishClickingMagicButton.
    /// </summary>
    private Transform goblinCollectTr;
    private bool goblinReachNext;
    /// <summary>
    /// Idle leaves wait as inactive children of leavePoolTr. A leaf is in use simply by being
    /// reparented to curScreenLeavesTr, and PutLeaveToPool reparents it back.
    /// </summary>
    private Transform leavePoolTr;
    private Transform curScreenLeavesTr;
    private int leaveAmount;
    /// <summary>
    /// Base seconds between leaf spawns. CreateLeaves multiplies it by a per-phase factor, and
    /// curSpawnTimer accumulates frame time toward that product.
    /// </summary>
    private float spawnTime;
    private float curSpawnTimer;
    #endregion
    #region Fairy's Leaf
    // FairyCatch
    private int curCatchNum;
    /// <summary>
    /// Dodges allowed in fairy_leaf. curCatchNum counts dodges, and once it reaches this value
    /// leaves stop dodging, so the fairy can touch one.
    /// </summary>
    private int maxCatchNum;
    #endregion
    #region Fairy's Bloom
    /// <summary>
    /// Goblin bloom-button clicks. AntiBloom moves to the firefly screen when this count is 1.
    /// </summary>
    private int curAntiBlooming;
    #endregion
    #region Fairy's Firefly
    // Fireflies
    private Transform fireflyTr;
    /// <summary>
    /// Fireflies clicked so far against the number of Fireflies children. Equality in
    /// ClickOnFireflyButton starts the fairy run.
    /// </summary>
    private int curActive;
    private int maxActive;
    #endregion
    #region Color
    /// <summary>
    /// Directional light colours that the level tweens between as the forest darkens and brightens.
    /// </summary>
    private Color32 darkForest;
    private Color32 brightForest;
    #endregion
    #region Lights
    private ColorfulLightsConfig colorfulLightsConfig;
    #endregion
    #region Bloom
    /// <summary>
    /// Bloom() is called every frame from UpdateData_01. Its isDone flag marks the end of a bloom
    /// and is cleared right after UpdateData_01 handles it.
    /// </summary>
    FlowerBloom flowerBloom;
    /// <summary>
    /// Particle markers placed 2 units left of plants that can be used. LightingOnFlowerScreen and
    /// EnterGoblinAutoBloomPhase place them and play them.
    /// </summary>
    private Transform flowerMarkTr;
    #endregion
    #region Magic Effect
     /// <summary>
     /// Spell effects. The fairy's effect is moved onto the touched object; the goblin's effect
     /// goes 5 units ahead along faceDir and 2 units below the goblin.
     /// </summary>
     private Transform fMagicEffTr;
     private Transform gMagicEffTr;
    #endregion
    #endregion
    #region Firefly
    private Transform fireflyEffTr;
    /// <summary>
    /// In fairy_run, fireflyMoveOffset is an extra trailing distance re-rolled between 0 and 2
    /// every offsetTime seconds, timed by curOffsetTimer. fireflyMoveTarget is per-frame scratch.
    /// </summary>
    private float fireflyMoveOffset;
    private Vector3 fireflyMoveTarget;
    private float curOffsetTimer;
    private float offsetTime;
    #endregion
    /// <summary>
    /// Gates the arrival polling in UpdateData_01. Scripted moves raise it, and the arrival
    /// handlers clear it so their handoff does not repeat on later frames.
    /// </summary>
    private bool canCheckReachDestination;
    /// <summary>
    /// False after ResetData. The next UpdateData_01 sees it, starts the music and the goblin leaf
    /// phase, and sets it, so this happens once per reset.
    /// </summary>
    private bool gameBegin;
    #region Initialization
    /// <summary>
    /// One-time scene setup. It resolves child transforms, fills the leaf pool, reads child counts
    /// as phase goals, silences particle systems that later phases start, and starts the idle
    /// firefly drift.
    /// </summary>
    public override void InitData() {
        FairyManager._instance.activeCamera = Camera.main;
        GoblinManager._instance.activeCamera = Camera.main;

        #region Camera
        ActiveCamera(GameSceneManager._instance.mainCameraTr);
        // The camera colour fades to cameraColor[0] over 5 seconds.
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 5f);
        #endregion
        #region Border
        bordersTr = transform.Find("Borders");
        flowerBloom = GetComponent<FlowerBloom>();
        fMagicEffTr = transform.Find("FMagicEffect");
        gMagicEffTr = transform.Find("GMagicEffect");
        #endregion

        #region Lights
        maxScreen = 5;
        colorfulLightsConfig = GetComponent<ColorfulLightsConfig>();
        colorfulLightsConfig.GetLightsColor(curLevel, 0);
        #endregion

        #region FairyCatchLeaves
        // Dodges allowed before a leaf becomes catchable in fairy_leaf; see FairyCatchLeaves.
        maxCatchNum = 3;
        #endregion
        #region Forest
        darkForest = new Color32(0,0,0,255);
        brightForest = new Color32(15, 15, 15, 255);
        #endregion
        #region Leaves
        maxLeaves = 3;

        // With factor 1 in goblin_leaf a leaf spawns every 5 s, and with factor 4.2 in fairy_leaf
        // every 21 s (5 × 4.2).
        spawnTime = 5f;
        leaveAmount = 20; // 20

        // All leaves are instantiated up front and start inactive in the pool, so CreateLeaves
        // never instantiates. With 20 leaves, spawning skips while all 20 are out.
        UnityEngine.Object leavePrefab = Resources.Load("Prefabs/Leaf");

        curScreenLeavesTr = transform.Find("Screen_0").Find("Leaves");
        leavePoolTr = transform.Find("LeaveObjectPool");

        for (int i = 0; i < leaveAmount; i++) {
            GameObject newLeaf = Instantiate(leavePrefab) as GameObject;
            newLeaf.name = "Leaf";
            newLeaf.transform.parent = leavePoolTr;
            newLeaf.SetActive(false);
        }
        #endregion

        #region Lighting
        lightingTr = transform.Find("Screen_0").Find("Lights");
        bloomingTr = transform.Find("Screen_0").Find("Plants");

        // Every Lights child counts toward the light goal, so adding a child raises the number of
        // clicks needed.
        maxLighting = lightingTr.childCount;
        maxBlooming = 2; // Last One = Goblin's Magic Button
        // Plant colliders start off, so no bloom trigger fires before LightingOnFlowerScreen or
        // the goblin bloom phases enable them.
        foreach(Transform child in bloomingTr) {
            child.GetComponent<CircleCollider2D>().enabled = false;
        }
        #endregion
        #region Fireflies
        fireflyTr = transform.Find("Screen_0").Find("Fireflies");
        maxActive = fireflyTr.childCount;
        // Firefly glow particles stay off until ClickOnFireflyButton plays them on each clicked
        // firefly.
        foreach (Transform fly in fireflyTr) {
            fly.GetChild(0).GetComponent<ParticleSystem>().Stop();
        }
        #endregion

        #region Fairies
        // Start positions are set before the managers' InitData calls, and the camera is then
        // placed from the goblin's start.
        FairyManager._instance.startPos = new Vector3(-20f, 5f, 0f);
        GoblinManager._instance.startPos = new Vector3(10f, 1.5f, 0f);

        FairyManager._instance.InitData();
        GoblinManager._instance.InitData();

        goblinCollectTr = GoblinManager._instance.transform.Find("Goblin").Find("CollectEffect");

        CameraMovement._instance.InitPos(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.startPos);
        // Copies the border marker positions into both managers. It is called again whenever
        // borders move or a character takes control.
        GetScreenBorders();
        #endregion        
        #region Bloom
        flowerBloom.InitData();
        flowerMarkTr = transform.Find("FlowerMark");
        // Marks stay silent until LightingOnFlowerScreen or EnterGoblinAutoBloomPhase place and
        // play them.
        foreach(Transform child in flowerMarkTr) {
            child.GetComponent<ParticleSystem>().Stop();
        }
        #endregion
        #region Sounds
        SoundsManager._instance.InitData(FairyManager._instance.transform);
        SoundsManager._instance.PlaySound(SoundsManager._instance.narratorVoice, SoundsManager._instance.narratorVoiceClips[0]);
        SoundsManager._instance.FadeInNatureSound();
        #endregion
        #region particles

        // Ambient particles stay off until LightingOnForest plays them.
        Transform particles = transform.Find("Screen_0").Find("Particles");
        foreach(Transform particle in particles) {
            particle.GetComponent<ParticleSystem>().Stop();
        }
        #endregion
        #region FireflyMovement
        // Idle drift: each firefly gets an endless X wander and a vertical yoyo, and its collider
        // stays off until ActiveFireflies.
        fireflyMoveOffset = 0.1f;
        curOffsetTimer = 0f;
        offsetTime = 2f;
        for (int i = 0; i < fireflyTr.childCount; i++) {
            Transform curTr = fireflyTr.GetChild(i);
            FireflyMoveX(curTr);
            FireflyMoveY(curTr);
            curTr.GetComponent<CircleCollider2D>().enabled = false;
        }
        #endregion
    }
    /// <summary>
    /// Returns the level to its start: goblin_wait with goblin_leaf queued, the fairy hidden,
    /// counters zeroed, coloured lights dimmed and borders on. The phase chain itself starts on the
    /// next UpdateData_01 through gameBegin.
    /// </summary>
    public override void ResetData() {
        gameBegin = false;
        goblinReachNext = false;
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 60f;
        #region BasicReset
        BasicResetData();
        FairyManager._instance.ResetData();
        GoblinManager._instance.ResetData();
        CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.thisTransform);
        #endregion

        FairyManager._instance.transform.gameObject.SetActive(false);

        curPhase = GAMEPhase.goblin_wait;
        nextPhase = GAMEPhase.goblin_leaf;
        #region Value
        curLeaves = 0;
        curCatchNum = 0;
        curLighting = 0;
        curBlooming = 0;
        curAntiBlooming = 0;
        #endregion

        #region Forest
        // The tween length in seconds is the fairy's distance to its moveTarget; for example, 12
        // units away gives a 12-second fade.
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, Vector3.Distance(FairyManager._instance.transform.position, FairyManager._instance.moveTarget));
        #endregion
        #region Fireflies
        curActive = 0;
        #endregion
        #region Lights
        // Type 1 fades every coloured light to zero intensity.
        ColorfulLights(1);
        #endregion

        GetScreenBorders();
        FairyManager._instance.setMoveRange();
        FairyManager._instance.isUsingMagic = false;
        GoblinManager._instance.setMoveRange();
        GoblinManager._instance.isUsingMagic = false;

        #region Border
        bordersTr.gameObject.SetActive(true);
        #endregion

        #region Game Phase
        // The level starts with camera borders and following on, and with arrival polling off
        // until a scripted move needs it.
        hasCameraBorder = true;
        canCheckReachDestination = false;
        canCameraFollow = true;        
        #endregion

        #region Bloom
        flowerBloom.ResetData(1);
        #endregion
    }

    #endregion 

    /// <summary>
    /// Per-frame driver. When either character can play, the phase picks which character updates,
    /// which camera update runs (UpdateData_02 in goblin phases, UpdateData_01 in fairy phases) and
    /// any phase work such as leaf spawning. Otherwise both characters get UpdateData_02 and the
    /// scripted phases poll for arrival. The bloom check, both UpdateData_03 calls, the one-time
    /// start, the proximity fix and the fairy_run chase then run every frame, whatever the branch.
    /// </summary>
    public override void UpdateData_01() {
        if (GoblinManager._instance.canPlay || FairyManager._instance.canPlay) {
            if (curPhase == GAMEPhase.goblin_leaf) {
                GoblinManager._instance.UpdateData_01();
                CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                // Factor 1 gives one leaf every 5 s while the goblin collects.
                CreateLeaves(1f);
            } else if (curPhase == GAMEPhase.fairy_leaf) {
                FairyManager._instance.UpdateData_01();
                CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);

                // Factor 4.2 gives one leaf every 21 s, and FairyCatchLeaves lets the first leaf
                // dodge the fairy.
                CreateLeaves(4.2f);
                FairyCatchLeaves();

            } else if (curPhase == GAMEPhase.goblin_magic) {
                GoblinManager._instance.UpdateData_01();
            } else if (curPhase == GAMEPhase.fairy_light) {
                FairyManager._instance.UpdateData_01();
                CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
            } else if (curPhase == GAMEPhase.fairy_bloom) {
                FairyManager._instance.UpdateData_01();
                CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
            } else if (curPhase == GAMEPhase.goblin_autobloom) {
                // On the first frame of this phase the flag is false, so the goblin is sent toward
                // x 165 once and the flag is raised. Later frames only test arrival within 1.5
                // units (x 163.6 counts), then enter goblin_bloom.
                if (canCheckReachDestination) {
                    if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f) {
                        canCheckReachDestination = false;
                        EnterGoblinBloomPhase();
                    }
                } else {
                    GoblinManager._instance.SetDestination(new Vector3(165f, GoblinManager._instance.goblinMoveRange[0].y, 0f));
                    canCheckReachDestination = true;
                    GoblinManager._instance.isInControl = true;
                }
                CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
            } else if (curPhase == GAMEPhase.goblin_bloom) {
                GoblinManager._instance.UpdateData_01();
                CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
            } else if (curPhase == GAMEPhase.default_firefly) {
                FairyManager._instance.UpdateData_01();
                CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
            } else if (curPhase == GAMEPhase.fairy_next) {
                if (canCheckReachDestination) {
                    // The fairy has arrived when its x is within 0.1 of 65 × curScreen + 5; with
                    // curScreen 2 that is 134.9 to 135.1. The camera then returns to the goblin,
                    // and GoblinMoveToNext runs when the zoom ends.
                    if (Mathf.Abs(FairyManager._instance.thisTransform.position.x - 65 * curScreen - 5f) < 0.1f) {
                        canCheckReachDestination = false;
                        Vector3 pos = CameraMovement._instance.GetSubPos(GoblinManager._instance.thisTransform);
                        GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f);
                        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 2f).SetDelay(2f)
                            .OnComplete(GoblinMoveToNext);
                    }
                    // Keeps the fairy's left range limit at least 5 units behind the fairy, and
                    // the limit only moves right here. For example, a fairy at 120 raises a limit
                    // of 100 to 115.
                    if (FairyManager._instance.fairyMoveRange[0].x < FairyManager._instance.transform.position.x - 5f) {
                        FairyManager._instance.fairyMoveRange[0].x = FairyManager._instance.transform.position.x - 5f;
                    }
                    if (canCameraFollow) {
                        CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                    }
                }
                FairyManager._instance.UpdateData_01();
            }
        } else {
            FairyManager._instance.UpdateData_02();
            GoblinManager._instance.UpdateData_02();
            // The goblin within 1.5 of its target ends the walk: follow and borders turn off, the
            // goblin is stopped and released, and SetMovementBorder builds the next screen and
            // enters the queued phase.
            if (curPhase == GAMEPhase.next) {
                if (canCheckReachDestination) {
                    Debug.Log("Goblin Move To Next");
                    if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f) {

                        Debug.Log("Finish Goblin Movement");

                        hasCameraBorder = false;
                        canCameraFollow = false;
                        GoblinManager._instance.ForceToStop();
                        GoblinManager._instance.isInControl = false;
                        GoblinManager._instance.isMovingToNext = false;

                        goblinReachNext = true;
                        // Goblin Reached Target
                        SetMovementBorder();
                    }
                    if (canCameraFollow) {
                        CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                    }
                }
            } else if (curPhase == GAMEPhase.fairy_show) {
                if (canCheckReachDestination) {
                    // Both must have arrived: the fairy within 0.1 of 65 × curScreen + 10, which
                    // matches the target set in FairyMoveToGameScreen, and the goblin within 1.5
                    // of its moveTarget. The flag stays set, so the test repeats each frame until
                    // SetMovementBorder clears it.
                    if (Mathf.Abs(FairyManager._instance.thisTransform.position.x - 65 * curScreen - 10f) < 0.1f) {
                        if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f) {
                            SetMovementBorder();
                        }
                    }
                    if (canCameraFollow) {
                        CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                    }
                }
            } else if (curPhase == GAMEPhase.fix) {
                // Each character is stopped as soon as it is near its own target. The phase
                // advances only when both are near on the same frame, and it calls
                // EnterGoblinMagicPhase only when nextPhase is goblin_magic.
                if (canCheckReachDestination) {
                    if (Mathf.Abs(FairyManager._instance.thisTransform.position.x - FairyManager._instance.moveTarget.x) < 0.1f) {
                        FairyManager._instance.ForceToStop();
                        FairyManager._instance.isInControl = false;
                        FairyManager._instance.isMovingToNext = false;
                    }
                    if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f) {
                        GoblinManager._instance.ForceToStop();
                        GoblinManager._instance.isInControl = false;
                        GoblinManager._instance.isMovingToNext = false;
                    }

                    if (Mathf.Abs(FairyManager._instance.thisTransform.position.x - FairyManager._instance.moveTarget.x) < 0.1f) {
                        if (Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f) {
                            canCheckReachDestination = false;
                            if (nextPhase == GAMEPhase.goblin_magic) {
                                EnterGoblinMagicPhase();
                            }
                        }
                    }
                    
                    if (canCameraFollow) {
                        CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                    }
                }
            } else if (curPhase == GAMEPhase.fairy_wait) {
                // Wait phases only keep the camera following. A tween's OnComplete elsewhere
                // changes the phase.
                if (canCameraFollow) {
                    CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                }
            } else if (curPhase == GAMEPhase.goblin_wait) {
                if (canCameraFollow) {
                    CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
                }
            }
        }

        // Bloom runs every frame in every phase. isDone is reset right after handling, so
        // FinishClickingBloomButton fires once per completed bloom.
        flowerBloom.Bloom();
        if (flowerBloom.isDone) {
            Debug.Log("Finish Bloom");
            FinishClickingBloomButton();
            flowerBloom.isDone = false;
            
        }

        FairyManager._instance.UpdateData_03();
        GoblinManager._instance.UpdateData_03();

        // GameBegin
        if (!gameBegin) {
            // On the first frame after ResetData this starts the music crossfade and the goblin
            // leaf phase, then sets the goblin's animation integer to 0.
            gameBegin = true;
            SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM,SoundsManager._instance.levelBGM,0f,1f,5f,10f);
            EnterGoblinLeafPhase();
            GoblinManager._instance.goblinAnim.SetInteger("Animation", 0);
        }


        // While the two characters are within 5 units of each other, FixFlyForGoblin is called on
        // every frame.
        if (Vector3.Distance(FairyManager._instance.transform.position, GoblinManager._instance.transform.position) < 5f) {
            FairyManager._instance.FixFlyForGoblin();
        }

        // This runs outside the canPlay branches because EnterFairyRunPhase clears canPlay for
        // both characters. The camera follows, the nav speed is forced to 6, and each firefly
        // chases a point behind the fairy.
        if (curPhase == GAMEPhase.fairy_run) {
            if (FairyManager._instance.isOnGround) {
                FairyManager._instance.FixFly();
            }
            CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
            FairyManager._instance.navAgent.speed = 6f;

            // The trailing offset is re-rolled once per offsetTime (2 s) rather than every frame.
            if (curOffsetTimer < offsetTime) {
                curOffsetTimer += Time.deltaTime;
            } else {
                fireflyMoveOffset = UnityEngine.Random.Range(0f, 2f);
                curOffsetTimer = 0f;
            }

            // Firefly i aims at fairy x − i × random(1–1.5) − offset at its own height, re-rolled
            // each frame, so higher indexes trail further; a fairy at 300 with offset 1 and i = 2
            // gives 296 to 297. Each frame the firefly covers 10% of the remaining gap, so a gap
            // of 10 becomes 9 and then 8.1. It faces Y −180 when the target lies to its left.
            for (int i = 0; i < fireflyTr.childCount; i++) {
                fireflyMoveTarget = new Vector3(FairyManager._instance.transform.position.x - i * UnityEngine.Random.Range(1f, 1.5f) - fireflyMoveOffset
                    , fireflyTr.GetChild(i).position.y, 0f);
                if (fireflyMoveTarget.x < fireflyTr.GetChild(i).position.x) {
                    fireflyTr.GetChild(i).DORotate(new Vector3(0f, -180f, 0f), 0.5f);
                } else {
                    fireflyTr.GetChild(i).DORotate(new Vector3(0f, 0f, 0f), 0.5f);
                }
                fireflyTr.GetChild(i).transform.position 
                    = Vector3.Lerp(fireflyTr.GetChild(i).position,
                    fireflyMoveTarget, 0.1f);
            } 
        }



    }
    /// <summary>
    /// Runs the sound manager's UpdateData_05, then the shared BasicUpdateData_03 with the fairy
    /// manager's camera, which InitData set to Camera.main.
    /// </summary>
    public override void UpdateData_03() {
        SoundsManager._instance.UpdateData_05();

        BasicUpdateData_03(FairyManager._instance.activeCamera);
    }
    #region Level Logics
    /// <summary>
    /// Only the interactive phases react. Each branch filters by the touched object's parent name
    /// (Leaves, Lights or Plants), so _other must have a parent transform.
    /// </summary>
    public override void CheckTriggerEnter2D(Collider2D _other) {
        if(curPhase == GAMEPhase.goblin_leaf){
            //Goblin Leaves
            if(_other.transform.parent.name == "Leaves" &&
                GoblinManager._instance.GetComponent<BoxCollider2D>().IsTouching(_other)) {

                // This branch counts a leaf only when it touches the goblin's own BoxCollider2D,
                // not any other collider that enters the trigger.
                curLeaves += 1;

                // Follow Goblin Leaves Phase Only
                Debug.Log("Collect");
                // DOPause freezes the leaf's movement tweens at once; FadeOutLeave later kills
                // them.
                _other.transform.DOPause();

                if (!goblinCollectTr.GetComponent<ParticleSystem>().isPlaying) {
                    goblinCollectTr.GetComponent<ParticleSystem>().Play();
                }
                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[2]);

                // On the third leaf (maxLeaves 3) every leaf under Leaves fades out, this one
                // included, and the fairy appears. Earlier leaves fade out alone.
                if (curLeaves == maxLeaves) {
                    for(int i = 0; i < curScreenLeavesTr.childCount; i++) {
                        GameObject curLeaf = curScreenLeavesTr.GetChild(i).gameObject; 
                        FadeOutLeave(curLeaf);
                    }
                    if (GoblinManager._instance.isOnGround) {
                        GoblinManager._instance.ForceToStop();
                    }
                    ShowFairy();
                } else {
                    FadeOutLeave(_other.gameObject);
                }
            }
        } else if (curPhase == GAMEPhase.fairy_leaf) {
            // A single touch ends the leaf phase. The fairy stops, the camera zooms to FOV 60 over
            // 2 s, and FixPosition then sends the fairy to (10, 5) and the goblin to x 20.
            if (_other.transform.parent.name == "Leaves" &&
                FairyManager._instance.GetComponent<BoxCollider2D>().IsTouching(_other)) {

                Debug.Log("Collect");
                _other.transform.DOPause();
                

                FairyManager._instance.ForceToStop();

                FadeOutLeave(_other.gameObject);
                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);

                GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 2f)
                    .OnComplete(() => FixPosition(new Vector3(10f, 5f, 0f), new Vector3(20f, GoblinManager._instance.goblinMoveRange[0].y, 0f), GAMEPhase.goblin_magic));
            }
        } else if (curPhase == GAMEPhase.fairy_light) {
            // A light is handled only while the light button is hidden, so only one light is
            // handled at a time. The light's collider is disabled so it cannot fire twice, touchTr
            // keeps it for ClickOnLightButton, and the button's collider comes on only after its
            // 0.5 s fade-in, through ActiveButton.
            if (_other.transform.parent.name == "Lights" &&
                !buttonTr[0].gameObject.activeInHierarchy) {

                touchTr = _other.transform;
                touchTr.GetComponent<CircleCollider2D>().enabled = false;
                buttonTr[0].position = new Vector3(touchTr.position.x, touchTr.position.y + 2f, 0f);
                buttonTr[0].gameObject.SetActive(true);

                buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1f, 0.5f)
                    .OnComplete(()=>ActiveButton(buttonTr[0]));
                 buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Play();

                FairyManager._instance.ForceToStop();

                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
            }
        } else if (curPhase == GAMEPhase.fairy_bloom) {
            // Same pattern as the light branch with buttonTr[1], placed 2 units left of and 5
            // units above the plant.
            if (_other.transform.parent.name == "Plants" &&
                !buttonTr[1].gameObject.activeInHierarchy) {

                touchTr = _other.transform;
                touchTr.GetComponent<CircleCollider2D>().enabled = false;
                buttonTr[1].position = new Vector3(touchTr.position.x - 2f, touchTr.position.y + 5f, 0f);
                buttonTr[1].gameObject.SetActive(true);

                buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(1f, 0.5f)
                    .OnComplete(() => ActiveButton(buttonTr[1]));
                buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Play();

                FairyManager._instance.ForceToStop();

                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
            }
        } else if (curPhase == GAMEPhase.goblin_autobloom) {
            // A plant with no running tweens that the goblin touches on its automatic walk is
            // disabled and passed to flowerBloom.InactiveFlower. The tween check skips plants that
            // are still animating.
            if (_other.transform.parent.name == "Plants" &&
                !DOTween.IsTweening(_other.transform)) {

                touchTr = _other.transform;
                touchTr.GetComponent<CircleCollider2D>().enabled = false;

                flowerBloom.InactiveFlower(touchTr);

                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
            }
        } else if (curPhase == GAMEPhase.goblin_bloom) {
            // Any Plants contact shows the bloom button near it and freezes the goblin. The
            // goblin_bloom branch of ClickOnBloomButton then handles the click.
            if (_other.transform.parent.name == "Plants") {
                touchTr = _other.transform;
                touchTr.GetComponent<CircleCollider2D>().enabled = false;
                buttonTr[1].position = new Vector3(touchTr.position.x - 2f, touchTr.position.y + 5f, 0f);
                buttonTr[1].gameObject.SetActive(true);

                buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(1f, 0.5f)
                    .OnComplete(() => ActiveButton(buttonTr[1]));
                buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Play();

                GoblinManager._instance.canMove = false;
                GoblinManager._instance.ForceToStop();

                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
            }
        }
    }
    public override void CheckTriggerExit2D(Collider2D _other) { }
    public override void CheckCollisionEnter2D(Collision2D _other) { }
    public override void CheckCollisionStay2D(Collision2D _other) { }
    public override void CheckCollisionExit2D(Collision2D _other) { }
    #region Phase
    /// <summary>
    /// Queues goblin_leaf behind goblin_wait, sends the goblin to its start and locks both
    /// characters. The camera tween from CameraPrepareFollowGoblin ends in ControlGoblin, which
    /// switches the phase.
    /// </summary>
    private void EnterGoblinLeafPhase() {
        Debug.Log("Enter GoblinLeaf");
        curPhase = GAMEPhase.goblin_wait;
        nextPhase = GAMEPhase.goblin_leaf;
        GoblinManager._instance.SetDestination(GoblinManager._instance.startPos);
        CameraPrepareFollowGoblin();

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[0]);
    }
    /// <summary>
    /// Hides the borders, locks both characters, reveals the fairy and flies the camera to 5 units
    /// above it at z −30. When the 2 s move (after a 1 s delay) completes, FairyMoveToGameScreen
    /// starts the fairy's entrance.
    /// </summary>
    private void ShowFairy() {
        Debug.Log("Show Fairy");
        bordersTr.gameObject.SetActive(false);
        curPhase = GAMEPhase.fairy_wait;
        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        canCameraFollow = false;
        hasCameraBorder = false;

        FairyManager._instance.transform.gameObject.SetActive(true);
        GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(FairyManager._instance.transform.position.x,FairyManager._instance.transform.position.y + 5f, -30f),
                                                        2f)
                                                        .SetDelay(1f)
                                                        .OnComplete(FairyMoveToGameScreen);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 2f).SetDelay(1f);
    }
    /// <summary>
    /// Widens the fairy's range by 200 on each side, then sends the fairy to 65 × curScreen + 10
    /// and the goblin to 65 × curScreen + 25; with curScreen 1 these are 75 and 90. The fairy_show
    /// branch of UpdateData_01 waits for both to arrive.
    /// </summary>
    private void FairyMoveToGameScreen() {
        Debug.Log("FairyMoveToScreen");

        curPhase = GAMEPhase.fairy_show;
        nextPhase = GAMEPhase.fairy_leaf;
        canCameraFollow = true;
        canCheckReachDestination = true;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = true;
        FairyManager._instance.isMovingToNext = true;

        FairyManager._instance.fairyMoveRange[0].x -= 200f;
        FairyManager._instance.fairyMoveRange[1].x += 200f;
        FairyManager._instance.setMoveRange();

        FairyManager._instance.SetDestination(new Vector3(65 * curScreen + 10
            , 5f, 0f));

        FairyManager._instance.isInControl = true;

        GoblinManager._instance.SetDestination(new Vector3(65 * curScreen + 25
            , GoblinManager._instance.goblinMoveRange[0].y, 0f));

        GoblinManager._instance.isInControl = true;
    }
    /// <summary>
    /// Scripted repositioning. Both characters get fixed targets with play off, and the fix branch
    /// of UpdateData_01 polls until both arrive, then acts on _next.
    /// </summary>
    private void FixPosition(Vector3 _fairy, Vector3 _goblin, GAMEPhase _next) {
        // to Magic Cast
        curPhase = GAMEPhase.fix;
        nextPhase = _next;

        canCheckReachDestination = true;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.isInControl = true;
        FairyManager._instance.isMovingToNext = true;
        FairyManager._instance.SetDestination(_fairy);

        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.isInControl = true;
        GoblinManager._instance.isMovingToNext = true;
        GoblinManager._instance.SetDestination(_goblin);

        hasCameraBorder = false;
        canCameraFollow = true;
    }
        /// <summary>
        /// Turns the pair to face each other and moves the camera to the goblin. ControlGoblin then
        /// sets curPhase to nextPhase, which FixPosition left as goblin_magic. The magic button
        /// sits 5 units above the goblin and becomes clickable only after its fade-in.
        /// </summary>
        private void EnterGoblinMagicPhase() {
        Debug.Log("Enter GoblinMagic");

        curPhase = GAMEPhase.goblin_wait;
        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;
        FairyManager._instance.isMovingToNext = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;
        GoblinManager._instance.isMovingToNext = false;

        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[2]);

        // If the fairy is right of the goblin, the fairy faces −1 (Y −90) and the goblin +1 (Y
        // 90); otherwise the directions are reversed. The goblin turns after 1 s and the fairy
        // after 1.5 s.
        if (FairyManager._instance.transform.position.x > GoblinManager._instance.transform.position.x) {
            FairyManager._instance.faceDir = -1f;
            GoblinManager._instance.faceDir = 1f;

            FairyManager._instance.modelTr.DORotate(new Vector3(0f, -90f, 0f), 0.5f).SetDelay(1.5f);
            GoblinManager._instance.modelTr.DORotate(new Vector3(0f, 90f, 0f), 0.5f).SetDelay(1f);
        } else {
            FairyManager._instance.faceDir = 1f;
            GoblinManager._instance.faceDir = -1f;

            FairyManager._instance.modelTr.DORotate(new Vector3(0f, 90f, 0f), 0.5f).SetDelay(1.5f);
            GoblinManager._instance.modelTr.DORotate(new Vector3(0f, -90f, 0f), 0.5f).SetDelay(1f);
        }

        canCameraFollow = false;
        Vector3 pos = CameraMovement._instance.GetSubPos(GoblinManager._instance.thisTransform);
        GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f)
            .OnComplete(ControlGoblin);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 2f).SetDelay(0.5f);

        if (!buttonTr[2].gameObject.activeInHierarchy) {
            pos = new Vector3(GoblinManager._instance.thisTransform.position.x
                                                        , GoblinManager._instance.thisTransform.position.y + 5f
                                                        , -0.1f);
            buttonTr[2].position = pos;

            buttonTr[2].gameObject.SetActive(true);

            buttonTr[2].GetComponent<SpriteRenderer>().material.DOFade(1f, 0.5f)
                .OnComplete(() => ActiveButton(buttonTr[2]));
        }
    }
    /// <summary>
    /// Queues fairy_light behind fairy_wait and locks both characters. ControlFairy switches the
    /// phase when the camera reaches the fairy.
    /// </summary>
    private void EnterFairyLightPhase() {
        Debug.Log("Enter FairyLight");

        nextPhase = GAMEPhase.fairy_light;

        curPhase = GAMEPhase.fairy_wait;

        GoblinManager._instance.ForceToStop();
        CameraPrepareFollowFairy();

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[9]);
    }
    /// <summary>
    /// Leaves curPhase and nextPhase unchanged, because nextPhase is already fairy_bloom from
    /// EnterNextScreenPhase. The fairy gets canPlay and canMove at once, and ControlFairy makes
    /// fairy_bloom current.
    /// </summary>
    private void EnterFairyBloomPhase() {
        Debug.Log("Enter FairyBloom");

        CameraPrepareFollowFairy();

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;
    }
    /// <summary>
    /// Enables every plant collider for the goblin's automatic walk, places flower mark 2 beside
    /// plant 2 and queues goblin_autobloom. CameraPrepareFollowGoblin skips its own zoom for this
    /// phase, since this method already started the FOV 60 tween.
    /// </summary>
    private void EnterGoblinAutoBloomPhase() {
        Debug.Log("Enter GoblinAutoBloom");

        nextPhase = GAMEPhase.goblin_autobloom;

        curPhase = GAMEPhase.goblin_wait;

        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 2f).SetDelay(0.5f);
        CameraPrepareFollowGoblin();

        Transform plant = transform.Find("Screen_0").Find("Plants");
        for (int i = 0; i < plant.childCount; i++) {
            plant.GetChild(i).GetComponent<CircleCollider2D>().enabled = true;
        }
        // FlowerMarks 
        flowerMarkTr.GetChild(2).position = bloomingTr.GetChild(2).position - new Vector3(2f, 0f, 0f);
        flowerMarkTr.GetChild(2).GetComponent<ParticleSystem>().Play();

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;
    }
    /// <summary>
    /// Re-enables plant 2's collider, which the autobloom trigger may have switched off, and queues
    /// goblin_bloom behind goblin_wait.
    /// </summary>
    private void EnterGoblinBloomPhase() {
        Debug.Log("Enter GoblinBloom");
        nextPhase = GAMEPhase.goblin_bloom;
        curPhase = GAMEPhase.goblin_wait;

        CameraPrepareFollowGoblin();

        bloomingTr.GetChild(2).GetComponent<CircleCollider2D>().enabled = true;

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;
    }
    /// <summary>
    /// Makes default_firefly current immediately, with the fairy allowed to play but not move.
    /// Fireflies become clickable only after the 5 s delay and 2 s zoom, through ActiveFireflies.
    /// </summary>
    private void EnterDefaultFireflyPhase() {
        Debug.Log("Enter DefaultFirefly");

        curPhase = GAMEPhase.default_firefly;

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[7]);

        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 2f)
            .SetDelay(5f).OnComplete(ActiveFireflies);
    }
    private void ActiveFireflies() {
        for (int i = 0; i < fireflyTr.childCount; i++) {
            fireflyTr.GetChild(i).GetComponent<CircleCollider2D>().enabled = true;
        }
    }
    /// <summary>
    /// Gathers the fireflies behind the fairy, then after a 10 s delay and a 2 s camera move hands
    /// off to FairyRun. Each firefly's earlier tweens are killed first, so the new moves do not run
    /// alongside the idle drift.
    /// </summary>
    private void EnterFairyRunPhase() {
        Debug.Log("Enter FairyRun");
        curPhase = GAMEPhase.fairy_wait;
        nextPhase = GAMEPhase.fairy_run;

        FairyManager._instance.isInControl = false;
        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;

        GoblinManager._instance.isInControl = false;
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;

        canCameraFollow = false;
        hasCameraBorder = false;
        bordersTr.gameObject.SetActive(false);
        
        for (int i = 0; i < fireflyTr.childCount; i++) {
            Transform firefly_tr = fireflyTr.GetChild(i);
            firefly_tr.DOKill();
            // MoveX
            float newX = FairyManager._instance.transform.position.x - i*UnityEngine.Random.Range(1f,1.5f) - 2f;
            // Firefly i lands at fairy x − i × random(1–1.5) − 2; with i = 3 and the fairy at 200
            // that is 193.5 to 195. After its Y move a fresh vertical yoyo starts from the new
            // height.
            firefly_tr.DOMoveX(newX, 5f).SetDelay(UnityEngine.Random.Range(0.5f,1f));
            
            // MoveY
            firefly_tr.DOMoveY(FairyManager._instance.transform.position.y + UnityEngine.Random.Range(-0.5f,3f), 5f)
                .SetDelay(UnityEngine.Random.Range(0.5f,1f))
                .OnComplete( ()=> {
                    FireflyMoveY(firefly_tr);
                } );
            if (newX < firefly_tr.transform.position.x) {
                firefly_tr.DORotate(new Vector3(0f, 180f, 0f), 0.5f);
            } else {
                firefly_tr.DORotate(new Vector3(0f, 0f, 0f), 0.5f);
            }
        }
        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[8]);

        Vector3 pos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);
        GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(10f).OnComplete(FairyRun);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 5f).SetDelay(0.5f);
    }
    /// <summary>
    /// Final step. fairy_run becomes current, the fairy is sent to x 400 and LevelClear is called
    /// on the same frame, while the firefly chase continues in UpdateData_01.
    /// </summary>
    private void FairyRun() {
        curPhase = GAMEPhase.fairy_run;
        canCheckReachDestination = true;
        FairyManager._instance.isInControl = true;
        canCameraFollow = true;
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 5f).SetDelay(1f);

        FairyManager._instance.SetDestination(new Vector3(400f, 5f, 0f));

        GameSceneManager._instance.LevelClear();
    }
    /// <summary>
    /// Each _next value takes its own route to NextScreen. fairy_light starts the Lights particles
    /// and moves the camera first, fairy_bloom goes straight on, and default_firefly resets the
    /// fireflies to idle drift and moves buttonTr[0] and the fairy spell effect to touchTr first.
    /// Other values only lock the fairy.
    /// </summary>
    private void EnterNextScreenPhase(GAMEPhase _next) {
        Debug.Log("Enter NextScreen");

        FairyManager._instance.canMove = false;
        FairyManager._instance.canPlay = false;

        nextPhase = _next;

        if (nextPhase == GAMEPhase.fairy_light) {
            for (int i = 0; i < lightingTr.childCount; i++) {
                lightingTr.GetChild(i).GetComponent<ParticleSystem>().Play();
            }
            GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(curScreen * 65 + 10, 5f, -30f), 2f)
                .OnComplete(NextScreen);
            GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 5f).SetDelay(5f);
        } else if (nextPhase == GAMEPhase.fairy_bloom) {
            // ScreenMove
            NextScreen();
        } else if (nextPhase == GAMEPhase.default_firefly) {
            // MoveFireflies
            for (int i = 0; i < fireflyTr.childCount; i++) {
                Transform firefly_tr = fireflyTr.GetChild(i);
                firefly_tr.DOKill();
                FireflyMoveX(firefly_tr);
                FireflyMoveY(firefly_tr);
                firefly_tr.GetComponent<CircleCollider2D>().enabled = false;
            }
            buttonTr[0].position = touchTr.position;
            fMagicEffTr.position = touchTr.position;
            GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(curScreen * 65 + 10, 5f, -30f), 2f)
                .OnComplete( NextScreen);
        }
    }

    /// <summary>
    /// Locks the fairy, frees goblin movement, hides the borders and arms arrival polling.
    /// FairyPrepareMoveToNext then frames the fairy, and FairyMoveToNext switches to fairy_next.
    /// </summary>
    private void NextScreen() {
        Debug.Log("Next Screen");

        FairyManager._instance.canPlay = false;
        FairyManager._instance.canMove = false;
        FairyManager._instance.isUsingMagic = false;
        FairyManager._instance.isMovingToNext = false;

        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = true;
        GoblinManager._instance.isUsingMagic = false;

        goblinReachNext = false;

        bordersTr.gameObject.SetActive(false);
        hasCameraBorder = false;

        canCheckReachDestination = true;

        FairyPrepareMoveToNext();
    }
    /// <summary>
    /// Refreshes the borders and fairy range, then moves the camera to the fairy and zooms to FOV
    /// 45. The zoom's OnComplete, not the move's, calls FairyMoveToNext; both tweens last 2 s after
    /// a 1 s delay.
    /// </summary>
    private void FairyPrepareMoveToNext() {
        GetScreenBorders();
        FairyManager._instance.setMoveRange();
        Vector3 pos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);
        GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 2f).SetDelay(1f)
            .OnComplete(FairyMoveToNext);
    }
    /// <summary>
    /// The range is widened by 200 on each side after the setMoveRange call in
    /// FairyPrepareMoveToNext. The fairy_next branch then pulls the left edge forward as the fairy
    /// advances.
    /// </summary>
    private void FairyMoveToNext() {
        curPhase = GAMEPhase.fairy_next;
        canCameraFollow = true;

        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        FairyManager._instance.isMovingToNext = false;
        FairyManager._instance.FallingDown();
        // MoveRangeWidth
        FairyManager._instance.fairyMoveRange[0].x -= 200f;
        FairyManager._instance.fairyMoveRange[1].x += 200f;

        canCheckReachDestination = true;
    }
    /// <summary>
    /// Called after the fairy reaches the next screen. It sends the goblin to 65 × curScreen − 5
    /// (125 when curScreen is 2) under script control with its range widened, and the next branch
    /// of UpdateData_01 waits for it.
    /// </summary>
    private void GoblinMoveToNext() {
        canCheckReachDestination = true;

        curPhase = GAMEPhase.next;
        hasCameraBorder = false;
        canCameraFollow = true;

        // MoveRangeWidth
        GoblinManager._instance.goblinMoveRange[0].x -= 200f;
        GoblinManager._instance.goblinMoveRange[1].x += 200f;

        GoblinManager._instance.SetDestination(new Vector3(65 * curScreen - 5, GoblinManager._instance.goblinMoveRange[0].y,0f));

        FairyManager._instance.canPlay = false;

        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.isInControl = true;
        GoblinManager._instance.isMovingToNext = true;
    }
    /// <summary>
    /// Endless wander. Below x 190 a firefly goes right, above 220 it goes left, and in between a
    /// coin flip decides. The step is an integer from 5 to 9, because Random.Range on ints excludes
    /// the maximum. The duration is half the distance, so a 6-unit step takes 3 s after a 1–2 s
    /// delay, and OnComplete schedules the next step.
    /// </summary>
    private void FireflyMoveX(Transform _tr) {
        float targetValue = 0f;
        if(_tr.position.x < 190f) {
            targetValue = _tr.position.x + UnityEngine.Random.Range(5,10);
        } else if (_tr.position.x > 220f) {
            targetValue = _tr.position.x - UnityEngine.Random.Range(5,10);
        } else {
            // Random.Range(0, 2) yields 0 or 1, and a 0 sends the firefly right.
            if(UnityEngine.Random.Range(0,2) < 1) {
                targetValue = _tr.position.x + UnityEngine.Random.Range(5, 10);
            } else {
                targetValue = _tr.position.x - UnityEngine.Random.Range(5,10);
            }
        } 

        if (targetValue < _tr.transform.position.x - 1f) {
            _tr.DORotate(new Vector3(0f, 180f, 0f), 0.5f);
        } else if(targetValue > _tr.transform.position.x + 1f) {
            _tr.DORotate(new Vector3(0f, 0f, 0f), 0.5f);
        }

        float durTime = Mathf.Abs(_tr.position.x - targetValue) * 0.5f;
        _tr.DOMoveX(targetValue, durTime).SetDelay(UnityEngine.Random.Range(1f, 2f)).OnComplete(() => FireflyMoveX(_tr));

    }
    /// <summary>
    /// Infinite yoyo between the current y and 0.5 to 1 units higher, one second per leg, after a
    /// 0–2 s start delay.
    /// </summary>
    private void FireflyMoveY(Transform _tr) {
        _tr.DOMoveY(_tr.transform.position.y + UnityEngine.Random.Range(0.5f,1f),1f)
            .SetDelay(UnityEngine.Random.Range(0f,2f))
            .SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// Builds the next screen's limits. The borders move to x = 65 × curScreen, both ranges are
    /// refreshed, and curScreen increments at the end; with curScreen 1 the borders go to 65 and
    /// curScreen becomes 2. In the fairy_leaf case the fairy gets control through ControlFairy
    /// after a 12 s delay and 2 s zoom. Otherwise both characters are released with borders on and
    /// the queued Enter method runs.
    /// </summary>
    private void SetMovementBorder() {
        Debug.Log("SetmovementBorders");
        bordersTr.position = new Vector3(65 * curScreen, 0f, 0f);
        GetScreenBorders();
        FairyManager._instance.setMoveRange();
        GoblinManager._instance.setMoveRange();
        if (nextPhase == GAMEPhase.fairy_leaf) {
            canCheckReachDestination = false;
            curPhase = GAMEPhase.fairy_wait;
            canCameraFollow = true;
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[1]);
            FairyManager._instance.FallingDown();
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 2f)
                .SetDelay(12f).OnComplete(ControlFairy);
            // 하늘을 보던 Goblin 곧바로 뒤 돌아보게하기
            GoblinManager._instance.isInControl = false;
            GoblinManager._instance.faceDir = -1f;
            GoblinManager._instance.modelTr.DORotate(new Vector3(0f, -90f, 0f), 0.5f);
        } else {
            canCheckReachDestination = false;
            FairyManager._instance.setMoveRange();
            FairyManager._instance.FallingDown();
            GoblinManager._instance.setMoveRange();

            CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);

            bordersTr.gameObject.SetActive(true);
            hasCameraBorder = true;
            FairyManager._instance.canPlay = true;
            FairyManager._instance.canMove = true;
            FairyManager._instance.isMovingToNext = false;

            GoblinManager._instance.canPlay = true;
            GoblinManager._instance.canMove = true;
            GoblinManager._instance.isMovingToNext = false;

            // The Enter methods below lock the characters again as their phase needs.
            if (nextPhase == GAMEPhase.fairy_light) {
                EnterFairyLightPhase();
            } else if (nextPhase == GAMEPhase.fairy_bloom) {
                EnterFairyBloomPhase();
            } else if (nextPhase == GAMEPhase.default_firefly) {
                EnterDefaultFireflyPhase();
            }
        }
        curScreen += 1;
    }
    /// <summary>
    /// Copies the Left, Right, Bottom and Top marker positions into indexes 0 to 3 of both
    /// managers' screenBorders. The markers are looked up under the root's Borders object on every
    /// call.
    /// </summary>
    private void GetScreenBorders() {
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
    /// Stops follow and moves the camera to the goblin. For goblin_autobloom, ControlGoblin hangs
    /// on the move because EnterGoblinAutoBloomPhase already runs an FOV 60 tween. Otherwise a FOV
    /// 45 zoom of the same timing carries the callback.
    /// </summary>
    private void CameraPrepareFollowGoblin() {
        Debug.Log("Follow Goblin");
        canCameraFollow = false;


        Vector3 pos = CameraMovement._instance.GetSubPos(GoblinManager._instance.thisTransform);
        if (nextPhase == GAMEPhase.goblin_autobloom) {
            GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f).OnComplete(ControlGoblin);
        } else {
            GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f);
            GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 2f).SetDelay(1f)
            .OnComplete(ControlGoblin);
        }

    }
    /// <summary>
    /// Stops follow, moves the camera to the fairy and zooms to FOV 45. The zoom's completion hands
    /// control over in ControlFairy.
    /// </summary>
    private void CameraPrepareFollowFairy() {
        Debug.Log("Follow Fairy");
        canCameraFollow = false;

        Vector3 pos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);
        GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45f, 2f).SetDelay(1f)
            .OnComplete(ControlFairy);
    }
    /// <summary>
    /// Handoff to the fairy. Camera follow and the sound focus move to it, a goblin caught mid-jump
    /// has its jump tweens stopped, its animation integer set to 1 and jump checks turned off, and
    /// curPhase takes nextPhase. Borders and the fairy's range are refreshed before the camera
    /// reset.
    /// </summary>
    private void ControlFairy() {
        canCameraFollow = true;

        SoundsManager._instance.followTr = FairyManager._instance.transform;

        if (GoblinManager._instance.isJumping) {
            GoblinManager._instance.StopAllJumpTween();
            
            GoblinManager._instance.goblinAnim.SetInteger("Animation", 1);
            GoblinManager._instance.canCheckJump = false;
        }

        Debug.Log("Control Fairy");
        FairyManager._instance.canPlay = true;
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown();
        curPhase = nextPhase;
        FairyManager._instance.isMovingToNext = false;
        GetScreenBorders();
        FairyManager._instance.setMoveRange();
        CameraMovement._instance.ResetData_01(GameSceneManager._instance.mainCameraTr);
    }
    /// <summary>
    /// Handoff to the goblin. For goblin_magic, canMove is not set here and stays false from
    /// EnterGoblinMagicPhase; in every other case the goblin may move. curPhase then takes
    /// nextPhase, and the borders, range and camera are refreshed.
    /// </summary>
    private void ControlGoblin() {
        canCameraFollow = true;
        SoundsManager._instance.followTr = GoblinManager._instance.transform;
        GoblinManager._instance.canCheckJump = true;
        Debug.Log("Control Goblin");
        GoblinManager._instance.canPlay = true;
        if(nextPhase != GAMEPhase.goblin_magic) {
            GoblinManager._instance.canMove = true;
        }
        curPhase = nextPhase;
        GoblinManager._instance.isMovingToNext = false;
        GetScreenBorders();
        GoblinManager._instance.setMoveRange();
        CameraMovement._instance.ResetData_02(GameSceneManager._instance.mainCameraTr);
    }
    #endregion
    #region Click
    /// <summary>
    /// Dispatches by the clicked object's name, and other names are ignored. A Firefly click stores
    /// the object in touchTr first because ClickOnFireflyButton reads touchTr; the light and bloom
    /// handlers use the touchTr saved by the trigger.
    /// </summary>
    public override void ClickOnButton(Transform _tr) {
        if(_tr.name == "LightButton") {
            ClickOnLightButton(_tr);
        } else if(_tr.name == "BloomButton") {
            ClickOnBloomButton();
        } else if(_tr.name == "MagicButton") {
            ClickOnMagicButton();
        } else if(_tr.name == "Firefly") {
            touchTr = _tr;
            ClickOnFireflyButton();
        }
    }
    /// <summary>
    /// Acts only in fairy_light and uses touchTr rather than _tr. It counts the light, plays the
    /// spell at the light, turns the fairy toward the light when more than 1 unit away, and
    /// disables the button. After a 3 s delay and 1 s fade, FinishClickingLightButton decides
    /// whether the phase is done.
    /// </summary>
    public void ClickOnLightButton(Transform _tr) {
        if (curPhase == GAMEPhase.fairy_light) {
            curLighting += 1;
            FairyManager._instance.isUsingMagic = true;

            fMagicEffTr.GetComponent<ParticleSystem>().Play();
            fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);
            if (FairyManager._instance.transform.position.x < touchTr.position.x - 1f) {
                FairyManager._instance.modelTr.DORotate(new Vector3(0f, 90f, 0f), 0.5f);
            } else if (FairyManager._instance.transform.position.x > touchTr.position.x + 1f) {
                FairyManager._instance.modelTr.DORotate(new Vector3(0f, -90f, 0f), 0.5f);
            }
            touchTr.GetComponent<ParticleSystem>().Stop();

            buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Stop();
            buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(0f, 1f).OnComplete(FinishClickingLightButton).SetDelay(3f);
            buttonTr[0].GetComponent<CircleCollider2D>().enabled = false;

            SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
            SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[0]);
        }
    }
    /// <summary>
    /// Counting relies on colliders: ActiveFireflies enables them, and each click disables the
    /// clicked one, so a firefly cannot count twice unless it is re-enabled. The click that makes
    /// curActive equal maxActive starts the run; earlier clicks play an extra sound.
    /// </summary>
    public void ClickOnFireflyButton() {
        curActive += 1;
        FairyManager._instance.isUsingMagic = true;
        touchTr.GetComponent<CircleCollider2D>().enabled = false;
        touchTr.GetChild(0).GetComponent<ParticleSystem>().Play();

        fMagicEffTr.GetComponent<ParticleSystem>().Play();
        fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);

        SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[UnityEngine.Random.Range(0, 2)]);

        FairyManager._instance.canPlay = true;
        touchTr.GetChild(0).GetComponent<ParticleSystem>().Play();
        if (curActive == maxActive) {
            EnterFairyRunPhase();
        } else {
            SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
        }
    }
     /// <summary>
     /// Both branches work on touchTr from the trigger. In fairy_bloom the click counts toward
     /// maxBlooming, starts the flower through flowerBloom.ActiveFlower, and leaves the phase
     /// decision to FinishClickingBloomButton once isDone is set.
     /// </summary>
     public void ClickOnBloomButton() {
        if (curPhase == GAMEPhase.fairy_bloom) {
            curBlooming += 1;
            FairyManager._instance.isUsingMagic = true;

            fMagicEffTr.GetComponent<ParticleSystem>().Play();
            fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);
            if (FairyManager._instance.transform.position.x < touchTr.position.x - 1f) {
                FairyManager._instance.modelTr.DORotate(new Vector3(0f, 90f, 0f), 0.5f);
            } else if (FairyManager._instance.transform.position.x > touchTr.position.x + 1f) {
                FairyManager._instance.modelTr.DORotate(new Vector3(0f, -90f, 0f), 0.5f);
            }

            transform.Find("BloomEffect").GetComponent<ParticleSystem>().Play();
            transform.Find("BloomEffect").position = new Vector3(touchTr.position.x - 2f, touchTr.position.y, 0f);

            buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Stop();
            buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(0f, 1f).SetDelay(3f);
            buttonTr[1].GetComponent<CircleCollider2D>().enabled = false;
            flowerBloom.ActiveFlower(touchTr);

            SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
            SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[1]);
            FairyManager._instance.modelTr.DORotate(new Vector3(0f, 90f, 0f), 0.5f).OnComplete(FairyManager._instance.FallingDown);
        } else if(curPhase == GAMEPhase.goblin_bloom) {
            // In goblin_bloom the spell lands 5 units ahead and 2 below; a goblin at x 150 with
            // faceDir −1 puts it at x 145. After a 3 s delay and 1 s fade, AntiBloom(true) runs.
            curAntiBlooming += 1;
            GoblinManager._instance.isUsingMagic = true;

            gMagicEffTr.GetComponent<ParticleSystem>().Play();
            gMagicEffTr.position = new Vector3(GoblinManager._instance.transform.position.x + GoblinManager._instance.faceDir * 5f,
                GoblinManager._instance.transform.position.y - 2f, 0f);

            buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Stop();
            buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(0f, 1f).SetDelay(3f).OnComplete(() => AntiBloom(true));
            buttonTr[1].GetComponent<CircleCollider2D>().enabled = false;

            touchTr.GetComponent<CircleCollider2D>().enabled = false;            
            SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
        }
    }
    /// <summary>
    /// Stops the goblin, disables the button and places the spell 5 units ahead along faceDir and 2
    /// units below; a goblin at x 20 facing +1 gives x 25. After a 3 s delay and 1 s fade,
    /// FinishClickingMagicButton continues the chain.
    /// </summary>
    public void ClickOnMagicButton() {
        GoblinManager._instance.isUsingMagic = true;
        GoblinManager._instance.ForceToStop();

        buttonTr[2].GetComponent<SpriteRenderer>().material.DOFade(0f, 1f).OnComplete(FinishClickingMagicButton).SetDelay(3f);
        buttonTr[2].GetComponent<CircleCollider2D>().enabled = false;

        gMagicEffTr.GetComponent<ParticleSystem>().Play();
        gMagicEffTr.position = new Vector3(GoblinManager._instance.transform.position.x + GoblinManager._instance.faceDir * 5f,
                GoblinManager._instance.transform.position.y - 2f, 0f);

        goblinCollectTr.GetComponent<ParticleSystem>().Stop();
        
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX,SoundsManager._instance.actionSFXClips[1]);
        SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[3]);
    }
    /// <summary>
    /// LightingOnForest runs at once while curPhase is still goblin_magic, so the coloured lights
    /// and particles start straight away. The directional light brightens over 4 s after 3 s, and
    /// its completion in FinishLightingOnForest moves the level on to the next screen.
    /// </summary>
    public void FinishClickingMagicButton() {
        if (!GoblinManager._instance.isOnGround ){
            Debug.Log("After Using Magic, StraightFall");
        }
        GoblinManager._instance.canPlay = false;
        GoblinManager._instance.canMove = false;
        canCameraFollow = false;
        // Decision Done
        if (goblinCollectTr.GetComponent<ParticleSystem>().isPlaying) {
            goblinCollectTr.GetComponent<ParticleSystem>().Stop();
        }
        SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[3]);
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4f)
            .SetDelay(3f).OnComplete(FinishLightingOnForest);
        LightingOnForest();
        buttonTr[2].gameObject.SetActive(false);
    }
    /// <summary>
    /// With every light counted (for example 4 of 4), the fairy is frozen and the zoom-out sequence
    /// starts; otherwise the fairy may move again and falls. Either way the button is hidden, which
    /// lets the next light trigger show it.
    /// </summary>
    private void FinishClickingLightButton() {
        if (curPhase == GAMEPhase.fairy_light) {
            if (curLighting == maxLighting) {
                canCameraFollow = false;
                FairyManager._instance.canMove = false;
                CameraZoomOutForLightingForest();
            } else {
                FairyManager._instance.canMove = true;
                FairyManager._instance.FallingDown();
            }
            buttonTr[0].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Driven by flowerBloom.isDone rather than a tween. At curBlooming == maxBlooming (2) the
    /// fairy is sent 6 units up and the goblin takes over; otherwise the fairy falls back down.
    /// Hiding buttonTr[1] reopens the bloom trigger.
    /// </summary>
    private void FinishClickingBloomButton() {
        FairyManager._instance.canMove = true;

        if (curBlooming == maxBlooming) {

            FairyManager._instance.SetDestination(new Vector3(FairyManager._instance.transform.position.x
                , FairyManager._instance.transform.position.y + 6f
                , 0f));
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[5]);
            EnterGoblinAutoBloomPhase();
        } else {
            FairyManager._instance.FallingDown();
        }
        buttonTr[1].gameObject.SetActive(false);
    }

    #endregion
    #region Forest
    /// <summary>
    /// Acts only in goblin_magic or fairy_light. Both start the coloured lights (type 0) and
    /// ambient particles, and fairy_light also locks the fairy and plays story voice 4.
    /// </summary>
    private void LightingOnForest() {
        if (curPhase == GAMEPhase.goblin_magic) {
            GoblinManager._instance.canPlay = false;
            GoblinManager._instance.ForceToStop();
            ColorfulLights(0);

            Transform particles = transform.Find("Screen_0").Find("Particles");
            foreach (Transform particle in particles) {
                particle.GetComponent<ParticleSystem>().Play();
            }
        } else if (curPhase == GAMEPhase.fairy_light) {
            FairyManager._instance.canPlay = false;
            FairyManager._instance.canMove = false;
            FairyManager._instance.ForceToStop();
            ColorfulLights(0);
            SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[4]);

            Transform particles = transform.Find("Screen_0").Find("Particles");
            foreach (Transform particle in particles) {
                particle.GetComponent<ParticleSystem>().Play();
            }
        }
    }
    private void LightingOffForest() {
        ColorfulLights(1);

        Transform particles = transform.Find("Screen_0").Find("Particles");
        foreach (Transform particle in particles) {
            particle.GetComponent<ParticleSystem>().Stop();
        }
    }
    /// <summary>
    /// Runs when the post-spell brightening ends and takes the fairy_light route through
    /// EnterNextScreenPhase.
    /// </summary>
    private void FinishLightingOnForest() {
        EnterNextScreenPhase(GAMEPhase.fairy_light);
        curSpawnTimer = 4f;
    }
    #endregion
    #region Leaves
    /// <summary>
    /// Only the first child under Leaves is tested. When the fairy is within 6 units, no dodge is
    /// running and fewer than maxCatchNum dodges have happened, the leaf jumps away. After 3 dodges
    /// the condition fails, and the fairy can touch a leaf to trigger the fairy_leaf branch of
    /// CheckTriggerEnter2D.
    /// </summary>
    private void FairyCatchLeaves() {
        if (curScreenLeavesTr.childCount > 0) {
            float dist = Vector3.Distance(FairyManager._instance.thisTransform.position, curScreenLeavesTr.GetChild(0).position);

            if (dist < 6f
                && !DOTween.IsTweening("EscapeMoveX")
                && curCatchNum < maxCatchNum) {
                // Killing by id stops every tween tagged MoveX, which is the sway of all leaves
                // and not only this one. The dodge then runs under EscapeMoveX, which blocks
                // further dodges until it ends.
                if (DOTween.IsTweening("MoveX")) {
                    DOTween.Kill("MoveX");
                }
                FairyManager._instance.ForceToStop();
                Transform tr = curScreenLeavesTr.GetChild(0);
                float target_pos_x = 0f;
                // The leaf moves 3 units away from the fairy's side over 2 s, then NewMoveX drifts
                // it 1 or 2 units further over 10 s. With the fairy at 40 and the leaf at 38, the
                // leaf goes to 35 and then to 34 or 33.
                if (FairyManager._instance.thisTransform.position.x > curScreenLeavesTr.GetChild(0).position.x) {
                    target_pos_x = curScreenLeavesTr.GetChild(0).position.x - 3f;
                    curScreenLeavesTr.GetChild(0).DOMoveX(target_pos_x, 2f)
                        .OnComplete(() => NewMoveX(tr, target_pos_x - UnityEngine.Random.Range(1, 3)))
                        .SetEase(Ease.OutExpo).SetId("EscapeMoveX");

                } else {
                    target_pos_x = curScreenLeavesTr.GetChild(0).position.x + 3f;
                    curScreenLeavesTr.GetChild(0).DOMoveX(target_pos_x, 2f)
                        .OnComplete(() => NewMoveX(tr, target_pos_x + UnityEngine.Random.Range(1, 3)))
                        .SetEase(Ease.OutExpo).SetId("EscapeMoveX");
                }
                curCatchNum += 1;
                SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
                Debug.Log("Leaf Runs Away " + curCatchNum);
            }
        }
    }
    #endregion
    #region Lights
    /// <summary>
    /// Type 0 shows the ColorfulLights container and tweens child i to
    /// colorfulLightsConfig.lightColor[i], so that array needs an entry for every child. Type 1
    /// fades all lights to 0, and other values do nothing.
    /// </summary>
    private void ColorfulLights(int _type) {
        if (_type == 0) {
            Transform colorfulLights = transform.Find("Screen_0").Find("ColorfulLights");
            int amount = colorfulLights.childCount;
            colorfulLights.gameObject.SetActive(true);
            for (int i = 0; i < amount; i++) {
                colorfulLights.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3f).SetDelay(1f);
            }
        } else if (_type == 1) {
            Transform colorfulLights = transform.Find("Screen_0").Find("ColorfulLights");
            int amount = colorfulLights.childCount;
            for (int i = 0; i < amount; i++) {
                colorfulLights.GetChild(i).GetComponent<Light>().DOIntensity(0f, 3f).SetDelay(1f);
            }
        }
    }
    #endregion
    #region Leaves
    /// <summary>
    /// Adds frame time each call and spawns when the total exceeds spawnTime × _amplifier. The leaf
    /// appears at a random x between 15 and the goblin's right range edge − 10, at 5 units above
    /// that edge's y, with z −2.
    /// </summary>
    private void CreateLeaves(float _amplifier) {
        curSpawnTimer += Time.deltaTime;
        if (curSpawnTimer > spawnTime * _amplifier) {
            GameObject new_go = GetLeaveObject();
            if (new_go != null) {
                new_go.transform.parent = curScreenLeavesTr;
                new_go.transform.position = new Vector3(UnityEngine.Random.Range(15f, GoblinManager._instance.goblinMoveRange[1].x - 10f),
                    GoblinManager._instance.goblinMoveRange[1].y + 5f, -2f);

                new_go.SetActive(true);

                // moveTime is an integer from 5 to 9. With 7 the leaf sways between x and x − 7 in
                // 5.6 s legs (7 × 0.8) while it falls over 30 s.
                float moveTime = UnityEngine.Random.Range(5, 10);
                Vector3 targetPos = new Vector3(new_go.transform.position.x - moveTime, GoblinManager._instance.goblinMoveRange[0].y, -2f);



                new_go.transform.DOMoveX(targetPos.x, moveTime * 0.8f).SetLoops(-1, LoopType.Yoyo).SetId("MoveX");

                // The fall ends in FadeOutLeave, so a leaf nobody touches still returns to the
                // pool.
                new_go.transform.DOMoveY(targetPos.y, 30f).SetEase(Ease.OutCirc).OnComplete(() => FadeOutLeave(new_go));
                new_go.transform.DORotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)), 3f).SetLoops(-1, LoopType.Incremental);

                new_go.transform.DOPlay();
                new_go.GetComponent<SpriteRenderer>().material.DOFade(1f, 0.2f);
                // Leaves are catchable only in the two leaf phases; in other phases they fall
                // without a collider.
                if (curPhase == GAMEPhase.goblin_leaf || curPhase == GAMEPhase.fairy_leaf) {
                    new_go.GetComponent<CircleCollider2D>().enabled = true;
                } else {
                    new_go.GetComponent<CircleCollider2D>().enabled = false;
                }
            }
            // The timer resets even when the pool is empty, so an empty pool delays the next
            // attempt by a full interval.
            curSpawnTimer = 0;
        }
    }
     /// <summary>
     /// Second stage of a dodge. It is tagged MoveX so a later dodge can kill it, and it gives the
     /// fairy its movement back.
     /// </summary>
     private void NewMoveX(Transform _tr, float _x) {
        _tr.DOMoveX(_x, 10f).SetId("MoveX");
        FairyManager._instance.canMove = true;
        FairyManager._instance.FallingDown();
    }
    /// <summary>
    /// With _nextscreen true, only the first goblin bloom (curAntiBlooming 1) acts: it zooms out,
    /// plays story voice 6 and takes the default_firefly route to the next screen.
    /// </summary>
    private void AntiBloom(bool _nextscreen) {
        if (_nextscreen) {
            if (curAntiBlooming == 1) {
                canCameraFollow = false;
                GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 0.5f).SetDelay(1f);
                SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[6]);
                EnterNextScreenPhase(GAMEPhase.default_firefly);
            }
        } else {
            GoblinManager._instance.SetDestination(GoblinManager._instance.moveTarget);
        }
    }
     /// <summary>
     /// Returns the pool's first child without detaching it. A leaf leaves the pool only when the
     /// caller reparents it, so two calls without reparenting return the same leaf. Returns null
     /// when the pool is empty.
     /// </summary>
     private GameObject GetLeaveObject() {
        if (leavePoolTr.childCount > 0) {
            return leavePoolTr.GetChild(0).gameObject;
        }
        return null;
    }
     /// <summary>
     /// DOKill on the transform stops movement, rotation and the pending fall callback. The fade
     /// starts after the kill and targets the material, so it runs, and after 1 s PutLeaveToPool
     /// parks the leaf.
     /// </summary>
     private void FadeOutLeave(GameObject _go) {
        _go.transform.DOKill();
        _go.GetComponent<SpriteRenderer>().material.DOFade(0f, 1f)
            .OnComplete(() => PutLeaveToPool(_go));
    }
     /// <summary>
     /// Deactivating the leaf and reparenting it under the pool makes it available to
     /// GetLeaveObject again. CreateLeaves fades a reused leaf back in.
     /// </summary>
     private void PutLeaveToPool(GameObject _go) {
        _go.SetActive(false);
        _go.transform.parent = leavePoolTr;
    }
    /// <summary>
    /// Used as the fade-in OnComplete, so a button can be clicked only once it is fully shown.
    /// </summary>
    private void ActiveButton(Transform _tr) {
        _tr.GetComponent<CircleCollider2D>().enabled = true;
    }

    #endregion
    #region Camera
    /// <summary>
    /// Runs two 4 s tweens in parallel. The move ends in CameraMoveToFlowerScreen and the zoom ends
    /// in LightingOnForest, with curPhase still fairy_light. The camera x is (curScreen − 1) × 100
    /// − 20, which is 80 when curScreen is 2, and the flower marks are switched on here.
    /// </summary>
    private void CameraZoomOutForLightingForest() {
        GameSceneManager._instance.mainCameraTr.DOMove(new Vector3((curScreen - 1) * 100 - 20, 5f, -30f), 4f)
            .OnComplete(CameraMoveToFlowerScreen);
        GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60f, 4f)
            .OnComplete(LightingOnForest);
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4f).SetDelay(3f);
        flowerMarkTr.gameObject.SetActive(true);

    }
    /// <summary>
    /// After a 4 s hold the camera moves in 1 s to 65 × curScreen + 30 (160 when curScreen is 2)
    /// while the light darkens, and arrival calls LightingOnFlowerScreen.
    /// </summary>
    private void CameraMoveToFlowerScreen() {
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 1).SetDelay(4f);
        GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(curScreen * 65 + 30, 5f, -30f), 1f)
            .OnComplete(LightingOnFlowerScreen).SetDelay(4f);
    }
    /// <summary>
    /// Enables plants and places marks for every flower mark except the last, which
    /// EnterGoblinAutoBloomPhase uses with index 2 later. The level then waits in fairy_wait until
    /// the light has brightened, and only then takes the fairy_bloom route.
    /// </summary>
    private void LightingOnFlowerScreen() {
        Transform light_tr = transform.Find("Screen_0").Find("ColorfulLights");
        int amount = light_tr.childCount;

        // Flower Mark On
        for(int i = 0; i < flowerMarkTr.childCount - 1; i++) {
            bloomingTr.GetChild(i).GetComponent<CircleCollider2D>().enabled = true;

            flowerMarkTr.GetChild(i).position = bloomingTr.GetChild(i).position - new Vector3(2f, 0f, 0f);
            flowerMarkTr.GetChild(i).GetComponent<ParticleSystem>().Play();
        }

        curPhase = GAMEPhase.fairy_wait;
        GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 2f).SetDelay(3f).OnComplete(() => EnterNextScreenPhase(GAMEPhase.fairy_bloom));
    }
    private void CameraPrepareForNextScreen() {
        Debug.Log("CameraPrepareForNextScreen");
        Vector3 pos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);
        GameSceneManager._instance.mainCameraTr.DOMove(pos, 2f).SetDelay(1f).OnComplete(NextScreen);
    }
    #endregion
    #endregion
}
