/*
 * Runs a scripted two-character forest sequence: a camera tour over three maps, a fairy segment,
 * then a goblin segment, all driven by the GAMEPhase pair curPhase/nextPhase. Each frame
 * UpdateData_01 picks work from curPhase. While either character can play it runs the interactive
 * phase; otherwise it runs one-frame entry phases and the wait phases that watch for the character
 * reaching a scripted destination. A transition sets a wait phase and a nextPhase, then sends the
 * character walking. On arrival, SetMovementBorder prepares the target phase, and ControlFairy,
 * ControlGoblin or InactiveBlackMask copy nextPhase into curPhase. Trigger hits and button clicks
 * advance per-phase counters, and the lights, bubbles and leaves that spawn are reused from child
 * pools under the current map.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Entry points are the overrides InitData, ResetData, UpdateData_01, UpdateData_03,
/// CheckTriggerEnter2D and ClickOnButton. Everything else is reached from them or from tween
/// OnComplete callbacks, so most state changes happen seconds after the call that schedules them.
/// touchTr, buttonTr, canCameraFollow and hasCameraBorder come from the base class and are shared
/// by every phase.
/// </summary>
public class Level1Controller : LevelManager
{
    /// <summary>
    /// Entry phases such as fairy_level2 or goblin_level4 last one frame: the idle branch of
    /// UpdateData_01 calls the matching Level*Show* method, which replaces curPhase with a wait
    /// phase at once. Play phases such as fairy_move or goblin_run are handled in the interactive
    /// branch.
    /// </summary>
    public enum GAMEPhase {
        fairy_level2,
        fairy_move,
        fairy_light,
        fairy_bloom,
        fairy_level4,
        fairy_run,
        fairy_level6,
        fairy_bridge,
        fairy_bubble,

        goblin_level2,
        goblin_leaf,
        goblin_magic,
        goblin_level4,
        goblin_run,
        goblin_level6,
        goblin_bridge,
        goblin_firefly,

        /// <summary>
        /// Neutral phase with no case in either branch of UpdateData_01; ResetData,
        /// EnterLevel2Scene and the last bubble click park the sequence here.
        /// </summary>
        next,
        /// <summary>
        /// While curPhase is a wait phase and canCheckReachDestination is set, reaching moveTarget
        /// calls SetMovementBorder, which then branches on nextPhase.
        /// </summary>
        fairy_wait,
        goblin_wait
    }

	// Transform
	public Transform mapTr;
	/// <summary>
	/// Borders object of the current map. Its Left, Right, Bottom and Top children are copied into
	/// both characters' screenBorders only when GetScreenBorders runs.
	/// </summary>
	public Transform bordersTr;
	/// <summary>
	/// Holds the Text, BGBox and Effect children used by UpdateText, FadeInGuide and FadeOutGuide.
	/// </summary>
	public Transform guideTr;

	// Int
	public int maxMap;
	/// <summary>
	/// Passed to flowerBloom.ResetData; InitData sets it to 4.
	/// </summary>
	public int maxScreen;
	// Color
	public Color32[] cameraColor;

	/// <summary>
	/// Read every frame by UpdateData_01, CheckTriggerEnter2D and several helpers; changing it
	/// outside the transition methods skips their setup.
	/// </summary>
	public GAMEPhase curPhase;
	/// <summary>
	/// The phase a pending transition will commit. SetMovementBorder, FadeOutBlackMask,
	/// TurnOnForestLights and FinishClickingMagicButton branch on it before curPhase catches up.
	/// </summary>
	public GAMEPhase nextPhase;

	// For Check
	private bool hasPressedKey;
	/// <summary>
	/// Directional light colours that the intro and lighting steps tween between.
	/// </summary>
	private Color32 brightForest;
	private Color32 darkForest;
	private ColorfulLightsConfig colorfulLightsConfig;
	/// <summary>
	/// Arms the one-shot arrival check; SetMovementBorder clears it so each arrival is handled
	/// once.
	/// </summary>
	private bool canCheckReachDestination;
	/// <summary>
	/// False after ResetData so the next UpdateData_01 starts the intro exactly once.
	/// </summary>
	private bool gameBegin;

	// For Fairy
	// Transform
	private Transform lightingTr;
	private Transform bloomingTr;
	// Vector3
	private Vector3 prePos;
	// Float
	private float movingDistance;
	// Int
	private int catchLight;
	// Transform
	private Transform screenTr_0;
	private Transform screenTr_1;

	// For Goblin
	// Float
	private float rollSpeed;
	// Int
	private int maxLeaves;
	private int curLeaves;
	// Transform
	private Transform goblinCollectTr;
	/// <summary>
	/// Idle leaves wait here, inactive, as children; an active leaf is reparented under
	/// curScreenLeavesTr and comes back in PutLeaveToPool.
	/// </summary>
	private Transform leavePoolTr;
	private Transform curScreenLeavesTr;
	// Int
	private int leaveAmount;
	// Float
	private float spawnTime;
	/// <summary>
	/// Seconds since the last spawn. It and spawnTime are shared by all four Create methods, and
	/// each phase setup resets them.
	/// </summary>
	private float curSpawnTimer;

	// For Level 3
	// Transform
	private Transform lightsPoolTr;
	private Transform curScreenLightsTr;
	// Int
	private int lightsAmount;

    // For Level 5
	// Transform
	private Transform bubblesPoolTr;
	private Transform curScreenBubblesTr;
	// Int
	private int bubblesAmount;
	private int curBubble;

	// For Level 7
	// Transform
	private Transform fireflyTr;
	private int curActive;
	/// <summary>
	/// curActive counts fireflies clicked; the third click, with maxActive set to 3 in InitData,
	/// clears the level.
	/// </summary>
	private int maxActive;

    // For Flower
    private FlowerBloom flowerBloom;

	// For Mark
	// Transform
	private Transform flowerMarkTr;
	// Transform
	private Transform fMagicEffTr;
	private Transform gMagicEffTr;

	/// <summary>
	/// Must run before ResetData, which uses guideTr, flowerBloom and colorfulLightsConfig assigned
	/// here.
	/// </summary>
	public override void InitData() {
		// Camera
		FairyManager._instance.activeCamera = Camera.main;
		GoblinManager._instance.activeCamera = Camera.main;
		ActiveCamera(GameSceneManager._instance.mainCameraTr);

		// Component
		colorfulLightsConfig = GetComponent<ColorfulLightsConfig>();
		flowerBloom = transform.Find("Map_0").GetComponent<FlowerBloom>();

		// Int
		maxMap = 3;
		maxScreen = 4;
		maxActive = 3;
		// Transform
		guideTr = transform.Find("Guide");
		fMagicEffTr = transform.Find("FMagicEffect");
		gMagicEffTr = transform.Find("GMagicEffect");
		// Particle effect on the goblin, played on leaf pickups and stopped when the magic button
		// is used.
		goblinCollectTr = GoblinManager._instance.transform.Find("Goblin").Find("CollectEffect");
		// Vector3
		FairyManager._instance.startPos = new Vector3(-35, 10, 0);
		GoblinManager._instance.startPos = new Vector3(345, 0, 0);

		// Init Char
		FairyManager._instance.InitData();
		GoblinManager._instance.InitData();
        flowerBloom.InitData();

		// Transform
		flowerMarkTr = transform.Find("FlowerMark");

		// Color
		darkForest = new Color32(60, 50, 40, 255);
		brightForest = new Color32(120, 110, 70, 255);
		// SoundsManager
		SoundsManager._instance.InitData(FairyManager._instance.thisTransform);
		SoundsManager._instance.PlaySound(SoundsManager._instance.narratorVoice, SoundsManager._instance.narratorVoiceClips[0]);
		SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM, null, 0, 1, 5, 10);
		SoundsManager._instance.FadeInNatureSound();
	}

	/// <summary>
	/// Puts the sequence at its start point: curPhase next, both characters hidden and unable to
	/// play, camera at the intro position, and every light on Map_0 screens 0 to 2 fading out.
	/// </summary>
	public override void ResetData() {
		// Bool
		gameBegin = false;
		// Int
		curPhase = GAMEPhase.next;
		// For Check
		GoblinManager._instance.canPlay = false;
		FairyManager._instance.canPlay = false;
		canCameraFollow = false;
		hasCameraBorder = false;

		// Character
		BasicResetData();
		FairyManager._instance.ResetData();
		GoblinManager._instance.ResetData();

		// Camera
		CameraMovement._instance.ResetData_01(GameSceneManager._instance.mainCameraTr);
		// Same start position that EnterLevel2Scene sets again before panning.
		GameSceneManager._instance.mainCameraTr.position = new Vector3(0, 6, -30);
		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 5);
		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 40;

		// Change Map_01
		mapTr = transform.Find("Map_" + 0);
		// Border
		bordersTr = mapTr.Find("Borders");
		// Fairy Fly Trace
		fireflyTr = transform.Find("Map_" + 2).Find("Fireflies");
		fireflyTr.gameObject.SetActive(false);

		// Do Somethings
		FadeOutGuide();
		TurnOffForestLights(0);
		TurnOffForestLights(1);
		TurnOffForestLights(2);
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
        flowerBloom.ResetData(maxScreen);
		FairyManager._instance.gameObject.SetActive(false);
		GoblinManager._instance.gameObject.SetActive(false);

		// Loads Map_0's borders into both characters.
		GetScreenBorders();
		// The Skip canvas renders through the UI camera.
		transform.Find("Skip").GetComponent<Canvas>().worldCamera = GameSceneManager._instance.uiCamera.GetComponent<Camera>();
	}

	/// <summary>
	/// Per-frame driver. If either character can play, the interactive branch runs the current play
	/// phase. Otherwise the idle branch handles entry phases, waits for arrival, and runs both
	/// managers' UpdateData_02. Every frame then also checks for first-frame start, polls the
	/// flower bloom and runs UpdateData_03 on whichever characters are active.
	/// </summary>
	public override void UpdateData_01() {
		if(GoblinManager._instance.canPlay || FairyManager._instance.canPlay) {
			// Camera Control
			if(curPhase == GAMEPhase.fairy_move) {
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
				// movingDistance counts path length, not displacement. At 0.5 units per frame it
				// passes 15 on the 31st frame (15.5), and SetMovementBorder then sets up
				// fairy_light, which ControlFairy put in nextPhase. Clearing
				// canCheckReachDestination there stops the counting.
				if(canCheckReachDestination) {
					movingDistance += Vector3.Distance(FairyManager._instance.transform.position, prePos);
					prePos = FairyManager._instance.transform.position;
					if(movingDistance > 15)
					{
						SetMovementBorder();
					}
				}
				FairyManager._instance.UpdateData_01();
			} else if (curPhase == GAMEPhase.fairy_light) {
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
				FairyManager._instance.UpdateData_01();
			} else if (curPhase == GAMEPhase.fairy_bloom) {
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
				FairyManager._instance.UpdateData_01();
			} else if (curPhase == GAMEPhase.fairy_run) {
				// Until hasPressedKey flips, distance is counted instead of spawning. More than 5
				// units of fairy movement swaps the hint and starts CreateLights on later frames.
				if(hasPressedKey) {
					CreateLights();
				} else {
					movingDistance += Vector3.Distance(FairyManager._instance.transform.position, prePos);
					prePos = FairyManager._instance.transform.position;
					if(movingDistance > 5f)
					{
						hasPressedKey = true;
						// The old text fades out for 0.5 s before UpdateText swaps it and fades
						// the new text in.
						guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Catch Lights"));
					}
				}
				// Fairy Control
				FairyManager._instance.isInControl = true;
				FairyManager._instance.UpdateData_04();
			} else if (curPhase == GAMEPhase.fairy_bridge) {
				// Border Control
				if(bordersTr.position.x < FairyManager._instance.transform.position.x) {
					bordersTr.position = new Vector3(FairyManager._instance.transform.position.x, -200, 0);
				}
				// Fires once the fairy is within 50 units of x = 210, that is x between 160 and
				// 260. The phase change to fairy_wait keeps it from firing again. The camera then
				// widens to FOV 60 over 2 s before EnterFairyBubblePhase.
				if(Mathf.Abs(FairyManager._instance.transform.position.x - 210) < 50f) {
					curPhase = GAMEPhase.fairy_wait;
					FadeOutGuide();
					FairyManager._instance.ForceToStop();
					GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2).OnComplete(EnterFairyBubblePhase);
				}
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
				FairyManager._instance.UpdateData_01();
			} else if (curPhase == GAMEPhase.fairy_bubble) {
				CreateBubbles();
				FairyManager._instance.UpdateData_01();
			} else if (curPhase == GAMEPhase.goblin_leaf) {
				CreateLeaves();
				GoblinManager._instance.UpdateData_01();

				// Camera Control
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
			} else if (curPhase == GAMEPhase.goblin_run) {
				// Here hasPressedKey flips on the goblin's first jump, and from then on
				// CreateHoriLeaves spawns leaves.
				if(hasPressedKey) {
					CreateHoriLeaves();
				} else {
					movingDistance += Vector3.Distance(FairyManager._instance.transform.position, prePos);
					if(GoblinManager._instance.isJumping) {
						hasPressedKey = true;
						guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Catch Leaves"));
					}
				}
				GoblinManager._instance.UpdateData_04();
			} else if (curPhase == GAMEPhase.goblin_bridge) {
				// Border Control
				if(bordersTr.position.x > GoblinManager._instance.transform.position.x) {
					bordersTr.position = new Vector3(GoblinManager._instance.transform.position.x, -200, 0);
				}
				// Same 160 to 260 window as the fairy bridge; it hands over to
				// EnterGoblinFireflyPhase after the 2 s zoom-out.
				if(Mathf.Abs(GoblinManager._instance.transform.position.x - 210) < 50f) {
					curPhase = GAMEPhase.goblin_wait;
					GoblinManager._instance.ForceToStop();
					GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2).OnComplete(EnterGoblinFireflyPhase);
				}
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
				GoblinManager._instance.UpdateData_01();
			} else if (curPhase == GAMEPhase.goblin_firefly) {
				// Keeps the magic effect on touchTr, which ClickOnButton sets to the last Firefly
				// clicked.
				fMagicEffTr.position = touchTr.position;
			}
		}
		// At Then End Of Play
		else {
			// Enter Next Level For Fairy
			if(curPhase == GAMEPhase.fairy_level2) {
				Level2ShowFairy();
			} else if(curPhase == GAMEPhase.fairy_level4) {
				Level4ShowFairy();
			} else if(curPhase == GAMEPhase.fairy_level6) {
				Level6ShowFairy();
			}
			// Enter Next Level For Goblin
			else if(curPhase == GAMEPhase.goblin_level2) {
				Level2ShowGoblin();
			} else if(curPhase == GAMEPhase.goblin_level4) {
				Level4ShowGoblin();
			} else if(curPhase == GAMEPhase.goblin_level6) {
				Level6ShowGoblin();
			}
			// Finish Magic for Fairy
			else if(curPhase == GAMEPhase.fairy_wait) {
				if(canCheckReachDestination) {
					// Fairy arrival is tested on x only, within 0.1 units.
					if(Mathf.Abs(FairyManager._instance.thisTransform.position.x - FairyManager._instance.moveTarget.x) < 0.1f) {
						SetMovementBorder();
					}
				}

				// Camera Control
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_01(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
				
			}
			// Finish Magic for Goblin
			else if(curPhase == GAMEPhase.goblin_wait) {
				if(canCheckReachDestination) {
					// Goblin arrival allows 1.5 units on x, much looser than the fairy's 0.1.
					if(Mathf.Abs(GoblinManager._instance.thisTransform.position.x - GoblinManager._instance.moveTarget.x) < 1.5f) {
						SetMovementBorder();
					}
				}
				
				//Camera Control
				if(canCameraFollow) {
					CameraMovement._instance.UpdateData_02(hasCameraBorder, GameSceneManager._instance.mainCameraTr);
				}
			}

			// Both managers get UpdateData_02 on every idle frame, whether or not their object is
			// shown.
			GoblinManager._instance.UpdateData_02();
			FairyManager._instance.UpdateData_02();
		}

		// Runs after the dispatch, so on the first frame after ResetData the dispatch sees
		// curPhase next and does nothing phase-specific.
		if(!gameBegin) {
			EnterLevel2Scene();
			gameBegin = true;
		}

		// Btn
		flowerBloom.Bloom();
		// For Bloom
		if(flowerBloom.isDone) {
			Debug.Log("Finish Bloom");
			FinishClickingBloomButton();
			flowerBloom.isDone = false; 
		}
		// Fairy Basic
		if(FairyManager._instance.gameObject.activeInHierarchy) {
			FairyManager._instance.UpdateData_03();
		}
		if(GoblinManager._instance.gameObject.activeInHierarchy) {
			GoblinManager._instance.UpdateData_03();
		}
	}

	/// <summary>
	/// Drives sound updates and the base class's per-frame work against the main camera.
	/// </summary>
	public override void UpdateData_03() {
		SoundsManager._instance.UpdateData_01();
        BasicUpdateData_03(Camera.main);
	}

	/* TOUCH */
	#region
	/* About the Trigger */
	public override void CheckTriggerEnter2D(Collider2D _other) {
		if(curPhase == GAMEPhase.fairy_light) {
			// The hidden-button check and turning off the orb's collider together make each orb
			// raise its button only once.
			if(_other.transform.parent.name == "Lights" && !buttonTr[0].gameObject.activeInHierarchy) {
				touchTr = _other.transform;
				touchTr.GetComponent<CircleCollider2D>().enabled = false;

				// The button sits 2 units above the orb. Its collider is switched on by
				// ActiveButton only after the 0.5 s fade-in, so it cannot be clicked mid-fade.
				buttonTr[0].position = new Vector3(touchTr.position.x, touchTr.position.y + 2, 0);
				buttonTr[0].gameObject.SetActive(true);
				buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(1, 0.5f).OnComplete(() => ActiveButton(buttonTr[0]));
				buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Play();
				guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Tap On The Orb"));

				FairyManager._instance.ForceToStop();

				SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
			}
		} else if(curPhase == GAMEPhase.fairy_bloom) {
			if(_other.transform.parent.name == "Plants" && !buttonTr[1].gameObject.activeInHierarchy) {
				touchTr = _other.transform;
				touchTr.GetComponent<CircleCollider2D>().enabled = false;

				// Same pattern as the orb, with the flower button 5 units above the plant.
				buttonTr[1].position = new Vector3(touchTr.position.x, touchTr.position.y + 5, 0);
				buttonTr[1].gameObject.SetActive(true);
				buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(1, 0.5f).OnComplete(() => ActiveButton(buttonTr[1]));
				buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Play();				
				guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Tap On The Flower"));

				FairyManager._instance.ForceToStop();
				SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
			}
		} else if(curPhase == GAMEPhase.fairy_run) {
			if(_other.transform.parent.name == "Lights") {
				// Each caught light stops both backdrop tweens and restarts them with shorter
				// durations. A backdrop at x = 0 gets 580 × 0.35 = 203 s after the first catch and
				// 580 × 0.35 × 0.35 ≈ 71 s after the second, so the same 580-unit scroll runs
				// faster.
				catchLight++;
				if(catchLight == 1) {
					FadeOutLight(_other.gameObject);
					DOTween.Kill(screenTr_0);
					DOTween.Kill(screenTr_1);

					rollSpeed = (screenTr_0.position.x + 580) * 0.35f;
					screenTr_0.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_0));

					rollSpeed = (screenTr_1.position.x + 580) * 0.35f;
					screenTr_1.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_1));

					SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[5]);
					guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Catch Two More Lights"));
				} else if(catchLight == 2) {
					FadeOutLight(_other.gameObject);
					DOTween.Kill(screenTr_0);
					DOTween.Kill(screenTr_1);

					rollSpeed = (screenTr_0.position.x + 580) * 0.35f * 0.35f;
					screenTr_0.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_0));

					rollSpeed = (screenTr_1.position.x + 580) * 0.35f * 0.35f;
					screenTr_1.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_1));

					guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Catch One More Light"));
				} else if(catchLight == 3) {
					// The third light ends the phase: fairy_wait stops further hits, and after the
					// 2 s zoom-out FairyFlyToLevel6 starts the walk out.
					curPhase = GAMEPhase.fairy_wait;
					FairyManager._instance.isInControl = true;
					FadeOutGuide();
					GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2).OnComplete(FairyFlyToLevel6);
					SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[6]);

					// The count is taken first and child 0 is always used, because FadeOutLight
					// reparents each light to the pool at once and the remaining children shift
					// down.
					int _count = curScreenLightsTr.childCount;
					for(int i = 0; i < _count; i++) {
						GameObject _go = curScreenLightsTr.GetChild(0).gameObject;
						FadeOutLight(_go);
					}
				} 
				// Plays for every light caught while the phase is fairy_run.
				SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
			}
		} else if(curPhase == GAMEPhase.goblin_leaf) {
			// The first leaf ends goblin_leaf at once.
			if(_other.transform.parent.name == "Leaves") {
				Debug.Log("Collect");
				DOTween.Pause(_other.transform);
				if(!goblinCollectTr.GetComponent<ParticleSystem>().isPlaying) {
					goblinCollectTr.GetComponent<ParticleSystem>().Play();
				}
				// Level 2
				for(int i = 0; i < curScreenLeavesTr.childCount; i++) {
					GameObject _go = curScreenLeavesTr.GetChild(i).gameObject;
					FadeOutLeave(_go);
				}
				// curPhase is still goblin_leaf here, so EnterGoblinMagicPhase sets nextPhase to
				// goblin_level4.
				EnterGoblinMagicPhase();
				guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Click On Goblin To Make Magic"));

				SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
				SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[11]);
			}
		} else if(curPhase == GAMEPhase.goblin_run) {
			if(_other.transform.parent.name == "Leaves") {
				// Same speed-up as fairy_run, counting leaves instead of lights.
				curLeaves++;
				DOTween.Pause(_other.transform);
				if(!goblinCollectTr.GetComponent<ParticleSystem>().isPlaying) {
					goblinCollectTr.GetComponent<ParticleSystem>().Play();
				}
				if(curLeaves == 1) {
					FadeOutLeave(_other.gameObject);
					
					DOTween.Kill(screenTr_0);
					DOTween.Kill(screenTr_1);
					rollSpeed = (screenTr_0.position.x + 580) * 0.35f;
					screenTr_0.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_0));

					rollSpeed = (screenTr_1.position.x + 580) * 0.35f;
					screenTr_1.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_1));

					guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Collect Two More Leaves"));

					SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[15]);
				} else if(curLeaves == 2) {
					FadeOutLeave(_other.gameObject);

					DOTween.Kill(screenTr_0);
					DOTween.Kill(screenTr_1);
					rollSpeed = (screenTr_0.position.x + 580) * 0.35f * 0.35f;
					screenTr_0.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_0));

					rollSpeed = (screenTr_1.position.x + 580) * 0.35f * 0.35f;
					screenTr_1.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_1));
					guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Collect One More Leaf"));
				} else if(curLeaves == 3) {
					// The third leaf hands over to ShowGoblinRun, which turns off goblin play and
					// zooms out.
					FadeOutGuide();
					ShowGoblinRun();

					SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[16]);
				}
				SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
				SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[2]);
			}
		}
	}

	/// <summary>
	/// Starts the intro chain: LightLevel2, ShowLevel3Scene, LightLevel3, ShowLevel6Scene,
	/// DarkLevel6 and the black mask. The mask's FadeOutBlackMask uses the fairy_level2 set here to
	/// return to Map_0, and InactiveBlackMask then commits fairy_level2.
	/// </summary>
	private void EnterLevel2Scene() {
		curPhase = GAMEPhase.next;
		nextPhase = GAMEPhase.fairy_level2;
		canCameraFollow = false;
		hasCameraBorder = false;
		canCheckReachDestination = false;
		bordersTr.gameObject.SetActive(false);
		// Global DOTween setting that affects every tween created from now on.
		DOTween.useSmoothDeltaTime = true;

		GameSceneManager._instance.mainCameraTr.position = new Vector3(0, 6, -30);
		// A 10 s pan to x = 10 ends in LightLevel2. Meanwhile y bobs between 6 and 8 in four 5 s
		// yoyo legs, 20 s in all, ending back at 6 because the count is even.
		GameSceneManager._instance.mainCameraTr.DOMoveX(10, 10).OnComplete(LightLevel2);
		GameSceneManager._instance.mainCameraTr.DOMoveY(8, 5).SetLoops(4, LoopType.Yoyo);
		FairyManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[1], 5);
		// The Skip button fades in for the length of the intro.
		transform.Find("Skip").GetComponent<CanvasGroup>().DOFade(1, 0.5f);
	}

	/// <summary>
	/// Fills Map_0's screen 0 lights with colour set 2. lightColor[i] is used as each child light's
	/// target intensity, so it needs an entry per child. After an 8 s delay the mask fades in over
	/// 2 s and calls ShowLevel3Scene.
	/// </summary>
	private void LightLevel2() {
		// Change Light
		GameSceneManager._instance.mainCameraTr.DOMoveX(20, 10);

		Transform _tr = mapTr.Find("Screen_0").Find("ColorfulLights");
		int _n = _tr.childCount;
		colorfulLightsConfig.GetLightsColor(2,0);
		_tr.gameObject.SetActive(true);
		for(int i = 0; i < _n; i++) {
			_tr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3);
		}
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 2).SetDelay(2);
		GameSceneManager._instance.maskTr.gameObject.SetActive(true);
		GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(1, 2).SetDelay(8).OnComplete(ShowLevel3Scene);
	}

	/// <summary>
	/// The first TurnOffForestLights(0) hits Map_0 and the second, after mapTr moves, hits Map_1,
	/// so screen 0 of both maps is dark.
	/// </summary>
	private void ShowLevel3Scene() {
		// Turnoff Light
		TurnOffForestLights(0);
		// Change Map_02
		mapTr = transform.Find("Map_" + 1);
		TurnOffForestLights(0);
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);

		// Camera
		GameSceneManager._instance.mainCameraTr.position = new Vector3(60, -95 ,-30);
		GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(0, 2).SetDelay(1);
		// Stops any camera tweens left from Map_0 before the Map_1 pan and bob start.
		DOTween.Kill(GameSceneManager._instance.mainCameraTr);
		GameSceneManager._instance.mainCameraTr.DOMoveX(70, 10).SetDelay(2).OnComplete(LightLevel3);
		GameSceneManager._instance.mainCameraTr.DOMoveY(-93, 5).SetLoops(4, LoopType.Yoyo).SetDelay(3);
		// Set instantly while the mask still hides the view.
		FairyManager._instance.activeCamera.GetComponent<Camera>().backgroundColor = cameraColor[4];
	}

	private void LightLevel3() {
		// Change Light
		GameSceneManager._instance.mainCameraTr.DOMoveX(80, 10);

		Transform _tr = mapTr.Find("Screen_0").Find("ColorfulLights");
		int _n = _tr.childCount;
		colorfulLightsConfig.GetLightsColor(4,0);
		_tr.gameObject.SetActive(true);
		for(int i = 0; i < _n; i++) {
			_tr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3);
		}
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 2).SetDelay(2);
		GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(1, 2).SetDelay(10).OnComplete(ShowLevel6Scene);
	}

	/// <summary>
	/// Same hand-off as ShowLevel3Scene, moving to Map_2 and cross-fading in the default music.
	/// </summary>
	private void ShowLevel6Scene() {
		// Turnoff Light
		TurnOffForestLights(0);
		// Change Map_03
		mapTr = transform.Find("Map_" + 2);
		TurnOffForestLights(0);

		// Camera
		GameSceneManager._instance.mainCameraTr.position = new Vector3(170, -205 ,-30);
		GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(0, 2).SetDelay(1);
		DOTween.Kill(GameSceneManager._instance.mainCameraTr);
		GameSceneManager._instance.mainCameraTr.DOMoveX(180, 10).SetDelay(2).OnComplete(DarkLevel6);
		GameSceneManager._instance.mainCameraTr.DOMoveY(-208, 5).SetLoops(4, LoopType.Yoyo).SetDelay(2);

		SoundsManager._instance.CrossFade(null, SoundsManager._instance.defaultBGM, 0, 1, 5, 12);
	}

	/// <summary>
	/// Dims the forest, lights the two Moon lights and fades in colour set 6. A 20 s pan then ends
	/// in the black mask, which lands the camera at (0, 5, -30) on Map_0.
	/// </summary>
	private void DarkLevel6() {
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 2);
		transform.Find("Map_" + 2).Find("Moon").gameObject.SetActive(true);
		transform.Find("Map_" +2 ).Find("Moon").GetChild(0).GetComponent<Light>().DOIntensity(10, 0.5f);
		transform.Find("Map_" +2 ).Find("Moon").GetChild(1).GetComponent<Light>().DOIntensity(3, 0.5f);

		Transform _tr = mapTr.Find("Screen_0").Find("ColorfulLights");
		int _n = _tr.childCount;
		colorfulLightsConfig.GetLightsColor(6,0);
		_tr.gameObject.SetActive(true);
		for(int i = 0; i < _n; i++) {
			_tr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3).SetDelay(1);
		}

		GameSceneManager._instance.mainCameraTr.DOMoveX(200, 20).OnComplete(
			() => ActiveBlackMask(new Vector3(0, 5, -30))
		);
	}

	/// <summary>
	/// DOTween.KillAll stops every running tween, which cuts the intro chain wherever it is.
	/// nextPhase is still fairy_level2, so the mask lands in the same place as the full intro. The
	/// button is then made non-interactable so it cannot fire twice.
	/// </summary>
	public void Skip() {
		DOTween.KillAll();
		SoundsManager._instance.narratorVoice.DOFade(0, 0.5f);
		if(!SoundsManager._instance.defaultBGM.isPlaying) {
			SoundsManager._instance.CrossFade(null, SoundsManager._instance.defaultBGM, 0, 1, 5, 10);
		}
		TurnOffForestLights(0);
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
		ActiveBlackMask(new Vector3(0, 5, -30));
		transform.Find("Skip").Find("Skip").GetComponent<Button>().interactable = false;
	}

	/// <summary>
	/// Entry for the fairy segment on Map_0. It hides the other maps and the Moon, shows the fairy
	/// and sends it to (0, 3, 0). The move range from setMoveRange is widened by 200 on each side
	/// for the scripted walk. Arrival goes through the fairy_wait check to the fairy_move setup in
	/// SetMovementBorder.
	/// </summary>
	private void Level2ShowFairy() {
		TurnOffForestLights(0);
		transform.Find("Skip").GetComponent<CanvasGroup>().DOFade(0, 0.2f);
		// Kill some tweeners
		DOTween.Kill(GameSceneManager._instance.mainCameraTr);	

		// Activate
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_move;
		canCheckReachDestination = true;
		transform.Find("Map_" + 2).Find("Moon").gameObject.SetActive(false);
		mapTr = transform.Find("Map_0");
		transform.Find("Map_" + 1).gameObject.SetActive(false);
		transform.Find("Map_" + 2).gameObject.SetActive(false);
		FairyManager._instance.gameObject.SetActive(true);

		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;
		FairyManager._instance.setMoveRange();
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;
		FairyManager._instance.SetDestination(new Vector3(0, 3, 0));
		FairyManager._instance.isInControl = true;
		
		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[0]);
	}

	private void InactiveSkipButton() {
		transform.Find("Skip").gameObject.SetActive(false);
	}

	/// <summary>
	/// Called after the flower screen is lit. The fairy walks at speed 6 to (105, 3, 0); arrival
	/// moves the borders to (100, 7, 0) and hands control back for fairy_bloom.
	/// </summary>
	private void EnterFairyBloomPhase() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_bloom;
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;

		FairyManager._instance.setMoveRange();
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;
		FairyManager._instance.navAgent.speed = 6;
		FairyManager._instance.SetDestination(new Vector3(105, 3, 0));
		FairyManager._instance.isInControl = true;
	}

	/// <summary>
	/// Called after the bloom finishes. The fairy flies to (150, 5, 0); arrival triggers the black
	/// mask, which switches to Map_1 and commits fairy_level4.
	/// </summary>
	private void FairyFlyToLevel4() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_level4;
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;

		FairyManager._instance.setMoveRange();
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;
		FairyManager._instance.isInControl = true;
		FairyManager._instance.navAgent.speed = 6;
		FairyManager._instance.SetDestination(new Vector3(150, 5, 0));
		// Ensure it won't walk because of the agent
		if(FairyManager._instance.isOnGround) {
			FairyManager._instance.FixFly();
		}
		FairyManager._instance.isInControl = true;
	}

	/// <summary>
	/// Entry on Map_1. The transform and the nav agent are both placed at (-25, -95, 0), and the
	/// fairy then walks 30 units right to (5, -95, 0). Arrival sets up fairy_run.
	/// </summary>
	private void Level4ShowFairy() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_run;
		canCheckReachDestination = true;
		FairyManager._instance.gameObject.SetActive(true);
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;

		FairyManager._instance.navAgent.enabled = false;
		FairyManager._instance.transform.position = new Vector3(-25, -95, 0);
		FairyManager._instance.navAgent.Warp(new Vector3(-25, -95, 0));
		FairyManager._instance.SetDestination(new Vector3(5, -95, 0));
		FairyManager._instance.setMoveRange();
		// Re-seats the camera-follow state on the fairy after the teleport.
		CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);
		FairyManager._instance.isInControl = true;

		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[4]);
	}

	/// <summary>
	/// Called after the third light. The fairy walks to (20, -95, 0); arrival masks over to Map_2
	/// and commits fairy_level6.
	/// </summary>
	private void FairyFlyToLevel6() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_level6;
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		FairyManager._instance.isInControl = true;
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;

		FairyManager._instance.setMoveRange();
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;
		FairyManager._instance.navAgent.speed = 6;
		FairyManager._instance.SetDestination(new Vector3(20, -95, 0));

		FairyManager._instance.isInControl = true;
	}

	/// <summary>
	/// Entry on Map_2: the fairy starts at (-20, -210, 0) and walks to (15, -210, 0). Arrival sets
	/// up fairy_bridge, whose zoom-in ends in ControlFairy.
	/// </summary>
	private void Level6ShowFairy() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_bridge;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		FairyManager._instance.gameObject.SetActive(true);
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;
		FairyManager._instance.setMoveRange();
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;

		FairyManager._instance.navAgent.enabled = false;
		FairyManager._instance.transform.position = new Vector3(-20, -210, 0);
		FairyManager._instance.navAgent.Warp(new Vector3(-20, -210, 0));
		FairyManager._instance.SetDestination(new Vector3(15, -210, 0));
		
		CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);
		// Camera
		canCameraFollow = true;
		// Fairy
		FairyManager._instance.isInControl = true;
		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[7]);
	}

	/// <summary>
	/// Called after the bridge zoom-out. The borders are centred on x = 210 and refreshed before
	/// the fairy walks to (210, -210, 0). Arrival sets up the bubble pool and spell.
	/// </summary>
	private void EnterFairyBubblePhase() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.fairy_bubble;
		bordersTr.position = new Vector3(210, -200, 0);
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isMovingToNext = true;

		GetScreenBorders();
		FairyManager._instance.setMoveRange();
		CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);
		// Fairy Move Range
		FairyManager._instance.fairyMoveRange[0].x -= 200;
		FairyManager._instance.fairyMoveRange[1].x += 200;
		FairyManager._instance.navAgent.speed = 6;
		FairyManager._instance.SetDestination(new Vector3(210, -210, 0));
		FairyManager._instance.isInControl = true;
	}

	/// <summary>
	/// Called after the third bubble. The fairy flies to (180, -180, 0); arrival masks back to
	/// Map_0 with the borders at x = 300 and commits goblin_level2.
	/// </summary>
	private void FairyFlyAwayFromLevel6() {
		curPhase = GAMEPhase.fairy_wait;
		nextPhase = GAMEPhase.goblin_level2;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		FairyManager._instance.canPlay = false;
		FairyManager._instance.isInControl = true;
		FairyManager._instance.SetDestination(new Vector3(180, -180, 0));

		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[9]);
	}
	#endregion
	/* Goblin */
	#region
	private void Level2ShowGoblin() {
		// Activate
		curPhase = GAMEPhase.goblin_wait;
		nextPhase = GAMEPhase.goblin_leaf;
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		FairyManager._instance.canPlay = false;
		FairyManager._instance.gameObject.SetActive(false);
		GoblinManager._instance.gameObject.SetActive(true);
		GoblinManager._instance.canPlay = false;
		GoblinManager._instance.isMovingToNext = false;
		bordersTr.position = new Vector3(300, 0, 0);
		GetScreenBorders();

		GoblinManager._instance.setMoveRange();
		// Goblin Move Range
		GoblinManager._instance.goblinMoveRange[0].x -= 200;
		GoblinManager._instance.goblinMoveRange[1].x += 200;
		GoblinManager._instance.navAgent.enabled = false;
		GoblinManager._instance.transform.position = new Vector3(345, 0, 0);
		GoblinManager._instance.navAgent.Warp(new Vector3(345, 0, 0));
		GoblinManager._instance.SetDestination(new Vector3(305, GoblinManager._instance.goblinMoveRange[0].y, 0));
		CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.thisTransform);
		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[10]);
		GoblinManager._instance.isInControl = true;
	}

	/// <summary>
	/// Sets up the magic step after the first leaf. nextPhase becomes goblin_level4 only when
	/// coming from goblin_leaf. canPlay stays true but canMove is false, and the zoom-out ends in
	/// MakeMagic, which shows the magic button.
	/// </summary>
	private void EnterGoblinMagicPhase() {
		if(curPhase == GAMEPhase.goblin_leaf)
		{
			nextPhase = GAMEPhase.goblin_level4;
		}
		curPhase = GAMEPhase.goblin_magic;
		canCameraFollow = false;
		GoblinManager._instance.canPlay = true;
		GoblinManager._instance.canMove = false;
		if(GoblinManager._instance.isOnGround) {
			GoblinManager._instance.ForceToStop();
		}
		for(int i = 0; i < curScreenLeavesTr.childCount; i++) {
			GameObject _go = curScreenLeavesTr.GetChild(i).gameObject;
			FadeOutLeave(_go);
		}
		CameraZoomOutForLightingForest();
	}

	/// <summary>
	/// Entry on Map_1: the goblin is placed near (-30, -95) and walks to x = 0. Arrival sets up
	/// goblin_run with backdrop scrolling.
	/// </summary>
	private void Level4ShowGoblin() {
		curPhase = GAMEPhase.goblin_wait;
		nextPhase = GAMEPhase.goblin_run;
		canCameraFollow = false;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		GoblinManager._instance.canCheckJump = false;
		GoblinManager._instance.isOnGround = true;
		GoblinManager._instance.hasLeftGround = false;

		GoblinManager._instance.setMoveRange();
		// Goblin Move Range
		GoblinManager._instance.goblinMoveRange[0].x -= 200;
		GoblinManager._instance.goblinMoveRange[1].x += 200;

		GoblinManager._instance.navAgent.enabled = false;
		GoblinManager._instance.transform.position = new Vector3(-30, -97, 0);
		GoblinManager._instance.gameObject.SetActive(true);
		GoblinManager._instance.navAgent.Warp(new Vector3(-30, -95, 0));
		GoblinManager._instance.SetDestination(new Vector3(0, GoblinManager._instance.goblinMoveRange[0].y, 0));
		CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.thisTransform);
		GoblinManager._instance.canPlay = false;
		GoblinManager._instance.isMovingToNext = true;
		GoblinManager._instance.isInControl = true;

		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[13]);
	}

	/// <summary>
	/// Called on the third leaf while curPhase is still goblin_run. CameraZoomOutForLightingForest
	/// therefore takes its goblin_run branch, which leads through GoblinPrepareEnterNext and the
	/// mask to goblin_level6.
	/// </summary>
	private void ShowGoblinRun() {
		nextPhase = GAMEPhase.goblin_level6;
		
		GoblinManager._instance.isInControl = true;
		GoblinManager._instance.isMovingToNext = true;
		canCameraFollow = false;
		GoblinManager._instance.canPlay = false;
		GoblinManager._instance.canMove = false;
		for(int i = 0; i < curScreenLeavesTr.childCount; i++) {
			GameObject _go = curScreenLeavesTr.GetChild(i).gameObject;
			FadeOutLeave(_go);
		}
		CameraZoomOutForLightingForest();
	}

	/// <summary>
	/// Entry on Map_2: the goblin starts at (420, -208) and walks to x = 405. Arrival sets up
	/// goblin_bridge.
	/// </summary>
	private void Level6ShowGoblin() {
		curPhase = GAMEPhase.goblin_wait;
		nextPhase = GAMEPhase.goblin_bridge;
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		GoblinManager._instance.canCheckJump = false;
		GoblinManager._instance.isOnGround = true;
		GoblinManager._instance.hasLeftGround = false;

		GoblinManager._instance.setMoveRange();
		// Goblin Move Range
		GoblinManager._instance.goblinMoveRange[0].x -= 200;
		GoblinManager._instance.goblinMoveRange[1].x += 200;

		GoblinManager._instance.navAgent.enabled = false;
		GoblinManager._instance.transform.position = new Vector3(420, -208, 0);
		GoblinManager._instance.gameObject.SetActive(true);
		GoblinManager._instance.navAgent.Warp(new Vector3(420, -208, 0));
		GoblinManager._instance.SetDestination(new Vector3(405, GoblinManager._instance.goblinMoveRange[0].y, 0));
		CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.thisTransform);
		GoblinManager._instance.isInControl = true;
		GoblinManager._instance.canPlay = false;
		GoblinManager._instance.isMovingToNext = true;
	}

	/// <summary>
	/// Called after the bridge zoom-out. The goblin walks to x = 210; arrival sets up the
	/// fireflies.
	/// </summary>
	private void EnterGoblinFireflyPhase() {
		curPhase = GAMEPhase.goblin_wait;
		nextPhase = GAMEPhase.goblin_firefly;
		canCameraFollow = true;
		hasCameraBorder = false;
		canCheckReachDestination = true;
		bordersTr.gameObject.SetActive(false);
		GoblinManager._instance.canPlay = false;
		GoblinManager._instance.isMovingToNext = true;

		GoblinManager._instance.setMoveRange();
		// Goblin Move Range
		GoblinManager._instance.goblinMoveRange[0].x -= 200;
		GoblinManager._instance.goblinMoveRange[1].x += 200;
		GoblinManager._instance.navAgent.speed = 6;
		GoblinManager._instance.SetDestination(new Vector3(210, 
			GoblinManager._instance.goblinMoveRange[0].y, 0));
		GoblinManager._instance.isInControl = true;
	}
	#endregion
	/* Button */
	#region
	public override void ClickOnButton(Transform _tr) {
		if(_tr.name == "LightButton") {
			ClickOnLightButton(_tr);
		} else if(_tr.name == "BloomButton") {
			ClickOnBloomButton();
		} else if(_tr.name == "MagicButton") {
			ClickOnMagicButton();
		} else if(_tr.name == "Bubble") {
			touchTr = _tr;
			ClickOnBubbleButton();
		} else if(_tr.name == "Firefly") {
			touchTr = _tr;
			ClickOnFireflyButton();
		}	
	}

	/// <summary>
	/// Only acts in fairy_light. The fairy turns to face the orb (yaw 90 if it lies to the right,
	/// -90 otherwise). The button's collider goes off at once, and after a 3 s delay and a 1 s fade
	/// FinishClickingLightButton runs.
	/// </summary>
	public void ClickOnLightButton(Transform _tr) {
		if(curPhase == GAMEPhase.fairy_light) {
			FairyManager._instance.isUsingMagic = true;
			fMagicEffTr.GetComponent<ParticleSystem>().Play();
			fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);

			if(FairyManager._instance.transform.position.x < touchTr.position.x) {
				FairyManager._instance.modelTr.DORotate(new Vector3(0, 90, 0), 0.5f);
			} else {
				FairyManager._instance.modelTr.DORotate(new Vector3(0, -90, 0), 0.5f);
			}
			touchTr.GetComponent<ParticleSystem>().Stop();
			buttonTr[0].Find("Effect").GetComponent<ParticleSystem>().Stop();
			buttonTr[0].GetComponent<SpriteRenderer>().material.DOFade(0, 1).OnComplete(FinishClickingLightButton).SetDelay(3);
			buttonTr[0].GetComponent<CircleCollider2D>().enabled = false;
			SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
			SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[0]);
		}
	}

	/// <summary>
	/// Has no phase check; each firefly counts once because its collider is switched off here. When
	/// curActive reaches maxActive (3), the right side of the range is widened by 200, the goblin
	/// walks to x = 250 and the level is cleared.
	/// </summary>
	public void ClickOnFireflyButton() {
		curActive++;

		GoblinManager._instance.isUsingMagic = true;
		if(GoblinManager._instance.transform.position.x < touchTr.position.x) {
			GoblinManager._instance.modelTr.DORotate(new Vector3(0, 90, 0), 0.5f);
		} else {
			GoblinManager._instance.modelTr.DORotate(new Vector3(0, -90, 0), 0.5f);
		}
		touchTr.GetComponent<CircleCollider2D>().enabled = false;
		touchTr.GetChild(0).GetComponent<ParticleSystem>().Play();
		fMagicEffTr.GetComponent<ParticleSystem>().Play();
		fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
		Debug.Log(curActive);
		if(curActive == maxActive) {
			GoblinManager._instance.isMovingToNext = true;
			bordersTr.gameObject.SetActive(false);
			GoblinManager._instance.goblinMoveRange[1].x += 200;
			GoblinManager._instance.SetDestination(new Vector3(250, GoblinManager._instance.goblinMoveRange[0].y, 0));
			GameSceneManager._instance.LevelClear();
			SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[19]);
		} else {
			SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[0]);
		}
	}

	public void ClickOnBloomButton() {
		FairyManager._instance.isUsingMagic = true;
		fMagicEffTr.GetComponent<ParticleSystem>().Play();
		fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);

		// Fairy Rotate
		if(FairyManager._instance.transform.position.x < touchTr.position.x - 1f) {
			FairyManager._instance.modelTr.DORotate(new Vector3(0, 90, 0), 0.5f);
		} else if(FairyManager._instance.transform.position.x > touchTr.position.x + 1f){
			FairyManager._instance.modelTr.DORotate(new Vector3(0, -90, 0), 0.5f);
		}

		transform.Find("BloomEffect").GetComponent<ParticleSystem>().Play();
		transform.Find("BloomEffect").position = new Vector3(touchTr.position.x, touchTr.position.y, 0);

		buttonTr[1].Find("Effect").GetComponent<ParticleSystem>().Stop();
		buttonTr[1].GetComponent<SpriteRenderer>().material.DOFade(0, 1).SetDelay(3);
		buttonTr[1].GetComponent<CircleCollider2D>().enabled = false;

		// Completion is not reported back here; UpdateData_01 sees flowerBloom.isDone and calls
		// FinishClickingBloomButton.
		flowerBloom.ActiveFlower(touchTr);
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[1]);
	}

	/// <summary>
	/// Counts bubble clicks. The third click sets curPhase to next, which stops CreateBubbles and
	/// the fairy_bubble case. It then empties the container, the clicked bubble included, and after
	/// a 1 s delay and a 2 s zoom-out calls FairyFlyAwayFromLevel6.
	/// </summary>
	public void ClickOnBubbleButton() {
		fMagicEffTr.GetComponent<ParticleSystem>().Play();
		fMagicEffTr.position = new Vector3(touchTr.position.x, touchTr.position.y, fMagicEffTr.position.z);

		// Fairy Rotate
		FairyManager._instance.isUsingMagic = true;
		if(FairyManager._instance.transform.position.x < touchTr.position.x) {
			FairyManager._instance.modelTr.DORotate(new Vector3(0, 90, 0), 0.5f);
		} else {
			FairyManager._instance.modelTr.DORotate(new Vector3(0, -90, 0), 0.5f);
		}

		curBubble++;
		if(curBubble == 1) {
			FadeOutBubble(touchTr.gameObject);
			guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Catch Two More Bubbles"));
		} else if(curBubble == 2) {
			FadeOutBubble(touchTr.gameObject);
			guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Catch One More Bubble"));
		} else if(curBubble > 2) {
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2).OnComplete(FairyFlyAwayFromLevel6).SetDelay(1);
			FadeOutGuide();
			curPhase = GAMEPhase.next;
			int _count = curScreenBubblesTr.childCount;
			// Always takes child 0, because FadeOutBubble reparents each bubble to the pool at
			// once.
			for(int i = 0; i < _count; i++) {
				GameObject _go = curScreenBubblesTr.GetChild(0).gameObject;
				FadeOutBubble(_go);
			}
		}
		
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[0]);
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
	}

	/// <summary>
	/// The magic effect appears 5 units in front of the goblin along faceDir and 2 units below it;
	/// with faceDir 1 and the goblin at x = 300 it lands at x = 305. After a 3 s delay and a 1 s
	/// fade, FinishClickingMagicButton runs.
	/// </summary>
	public void ClickOnMagicButton() {
		GoblinManager._instance.isUsingMagic = true;
		GoblinManager._instance.ForceToStop();

		buttonTr[2].GetComponent<SpriteRenderer>().material.DOFade(0, 1).OnComplete(FinishClickingMagicButton).SetDelay(3);
		buttonTr[2].GetComponent<CircleCollider2D>().enabled = false;
		gMagicEffTr.GetComponent<ParticleSystem>().Play();
		gMagicEffTr.position = new Vector3(GoblinManager._instance.transform.position.x+ GoblinManager._instance.faceDir * 5, GoblinManager._instance.transform.position.y - 2, 0);
		goblinCollectTr.GetComponent<ParticleSystem>().Stop();
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionSFX, SoundsManager._instance.actionSFXClips[1]);
		SoundsManager._instance.PlaySound(SoundsManager._instance.actionVoice, SoundsManager._instance.actionVoiceClips[3]);
	}

	/// <summary>
	/// Only the goblin_level4 path brightens the forest and, after 3 s plus 4 s, masks over to
	/// Map_1 at (0, -95, -30). LightingOnForest, with curPhase goblin_magic, lights screen 3.
	/// </summary>
	public void FinishClickingMagicButton() {
		GoblinManager._instance.canPlay = false;
		GoblinManager._instance.canMove = false;
		canCameraFollow = false;
		if(goblinCollectTr.GetComponent<ParticleSystem>().isPlaying) {
			goblinCollectTr.GetComponent<ParticleSystem>().Stop();
		}
		if(nextPhase == GAMEPhase.goblin_level4) {
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4).SetDelay(3).OnComplete(
				() => ActiveBlackMask(new Vector3(0,-95,-30))
			);
			SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[12]);
		}
		LightingOnForest();
		FadeOutGuide();

		buttonTr[2].gameObject.SetActive(false);
	}

	/// <summary>
	/// The phase guard keeps a late fade callback from acting once the fairy has moved on.
	/// </summary>
	private void FinishClickingLightButton() {
        if(curPhase == GAMEPhase.fairy_light) {
        	canCameraFollow = false;
			FairyManager._instance.canMove = false;
			CameraZoomOutForLightingForest();
		
			buttonTr[0].gameObject.SetActive(false);
			FadeOutGuide();
        }
	}

	/// <summary>
	/// The 2 s zoom-out ends in FairyFlyToLevel4.
	/// </summary>
	private void FinishClickingBloomButton() {
		FairyManager._instance.canMove = true;
		FairyManager._instance.isMovingToNext = true;
		FadeOutGuide();
		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[3]);
		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 2).OnComplete(FairyFlyToLevel4);
		buttonTr[1].gameObject.SetActive(false);
	}
	#endregion
	/* Effect */
	private void LightingOnForest() {
		if(curPhase == GAMEPhase.fairy_light) {
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;

			FairyManager._instance.ForceToStop();
			TurnOnForestLights(0);
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 3).SetDelay(1);
		} else if(curPhase == GAMEPhase.goblin_magic) {
			GoblinManager._instance.canPlay = false;
			GoblinManager._instance.ForceToStop();
			if(nextPhase == GAMEPhase.goblin_level4) {
				TurnOnForestLights(3);
			}
		}
		
	}

	/// <summary>
	/// The colour set comes from the phases: fairy_light or a pending goblin_level4 use set 2, and
	/// a pending goblin_level6 or goblin_firefly use set 6. If none match, lightColor keeps its
	/// previous values. Each light then fades to its intensity over 3 s after 1 s, and the screen's
	/// particle children are switched on and played.
	/// </summary>
	private void TurnOnForestLights(int _screen) {
		Transform _tr = mapTr.Find("Screen_" + _screen).Find("ColorfulLights");
		int _n = _tr.childCount;
		_tr.gameObject.SetActive(true);
		if(curPhase == GAMEPhase.fairy_light || nextPhase == GAMEPhase.goblin_level4) {
			colorfulLightsConfig.GetLightsColor(2,_screen);
		} else if (nextPhase == GAMEPhase.goblin_level6) {
			colorfulLightsConfig.GetLightsColor(6,_screen);
		} else if (curPhase == GAMEPhase.goblin_firefly) {
			colorfulLightsConfig.GetLightsColor(6,_screen);
		}
		for(int i = 0; i < _n; i++) {
			_tr.GetChild(i).GetComponent<Light>().DOIntensity(colorfulLightsConfig.lightColor[i], 3).SetDelay(1);
		}

		Transform _par_tr = mapTr.Find("Screen_" + _screen).Find("Particles");
		for(int i = 0; i < _par_tr.childCount; i++) {
			_par_tr.GetChild(i).gameObject.SetActive(true);
			_par_tr.GetChild(i).GetComponent<ParticleSystem>().Play();
		}
	}

	/// <summary>
	/// Particles stop now. Each light's fade to 0 (1 s delay, 3 s tween) then calls
	/// InactiveParticleGO on the same Particles parent, so deactivation runs once per light. With
	/// no lights the particles are stopped but stay active.
	/// </summary>
	private void TurnOffForestLights(int _screen) {
		Transform _tr = mapTr.Find("Screen_" + _screen).Find("ColorfulLights");
		int _n = _tr.childCount;
		Transform par_tr = mapTr.Find("Screen_" + _screen).Find("Particles");
		for(int i = 0; i < _n; i++) {
			_tr.GetChild(i).GetComponent<Light>().DOIntensity(0, 3).SetDelay(1).OnComplete(() => InactiveParticleGO(par_tr));
		}
		for(int i = 0; i < par_tr.childCount; i++) {
			par_tr.GetChild(i).GetComponent<ParticleSystem>().Stop();
		}
	}

	private void InactiveParticleGO(Transform _tr) {
		for(int i = 0; i < _tr.childCount; i++) {
			_tr.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// In fairy_light, the FOV widens over 4 s and then lights the forest. Meanwhile the camera
	/// moves to (0, 5, -30) after 2 s and then goes to the flower screen, and the first plant on
	/// Screen_1 is marked with particles. The goblin branches zoom out and go on to MakeMagic or
	/// GoblinPrepareEnterNext.
	/// </summary>
	private void CameraZoomOutForLightingForest() {
        // Camera
		if(curPhase == GAMEPhase.fairy_light) {
			GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(0f, 5f, -30f), 4f).OnComplete(CameraMoveToFlowerScreen).SetDelay(2);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 4).OnComplete(LightingOnForest);
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4).SetDelay(3);

			flowerMarkTr.gameObject.SetActive(true);
			flowerMarkTr.GetChild(0).position = mapTr.Find("Screen_1").Find("Plants").GetChild(0).position;
			flowerMarkTr.GetChild(0).GetComponent<ParticleSystem>().Play();
		} else if (curPhase == GAMEPhase.goblin_magic) {
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 4).OnComplete(MakeMagic);
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 4).SetDelay(3);
		} else if (curPhase == GAMEPhase.goblin_run) {
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(60, 4).OnComplete(GoblinPrepareEnterNext); 
		}
    }

	/// <summary>
	/// The active check keeps a second zoom from re-showing the magic button; its collider comes on
	/// only after the 0.5 s fade-in.
	/// </summary>
	private void MakeMagic() {
		if(!buttonTr[2].gameObject.activeInHierarchy) {
			buttonTr[2].localPosition = new Vector3(0, 5, -0.1f);
			buttonTr[2].gameObject.SetActive(true);
			buttonTr[2].GetComponent<SpriteRenderer>().material.DOFade(1, 0.5f).OnComplete(() => ActiveButton(buttonTr[2]));
		}
	}

	/// <summary>
	/// Stops the backdrop scroll before the mask moves the camera to (435, -205, -30) for
	/// goblin_level6.
	/// </summary>
	private void GoblinPrepareEnterNext() {
		if(DOTween.IsTweening(screenTr_0)) {
			DOTween.Kill(screenTr_0);
		}
		if(DOTween.IsTweening(screenTr_1)) {
			DOTween.Kill(screenTr_1);
		}

		GoblinManager._instance.isMovingToNext = false;
		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[17]);
		ActiveBlackMask(new Vector3(435, -205, -30));
	}

	// For Level 4
	private void CameraMoveToFlowerScreen() {
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 1).SetDelay(4);
		GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(100, 5, -30), 1).OnComplete(LightingOnFlowerScreen).SetDelay(4);
		FairyManager._instance.activeCamera.GetComponent<Camera>().DOColor(cameraColor[1], 1).SetDelay(4);
	}

	/// <summary>
	/// Lights screen 1 while curPhase is still fairy_light, so colour set 2 is used. After the
	/// light brightens, CameraPrepareForNext runs.
	/// </summary>
	private void LightingOnFlowerScreen() {
		TurnOnForestLights(1);
		GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 2).SetDelay(3).OnComplete(CameraPrepareForNext);
		SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[2]);
	}

	/// <summary>
	/// Does nothing outside fairy_light. Otherwise it moves the camera back to the fairy over 1 s
	/// after a 1 s delay and starts EnterFairyBloomPhase.
	/// </summary>
	private void CameraPrepareForNext() {
		Debug.Log("CameraPrepareForNextScreen");
		if(curPhase == GAMEPhase.fairy_light) {
			Vector3 newPos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);
			GameSceneManager._instance.mainCameraTr.DOMove(newPos, 1).OnComplete(EnterFairyBloomPhase).SetDelay(1);
		} 
	}
	#region
	/* About Character Movement */
	private void SetMovementBorder() {
		canCheckReachDestination = false;
		hasCameraBorder = true;
		if(nextPhase == GAMEPhase.fairy_move) {
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;
			CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);
			CameraPrepareFollowFairy();
		} if(nextPhase == GAMEPhase.fairy_light) {
			FairyManager._instance.ForceToStop();
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;

			CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);
			// Shows the orb the fairy must reach to raise the light button.
			mapTr.Find("Screen_0").Find("Lights").Find("LightDot").gameObject.SetActive(true);
			mapTr.Find("Screen_0").Find("Lights").Find("LightDot").GetComponent<ParticleSystem>().Play();

			CameraPrepareFollowFairy();

			SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[1]);
			guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Move To The Orb"));
		} else if(nextPhase == GAMEPhase.fairy_bloom) {
			bordersTr.position = new Vector3(100, 7, 0);
			GetScreenBorders();
			FairyManager._instance.setMoveRange();
			CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, FairyManager._instance.thisTransform);
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;
			canCameraFollow = false;
			CameraPrepareFollowFairy();
		} else if(nextPhase == GAMEPhase.fairy_level4) {
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;
			canCameraFollow = false;
			ActiveBlackMask(new Vector3(10, -95, -30));
		} else if(nextPhase == GAMEPhase.fairy_run) {
			// Sets up fairy_run. Each backdrop's first scroll lasts (x + 580) seconds, so one at x
			// = 0 takes 580 s. 30 lights are instantiated into the pool and spawnTime is 5 s.
			FairyManager._instance.navAgent.enabled = true;
			FairyManager._instance.touchTimer = 5;
			catchLight = 0;
			screenTr_0 = mapTr.Find("Screen_0").Find("Forest_0");
			screenTr_1 = mapTr.Find("Screen_0").Find("Forest_1");
			rollSpeed = (screenTr_0.position.x + 580) * 1f;
			screenTr_0.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_0));
			rollSpeed = (screenTr_1.position.x + 580) * 1f;
			screenTr_1.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_1));
			// Light
			lightsAmount = 30;
			Object _obj = Resources.Load("Prefabs/Light");
			curScreenLightsTr = mapTr.Find("Lights");
			lightsPoolTr = mapTr.Find("LightsObjectPool");
			spawnTime = 5;
			curSpawnTimer = 0;
			for (int i = 0; i < lightsAmount; i++) {
				GameObject _go = Instantiate(_obj) as GameObject;
				_go.name = "Light";
				_go.transform.parent = lightsPoolTr;
				_go.SetActive(false);
			}
			movingDistance = 0;
			hasPressedKey = false;
			FairyManager._instance.isMovingToNext = true;
			CameraPrepareFollowFairy();
		} else if(nextPhase == GAMEPhase.fairy_level6) {
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;
			canCameraFollow = false;
			ActiveBlackMask(new Vector3(-20, -205, -30));
		} else if (nextPhase == GAMEPhase.fairy_bridge) {
			hasCameraBorder = false;
			FairyManager._instance.navAgent.enabled = true;
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;
			canCameraFollow = false;
			CameraPrepareFollowFairy();
		} else if (nextPhase == GAMEPhase.fairy_bubble) {
			// Resets the bubble count, fills a 30-bubble pool with a 2.4 s spawn interval and
			// starts the fairy's spell effect. The FOV 45 zoom then ends in ControlFairy, which
			// commits fairy_bubble.
			curBubble = 0;
			// Camera
			hasCameraBorder = false;
			canCameraFollow = false;
			// Fairy
			FairyManager._instance.isInControl = false;
			FairyManager._instance.canPlay = false;
			FairyManager._instance.canMove = false;
			FairyManager._instance.isMovingToNext = false;

			bubblesAmount = 30;
			Object _obj = Resources.Load("Prefabs/Bubble");
			curScreenBubblesTr = mapTr.Find("Bubbles");
			bubblesPoolTr = mapTr.Find("BubblesObjectPool");
			spawnTime = 2.4f;
			curSpawnTimer = 0;
			for (int i = 0; i < bubblesAmount; i++) {
				GameObject _go = Instantiate(_obj) as GameObject;
				_go.name = "Bubble";
				_go.transform.parent = bubblesPoolTr;
				_go.SetActive(false);
			}

			FairyManager._instance.ForceToStop();

			// Magic
			SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[8]);
			FairyManager._instance.isUsingMagic = true;
			fMagicEffTr.GetComponent<ParticleSystem>().Play();
			fMagicEffTr.position = FairyManager._instance.transform.position + new Vector3(0, 6, 0);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2).OnComplete(ControlFairy);
			GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(210, -205, -30), 1).SetDelay(1);
		} else if(nextPhase == GAMEPhase.goblin_level2) {
			ActiveBlackMask(new Vector3(345, 5, -30));
		} else if(nextPhase == GAMEPhase.goblin_leaf) {
			// Builds the 30-leaf pool on Map_0. The goblin_run branch builds none and keeps
			// drawing from this pool.
			leaveAmount = 30;
			Object _obj = Resources.Load("Prefabs/Leaf");
			curScreenLeavesTr = mapTr.Find("Leaves");
			leavePoolTr = mapTr.Find("LeaveObjectPool");
			spawnTime = 2.4f;
			curSpawnTimer = 0;
			for (int i = 0; i < leaveAmount; i++) {
				GameObject _go = Instantiate(_obj) as GameObject;
				_go.name = "Leaf";
				_go.transform.parent = leavePoolTr;
				_go.SetActive(false);
			}
			GoblinManager._instance.isInControl = false;
			GoblinManager._instance.isMovingToNext = false;
			GoblinManager._instance.isOnGround = true;
			GoblinManager._instance.hasLeftGround = false;
			// Setting
			GoblinManager._instance.setMoveRange();
			CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.thisTransform);
			CameraPrepareFollowGoblin();
		} else if(nextPhase == GAMEPhase.goblin_run) {
			// Only the backdrops and timers are reset; leaves come from the pool built for
			// goblin_leaf and are reparented under the Map_1 container that FadeOutBlackMask
			// chose.
			CameraPrepareFollowGoblin();
			curLeaves = 0;
			rollSpeed = 580;
			screenTr_0 = mapTr.Find("Screen_0").Find("Forest_0");
			screenTr_1 = mapTr.Find("Screen_0").Find("Forest_1");
			rollSpeed = (screenTr_0.position.x + 580) * 1f;
			screenTr_0.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_0));
			rollSpeed = (screenTr_1.position.x + 580) * 1f;
			screenTr_1.DOLocalMoveX(-580, rollSpeed).OnComplete(() => ScreenGoBack(screenTr_1));
			
			// Leave
			spawnTime = 2.4f;
			curSpawnTimer = 0;
			hasPressedKey = false;
			GoblinManager._instance.isMovingToNext = true;
			SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[14]);
		} else if(nextPhase == GAMEPhase.goblin_bridge) {
			GoblinManager._instance.isInControl = false;
			GoblinManager._instance.isMovingToNext = false;
			GoblinManager._instance.isOnGround = true;
			GoblinManager._instance.hasLeftGround = false;

			canCameraFollow = false;
			CameraPrepareFollowGoblin();
		} else if(nextPhase == GAMEPhase.goblin_firefly) {
			GoblinManager._instance.isInControl = false;
			GoblinManager._instance.isMovingToNext = false;
			curActive = 0;
			fireflyTr.gameObject.SetActive(true);
			for(int i = 0; i < fireflyTr.childCount; i++) {
				Transform _tr = fireflyTr.GetChild(i);
				_tr.GetChild(0).GetComponent<ParticleSystem>().Stop();
				_tr.DOMoveX(fireflyTr.GetChild(i).position.x + 50 , 2).OnComplete(() => FireflyMoveX(_tr));
				_tr.DOMoveY(fireflyTr.position.y + Random.Range(0.2f,0.5f), 1)
				.SetLoops(-1,LoopType.Yoyo).SetDelay(Random.Range(0f,2f));
				
			}
			bordersTr.position = new Vector3(210, -200, 0);
			GetScreenBorders();
			GoblinManager._instance.setMoveRange();
			CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.thisTransform);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2).OnComplete(ControlGoblin);
			GameSceneManager._instance.mainCameraTr.DOMove(new Vector3(210, -205, -30), 1).SetDelay(1);
			
			SoundsManager._instance.PlaySound(SoundsManager._instance.storyVoice, SoundsManager._instance.storyVoiceClips[18]);
		}
	}
	
	/// <summary>
	/// Keeps a firefly wandering around x 180 to 210. Left of 180 it steps right, right of 210 it
	/// steps left, and in between each direction has an even chance. Integer Random.Range(5, 10)
	/// gives steps of 5 to 9. An 8-unit step takes 8 × 0.5 = 4 s after a 1 to 2 s pause, then the
	/// method calls itself again.
	/// </summary>
	private void FireflyMoveX(Transform _tr) {
		float _x = 0;
		if(_tr.position.x < 180) {
			_x = _tr.position.x + Random.Range(5,10);
		} else if (_tr.position.x > 210) {
			_x = _tr.position.x - Random.Range(5,10);
		} else
		if(Random.Range(0,2) < 1) {
			_x = _tr.position.x + Random.Range(5,10);
		} else {
			_x = _tr.position.x - Random.Range(5,10);
		}
		// Only turns the sprite when the step is longer than 1 unit.
		if(_x < _tr.transform.position.x - 1) {
			_tr.DORotate(new Vector3(0, 180, 0), 0.5f);
		} else if(_x>  _tr.transform.position.x + 1) {
			_tr.DORotate(new Vector3(0, 0, 0), 0.5f);
		}
		float _time = Mathf.Abs(_tr.position.x - _x) * 0.5f;
		_tr.DOMoveX(_x, _time).OnComplete(() => FireflyMoveX(_tr)).SetDelay(Random.Range(1f,2f));
	}

	/// <summary>
	/// Moves the backdrop 1160 units right and scrolls it back to -580 over twice the current
	/// rollSpeed. It reads the field when the tween ends, so a later catch also speeds up backdrops
	/// wrapping afterwards.
	/// </summary>
	private void ScreenGoBack(Transform _tr) {
		_tr.position += new Vector3(1160, 0, 0);
		_tr.DOLocalMoveX(-580, rollSpeed * 2).OnComplete(() => ScreenGoBack(_tr));
	}

	/// <summary>
	/// The mask fades to opaque over 2 s; FadeOutBlackMask then swaps maps behind it and places the
	/// camera at _pos.
	/// </summary>
	private void ActiveBlackMask(Vector3 _pos) {
		GameSceneManager._instance.maskTr.gameObject.SetActive(true);
		GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(1, 2).OnComplete(() 
		=> FadeOutBlackMask(_pos));
	}

	/// <summary>
	/// Chooses the map from nextPhase while the screen is black, then refreshes the borders and
	/// places the camera. After 2 s the mask fades over 0.5 s, and InactiveBlackMask commits
	/// nextPhase. Both level4 phases share Map_1, and both level6 phases share Map_2.
	/// </summary>
	public void FadeOutBlackMask(Vector3 _pos) {
		if(nextPhase == GAMEPhase.fairy_level4 || nextPhase == GAMEPhase.goblin_level4) {
			mapTr.gameObject.SetActive(false);
			mapTr = transform.Find("Map_" + 1);
			mapTr.gameObject.SetActive(true);
			// Leaves
			curScreenLeavesTr = mapTr.Find("Leaves");
			// Border
			bordersTr = mapTr.Find("Borders");
			bordersTr.position = new Vector3(0, -100, 0);
			bordersTr.gameObject.SetActive(false);
			GoblinManager._instance.gameObject.SetActive(false);
			// Do Somethings
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[4], 1);
			// Magics
			Transform _tr = mapTr.Find("Screen_0").Find("Particles");
			for(int i = 0; i < _tr.childCount; i++) {
				_tr.GetChild(i).GetComponent<ParticleSystem>().Play();
			}
		} else if(nextPhase == GAMEPhase.fairy_level6) {
			if(DOTween.IsTweening(screenTr_0)) {
				DOTween.Kill(screenTr_0);
			}
			if(DOTween.IsTweening(screenTr_1)) {
				DOTween.Kill(screenTr_1);
			}
			// Puts back the backdrops that fairy_run scrolled.
			screenTr_0.position = new Vector3(-7.7f, -100, 0);
			screenTr_1.position = new Vector3(592.3f, -100, 0);
			mapTr.gameObject.SetActive(false);
			mapTr = transform.Find("Map_2");
			mapTr.gameObject.SetActive(true);
			// Border
			bordersTr = mapTr.Find("Borders");
			bordersTr.position = new Vector3(0, -200, 0);
			bordersTr.gameObject.SetActive(false);
			mapTr.Find("Moon").gameObject.SetActive(false);
			mapTr.Find("Screen_0").Find("ColorfulLights").gameObject.SetActive(false);
			// Do Somethings
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(brightForest, 0.5f);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 1);
		} else if(nextPhase == GAMEPhase.goblin_level6) {
			mapTr.gameObject.SetActive(false);
			mapTr = transform.Find("Map_2");
			mapTr.gameObject.SetActive(true);
			// Border
			bordersTr = mapTr.Find("Borders");
			bordersTr.position = new Vector3(400, -200, 0);
			bordersTr.gameObject.SetActive(false);
			GoblinManager._instance.gameObject.SetActive(false);
			mapTr.Find("Moon").gameObject.SetActive(true);
			mapTr.Find("Screen_0").Find("ColorfulLights").gameObject.SetActive(true);
			TurnOnForestLights(0);
			Transform _tr = mapTr.Find("Screen_0").Find("Particles");
			for(int i = 0; i < _tr.childCount; i++) {
				_tr.GetChild(i).GetComponent<ParticleSystem>().Play();
			}
			// Do Somethings
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 1);
		} else if(nextPhase == GAMEPhase.fairy_level2) {
			mapTr.gameObject.SetActive(false);
			mapTr = transform.Find("Map_" + 0);
			mapTr.gameObject.SetActive(true);
			// Border
			bordersTr = mapTr.Find("Borders");
			bordersTr.position = new Vector3(0, 0, 0);
			bordersTr.gameObject.SetActive(false);
			// Forest
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 1);
			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 60;
		} else if(nextPhase == GAMEPhase.goblin_level2) {
			mapTr.gameObject.SetActive(false);
			mapTr = transform.Find("Map_" + 0);
			mapTr.gameObject.SetActive(true);
			// Border
			bordersTr = mapTr.Find("Borders");
			bordersTr.position = new Vector3(300, 0, 0);
			bordersTr.gameObject.SetActive(false);
			// Close All Forest Lights
			TurnOffForestLights(3);
			GameSceneManager._instance.dirLightTr.GetComponent<Light>().DOColor(darkForest, 0.5f);

			GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOColor(cameraColor[0], 1);
		}
		GetScreenBorders();
		GameSceneManager._instance.mainCameraTr.position = _pos;
		GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(0, 0.5f).SetDelay(2).OnComplete(InactiveBlackMask);
	}

	/// <summary>
	/// This is where a mask transition sets curPhase, so the entry phase starts on the next
	/// UpdateData_01.
	/// </summary>
	public void InactiveBlackMask() {
		GameSceneManager._instance.maskTr.gameObject.SetActive(false);
		curPhase = nextPhase;

	}

	/* About Camera Movement */

	private void CameraPrepareFollowGoblin() {
		Debug.Log("Follow Goblin");
		canCameraFollow = false;
		Vector3 newPos = CameraMovement._instance.GetSubPos(GoblinManager._instance.thisTransform);
		GameSceneManager._instance.mainCameraTr.DOMove(newPos, 2).SetDelay(1);
		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2).OnComplete(ControlGoblin).SetDelay(1);
	} 

	/// <summary>
	/// Fairy version of the same step, using GetPos and ending in ControlFairy.
	/// </summary>
	private void CameraPrepareFollowFairy() {
		Debug.Log("Follow Fairy");
		canCameraFollow = false;
		Vector3 newPos = CameraMovement._instance.GetPos(FairyManager._instance.thisTransform);
		GameSceneManager._instance.mainCameraTr.DOMove(newPos, 2).SetDelay(1);
		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().DOFieldOfView(45, 2).OnComplete(ControlFairy).SetDelay(1);
	}

	/// <summary>
	/// Commits nextPhase, enables fairy play and sets the hint for the new phase. For fairy_move it
	/// also sets nextPhase to fairy_light and starts the distance count, so the UpdateData_01 check
	/// leads on to the orb. The borders are shown last.
	/// </summary>
	private void ControlFairy() {
		canCameraFollow = true;
		SoundsManager._instance.followTr = FairyManager._instance.transform;
		Debug.Log("Control Fairy");
		FairyManager._instance.canPlay = true;
		FairyManager._instance.canMove = true;
		curPhase = nextPhase;
		if(curPhase == GAMEPhase.fairy_move) {
			canCheckReachDestination = true;
			guideTr.Find("Text").GetComponent<Text>().text = "Slide To Move";
			FadeInGuide();
			prePos = FairyManager._instance.transform.position;
			movingDistance = 0;
			nextPhase = GAMEPhase.fairy_light;

			FairyManager._instance.FallingDown();
		} else if(curPhase == GAMEPhase.fairy_light) {
			FairyManager._instance.FallingDown();
		} else if(curPhase == GAMEPhase.fairy_bloom) {
			guideTr.Find("Text").GetComponent<Text>().text = "Move To The Flower";
			FadeInGuide();
			FairyManager._instance.FallingDown();
		} else if(curPhase == GAMEPhase.fairy_run) {
			canCameraFollow = false;
			guideTr.Find("Text").GetComponent<Text>().text = "Slide Up And Down";
			FadeInGuide();
			prePos = FairyManager._instance.transform.position;
		} else if(curPhase == GAMEPhase.fairy_bridge) {
			guideTr.Find("Text").GetComponent<Text>().text = "Find The Bridge at Right Side";
			FadeInGuide();
			FairyManager._instance.FallingDown();
		} else if(curPhase == GAMEPhase.fairy_bubble) {
			canCameraFollow = false;
			FairyManager._instance.canMove = false;
			guideTr.Find("Text").GetComponent<Text>().text = "Tap On Bubbles";
			FadeInGuide();
		}
		bordersTr.gameObject.SetActive(true);
	}

	/// <summary>
	/// Used as the OnComplete after the old text has faded out; the new text fades in 0.5 s after
	/// the swap.
	/// </summary>
	private void UpdateText(string _text) {
		guideTr.Find("Effect").GetComponent<ParticleSystem>().Play();
		SoundsManager._instance.PlaySound(SoundsManager._instance.systemSFX, SoundsManager._instance.systemSFXClips[0]);
		guideTr.Find("Text").GetComponent<Text>().text = _text;
		guideTr.Find("Text").GetComponent<Text>().DOFade(1, 0.5f).SetDelay(0.5f);
	}

	private void FadeOutGuide() {
		guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f);
		guideTr.Find("BGBox").GetComponent<Image>().DOFade(0, 0.5f);
	}

	private void FadeInGuide() {
		guideTr.Find("Effect").GetComponent<ParticleSystem>().Play();
		SoundsManager._instance.PlaySound(SoundsManager._instance.systemSFX, SoundsManager._instance.systemSFXClips[0]);
		guideTr.Find("Text").GetComponent<Text>().DOFade(1, 0.5f);
		// The background box only goes to 30% opacity.
		guideTr.Find("BGBox").GetComponent<Image>().DOFade(0.3f, 0.5f);
	}

	/// <summary>
	/// Goblin version of ControlFairy: it commits nextPhase, enables play and jump checks and sets
	/// the hint. The bridge and firefly phases also reload the borders.
	/// </summary>
	private void ControlGoblin() {
		canCameraFollow = true;
		SoundsManager._instance.followTr = GoblinManager._instance.transform;
		GoblinManager._instance.canCheckJump = true;
		Debug.Log("Control Goblin");
		GoblinManager._instance.canPlay = true;
		GoblinManager._instance.canMove = true;
		curPhase = nextPhase;
		if(curPhase == GAMEPhase.goblin_leaf) {
			guideTr.Find("Text").GetComponent<Text>().text = "Collect A Leaf";
			FadeInGuide();
		} else if(curPhase == GAMEPhase.goblin_magic) {
			guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Click On Goblin"));
		} else if(curPhase == GAMEPhase.goblin_run) {
			GoblinManager._instance.isOnGround = true;
			GoblinManager._instance.canCheckJump = true;
			GoblinManager._instance.isInControl = true;
			guideTr.Find("Text").GetComponent<Text>().text = "Tap To Jump";
			FadeInGuide();
		} else if(curPhase == GAMEPhase.goblin_bridge) {
			GoblinManager._instance.isMovingToNext = false;
			guideTr.Find("Text").GetComponent<Text>().text = "Find The Bridge at Left Side";
			FadeInGuide();
			GetScreenBorders();
			CameraMovement._instance.ResetData_04(GameSceneManager._instance.mainCameraTr, GoblinManager._instance.transform);
			
			hasCameraBorder = false;
		} else if(curPhase == GAMEPhase.goblin_firefly) {
			GoblinManager._instance.isMovingToNext = false;
			GetScreenBorders();
			guideTr.Find("Text").GetComponent<Text>().DOFade(0, 0.5f).OnComplete(() => UpdateText("Tap On Fireflies"));
		}
		bordersTr.gameObject.SetActive(true);
	}


	/* About Basic Movement */
	private void GetScreenBorders() {
		FairyManager._instance.screenBorders[0] = bordersTr.Find("Left").position;
		FairyManager._instance.screenBorders[1] = bordersTr.Find("Right").position;
		FairyManager._instance.screenBorders[2] = bordersTr.Find("Bottom").position;
		FairyManager._instance.screenBorders[3] = bordersTr.Find("Top").position;
		GoblinManager._instance.screenBorders[0] = bordersTr.Find("Left").position;
		GoblinManager._instance.screenBorders[1] = bordersTr.Find("Right").position;
		GoblinManager._instance.screenBorders[2] = bordersTr.Find("Bottom").position;
		GoblinManager._instance.screenBorders[3] = bordersTr.Find("Top").position;
	}

	private void ActiveButton(Transform _tr) {
		_tr.GetComponent<CircleCollider2D>().enabled = true;
	}

	/* Spawned Objects */

	private void CreateLights() {
		curSpawnTimer += Time.deltaTime;
		if(curSpawnTimer> spawnTime) {
			GameObject new_go = GetLightObject();
			if(new_go != null) {
				new_go.transform.parent = curScreenLightsTr;
				new_go.transform.localPosition = new Vector3(30, Random.Range(8, 12), -2);

				new_go.SetActive(true);
				Vector3 target = new Vector3(-30, new_go.transform.localPosition.y - 2, -2);
				new_go.transform.DOLocalMoveX(target.x, 10).SetEase(Ease.Linear).OnComplete(() => FadeOutLight(new_go));
				new_go.transform.DOLocalMoveY(target.y, 2).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo);
				new_go.transform.DOPlay();
				if(curPhase == GAMEPhase.fairy_run) {
					new_go.GetComponent<CircleCollider2D>().enabled = true;
					new_go.GetComponent<ParticleSystem>().Play();
				} else {
					new_go.GetComponent<CircleCollider2D>().enabled = false;
					new_go.GetComponent<ParticleSystem>().Stop();
				}
			}
			curSpawnTimer = 0;
		}
	}

	/// <summary>
	/// Bubbles start at local x 200 to 219, y -25, and rise to y = 12 over 10 s before returning to
	/// the pool. The sideways sway of Random.Range(-2, 2) × 5 is one of -10, -5, 0 or 5.
	/// </summary>
	private void CreateBubbles() {
		curSpawnTimer += Time.deltaTime;
		if(curSpawnTimer> spawnTime) {
			GameObject new_go = GetBubbleObject();
			if(new_go != null) {
				new_go.transform.parent = curScreenBubblesTr;
				new_go.transform.localPosition = new Vector3(Random.Range(200, 220), -25, -2);

				new_go.SetActive(true);
				Vector3 target = new Vector3(new_go.transform.localPosition.x + Random.Range(-2,2) * 5, 12, -2);
				new_go.transform.DOLocalMoveX(target.x, 3).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.Linear);
				new_go.transform.DOLocalMoveY(target.y, 10).SetEase(Ease.Linear).OnComplete(() => FadeOutBubble(new_go));
				new_go.transform.DOPlay();
				if(curPhase == GAMEPhase.fairy_bubble) {
					new_go.GetComponent<CircleCollider2D>().enabled = true;
					new_go.GetComponent<ParticleSystem>().Play();
				} else {
					new_go.GetComponent<CircleCollider2D>().enabled = false;
					new_go.GetComponent<ParticleSystem>().Stop();
				}
			}
			curSpawnTimer = 0;
		}
	}

	/// <summary>
	/// A leaf starts 5 units above the goblin's range at a random x inset 5 units from each side.
	/// It falls to the bottom over 30 s with OutCirc easing, swaying 5 to 9 units and spinning.
	/// Only leaves spawned in goblin_leaf get a live collider.
	/// </summary>
	private void CreateLeaves() {
		curSpawnTimer += Time.deltaTime;
		if(curSpawnTimer> spawnTime) {
			GameObject new_go = GetLeaveObject();
			if(new_go != null) {
				new_go.transform.parent = curScreenLeavesTr;
				new_go.transform.localPosition = new Vector3(Random.Range(GoblinManager._instance.goblinMoveRange[0].x + 5, GoblinManager._instance.goblinMoveRange[1].x - 5), GoblinManager._instance.goblinMoveRange[1].y + 5, -2);

				new_go.SetActive(true);
				float swing = Random.Range(5, 10);
				Vector3 target = new Vector3(new_go.transform.position.x - swing, GoblinManager._instance.goblinMoveRange[0].y, -2);
				new_go.transform.DOLocalMoveX(target.x, swing * 0.8f)
				.SetLoops(-1,LoopType.Yoyo);
				new_go.transform.DOLocalMoveY(target.y, 30).OnComplete(
					() => FadeOutLeave(new_go)
				).SetEase(Ease.OutCirc);
				new_go.transform.DORotate(new Vector3 (Random.Range(0,360), Random.Range(0,360), Random.Range(0,360)), 3).SetLoops(-1,LoopType.Incremental);
				new_go.transform.DOPlay();
				// Needed because FadeOutLeave leaves the material at alpha 0 when a leaf is
				// pooled.
				new_go.GetComponent<SpriteRenderer>().material.DOFade(1, 0.2f);
				
				if(curPhase == GAMEPhase.goblin_leaf) {
					new_go.GetComponent<CircleCollider2D>().enabled = true;
				} else {
					new_go.GetComponent<CircleCollider2D>().enabled = false;
				}
				
			}
			curSpawnTimer = 0;
		}
	}

	/// <summary>
	/// Leaves cross from local x = 25 to -25 over 20 s with OutExpo easing and drop 12 to 14 units
	/// over a separate 12 to 14 s. Only those spawned in goblin_run get a live collider.
	/// </summary>
	private void CreateHoriLeaves() {
		curSpawnTimer += Time.deltaTime;
		if(curSpawnTimer> spawnTime) {
			GameObject new_go = GetLeaveObject();
			if(new_go != null) {
				new_go.transform.parent = curScreenLeavesTr;
				new_go.transform.localPosition = new Vector3(25, Random.Range(10, 12), -2);

				new_go.SetActive(true);
				Vector3 target = new Vector3(-25, new_go.transform.localPosition.y - Random.Range(12, 15), -2);
				new_go.transform.DOLocalMoveX(target.x, 20).OnComplete(() => FadeOutLeave(new_go)).SetEase(Ease.OutExpo);
				new_go.transform.DOLocalMoveY(target.y, Random.Range(12, 15));
				new_go.transform.DORotate(new Vector3 (Random.Range(0,360), Random.Range(0,360), Random.Range(0,360)), 3).SetLoops(-1,LoopType.Incremental);
				new_go.transform.DOPlay();
				new_go.GetComponent<SpriteRenderer>().material.DOFade(1, 0.2f);
				
				if(curPhase == GAMEPhase.goblin_run) {
					new_go.GetComponent<CircleCollider2D>().enabled = true;
				} else {
					new_go.GetComponent<CircleCollider2D>().enabled = false;
				}
			}
			curSpawnTimer = 0;
		}
	}

	// ------------------------------------  Pool Method  ------------------------------------  //
	// Light
	private GameObject GetLightObject() {
		if(lightsPoolTr.childCount > 0) {
			return lightsPoolTr.GetChild(0).gameObject;
		} else {
			return null;
		}
	}
	private GameObject GetBubbleObject() {
		if(bubblesPoolTr.childCount > 0) {
			return bubblesPoolTr.GetChild(0).gameObject;
		} else {
			return null;
		}
	}

	private GameObject GetLeaveObject() {
		if(leavePoolTr.childCount > 0) {
			return leavePoolTr.GetChild(0).gameObject;
		} else {
			return null;
		}
	}

	/// <summary>
	/// The collider goes off at once so a fading leaf cannot be counted twice. Killing transform
	/// tweens leaves the material fade running, and the leaf returns to the pool after 1 s.
	/// </summary>
	private void FadeOutLeave(GameObject _go) {
		DOTween.Kill(_go.transform);
		_go.GetComponent<CircleCollider2D>().enabled = false;
		_go.GetComponent<SpriteRenderer>().material.DOFade(0, 1).OnComplete(() => PutLeaveToPool(_go));
	}

	private void PutLeaveToPool(GameObject _go) {
		_go.SetActive(false);
		_go.transform.parent = leavePoolTr;
	}

	/// <summary>
	/// Unlike leaves, lights go back to the pool at once with no fade.
	/// </summary>
	private void FadeOutLight(GameObject _go) {
		DOTween.Kill(_go.transform);
		_go.GetComponent<CircleCollider2D>().enabled = false;
		_go.GetComponent<ParticleSystem>().Stop();
		PutLightToPool(_go);
	}

	private void PutLightToPool(GameObject _go) {
		_go.SetActive(false);
		_go.transform.parent = lightsPoolTr;
	}

	/// <summary>
	/// Bubbles also return at once, so a loop emptying the container must keep reading child 0.
	/// </summary>
	private void FadeOutBubble(GameObject _go) {
		_go.GetComponent<CircleCollider2D>().enabled = false;
		DOTween.Kill(_go.transform);
		_go.GetComponent<ParticleSystem>().Stop();
		PutBubbleToPool(_go);
	}

	private void PutBubbleToPool(GameObject _go) {
		_go.SetActive(false);
		_go.transform.parent = bubblesPoolTr;
	}
	#endregion
}
