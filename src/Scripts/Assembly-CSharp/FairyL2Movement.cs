/*
 * Controls the fairy for one level, steering the NavMeshAgent2D from mouse or single-touch input.
 * UpdateData_01 and UpdateData_04 are alternative input handlers: the first steers toward
 * LevelManager.realPos on both axes, and the second only vertically at the current x. On release
 * each takes the fairy out of control and sends it down. UpdateData_03 finishes a FixFly climb,
 * chooses the animation and restarts FixFly when the agent is stuck. InitData must run before
 * ResetData, because setMoveRange writes into the array that InitData allocates.
 */
using UnityEngine;

public class FairyL2Movement : FairyManager {
    /// <summary>
    /// Holds canMove while a climb runs; UpdateData_03 copies it back once fixY is reached.
    /// </summary>
    private bool preMoveStatus;
    /// <summary>
    /// Height the climb aims for; the climb counts as finished when y is within 0.1 of it.
    /// </summary>
    private float fixY;
    private float fixX;

    public override void InitData () {
        fairyMoveRange = new Vector2[2];
    }

    /// <summary>
    /// screenBorders must already be set, because setMoveRange derives the range from them here.
    /// </summary>
    public override void ResetData () {
        isFixingFly = false;
        BasicResetData ();
        setMoveRange ();
    }

    public override void UpdateData_01 () {
        if (canPlay) {
            Movement ();
        }
    }
    public override void UpdateData_04 () {
        if (canPlay) {
            Movement_01 ();
        }

    }


    public override void UpdateData_02 () {

    }


    /// <summary>
    /// Example: with fixY 8, a y of 7.95 ends the climb. The agent then goes back to moveTarget,
    /// whose y FixFly replaced with fixY, and a fairy out of control starts falling.
    /// </summary>
    public override void UpdateData_03 () {
        if (isFixingFly) {
            ActiveAndInvokeNavAgent ();
            if (Mathf.Abs (transform.position.y - fixY) < 0.1f) {
                Debug.Log ("FinishFixFly");
                isFixingFly = false;
                SetDestination (moveTarget);
                canMove = preMoveStatus;
                preMoveStatus = false;
                if (!isInControl)
                    FallingDown ();
            }
        }

        // If the Animator already holds 101, isUsingMagic stays set and UpdateAnim_01 is skipped
        // until something else clears the flag.
        if (!isUsingMagic) {
            if (transform.gameObject.activeInHierarchy) {
                UpdateAnim_01 ();
            }
        } else {
            if (fairyAnim.GetInteger ("Animation") != 101) {
                if (transform.gameObject.activeInHierarchy) {
                    UpdateAnim_02 ();
                }
                isUsingMagic = false;
            }
        }

        // Repeated stuck reports while climbing do nothing, because FixFly checks isFixingFly
        // first.
        if (navAgent.isStuck) {
            FixFly ();
        }
    }


    /// <summary>
    /// Example: position (2, 1), moveTarget.x 10 and faceDir 1 give a half distance of 4, fixY 4
    /// and fixX 6, and moveTarget becomes (10, 4). The side of the detour follows faceDir, not the
    /// side the target is on.
    /// </summary>
    public override void FixFly () {
        if (!isFixingFly && isInControl) {
            Debug.Log ("FixFly");
            navAgent.Stop ();

            float left_right_distance = Mathf.Abs (transform.position.x - moveTarget.x) * 0.5f;
            fixY = transform.position.y + 3.0f;
            fixX = transform.position.x + faceDir * left_right_distance;
            moveTarget = new Vector2 (moveTarget.x, fixY);
            navAgent.SetDestination (new Vector2 (fixX, fixY));
            isFixingFly = true;
            navAgent.Resume ();


            // When canMove is already false, preMoveStatus keeps its value, which is false after a
            // finished climb.
            if (canMove) {
                preMoveStatus = canMove;
                canMove = false;
            }
            touchStatus = 0;
        }


    }

    /// <summary>
    /// Unlike FixFly, there is no guard on isFixingFly or isInControl, and moveTarget is kept, so
    /// once the climb ends the fairy resumes toward its earlier target. The climb aims 6 units
    /// above the goblin.
    /// </summary>
    public override void FixFlyForGoblin () {
        Debug.Log ("FixFlyForGoblin");
        navAgent.Stop ();

        float left_right_distance = Mathf.Abs (transform.position.x - GoblinManager._instance.transform.position.x) * 0.5f;
        fixY = GoblinManager._instance.transform.position.y + 6.0f;
        fixX = transform.position.x + faceDir * left_right_distance;
        navAgent.SetDestination (new Vector2 (fixX, fixY));
        isFixingFly = true;
        navAgent.Resume ();


        if (canMove) {
            preMoveStatus = canMove;
            canMove = false;
        }
        touchStatus = 0;

    }

    /// <summary>
    /// A grounded fairy stays where it is; an airborne one drifts 3 units in its facing direction
    /// down to the bottom of the move range.
    /// </summary>
    public override void FallingDown () {
        touchStatus = 0;
        if (isOnGround) {
            MoveMode_03 ();
        } else {
            MoveMode_02 ();
        }


    }

    /// <summary>
    /// Disables the agent; the next SetDestination or ActiveAndInvokeNavAgent re-enables it.
    /// </summary>
    public override void ForceToStop () {
        touchStatus = 0;
        MoveMode_04 ();
    }
    public override void UseMagic () {
        touchStatus = 0;
    }

    // 正常接球模式
    private void MoveMode_01 () {

        // x gets an extra 5-unit margin inside fairyMoveRange: a range of -15 to 15 clamps to -10
        // to 10. y is kept 0.5 below the top. When grounded with the target within 2 units
        // vertically, y is held so the fairy walks level.
        isInControl = true;
        if (isOnGround) {
            if (Mathf.Abs (thisTransform.position.y - LevelManager._instance.realPos.y) > 2) {
                SetDestination (new Vector3 (Mathf.Clamp (LevelManager._instance.realPos.x, fairyMoveRange [0].x + 5, fairyMoveRange [1].x - 5), Mathf.Clamp (LevelManager._instance.realPos.y, fairyMoveRange [0].y, fairyMoveRange [1].y - 0.5f), 0));
            } else {
                SetDestination (new Vector3 (Mathf.Clamp (LevelManager._instance.realPos.x, fairyMoveRange [0].x + 5, fairyMoveRange [1].x - 5), thisTransform.position.y, 0));
            }

        } else {
            SetDestination (new Vector3 (Mathf.Clamp (LevelManager._instance.realPos.x, fairyMoveRange [0].x + 5, fairyMoveRange [1].x - 5), Mathf.Clamp (LevelManager._instance.realPos.y, fairyMoveRange [0].y, fairyMoveRange [1].y - 0.5f), 0));
        }
    }
    // 水平落下模式
    private void MoveMode_02 () {
        isInControl = false;
        SetDestination (new Vector3 (thisTransform.position.x + faceDir * 3, fairyMoveRange [0].y, 0));


    }

    // 原地落下模式
    private void MoveMode_03 () {
        isInControl = false;
        SetDestination (thisTransform.position);
    }
    // 静止降落模式
    private void MoveMode_04 () {
        canMove = false;
        isInControl = false;
        if (navAgent.isActiveAndEnabled) {
            navAgent.Stop ();
            navAgent.enabled = false;
        }
    }

    // 原地接球模式
    private void MoveMode_05 () {
        isInControl = true;
        SetDestination (new Vector3 (transform.position.x, Mathf.Clamp (LevelManager._instance.realPos.y, fairyMoveRange [0].y, fairyMoveRange [1].y - 0.5f), 0));

    }

    /// <summary>
    /// Over a UI collider the fairy holds position. Otherwise a press becomes a drag (touchStatus
    /// 2) after 0.6 s of holding or as soon as touchPos differs from prioTouchPos. A touch that is
    /// held still does not count toward the timer, because only the Moved phase is checked.
    /// </summary>
    private void Movement () {
        if (LevelManager._instance.hit.collider != null && LevelManager._instance.hit.transform.tag == "UI") {
            if (navAgent.isActiveAndEnabled) {
                SetDestination (thisTransform.position);
            }
        } else {
            if (Input.GetMouseButton (0) || ((Input.touchCount == 1) && (Input.GetTouch (0).phase == TouchPhase.Moved))) {
                if (touchTimer < touchTime + 5) {
                    touchTimer += Time.deltaTime;
                }
                if ((touchTimer > touchTime) || (LevelManager._instance.touchPos != LevelManager._instance.prioTouchPos)) {
                    touchStatus = 2;
                }

            }

            if (touchStatus == 2) {

                if (isOnGround) {
                    // Capped near runTime + 5 (8 s) so the timer stops growing during a long drag;
                    // it resets while airborne.
                    if (runTimer < runTime + 5) {
                        runTimer += Time.deltaTime;

                    }
                } else {
                    runTimer = 0;
                }

                if (canMove) {
                    MoveMode_01 ();
                }

            }
        }

        // Timers, control and touchStatus are cleared on every release, but the fall starts only
        // if a drag was active and canMove was set.
        if (Input.GetMouseButtonUp (0) || ((Input.touchCount == 1) && (Input.GetTouch (0).phase == TouchPhase.Ended))) {
            if (touchStatus == 2 && canMove) {
                ActiveAndInvokeNavAgent ();
                FallingDown ();
            }
            runTimer = 0;
            touchTimer = 0;
            isInControl = false;
            touchStatus = 0;
        }
    }

    /// <summary>
    /// Same gesture handling as Movement, but it steers vertically with MoveMode_05, drops straight
    /// down on release and clears GameSceneManager.hitOnUI.
    /// </summary>
    private void Movement_01 () {
        if (LevelManager._instance.hit.collider != null && LevelManager._instance.hit.transform.tag == "UI") {
            if (navAgent.isActiveAndEnabled) {
                SetDestination (thisTransform.position);
            }
        } else {
            if (Input.GetMouseButton (0) || ((Input.touchCount == 1) && (Input.GetTouch (0).phase == TouchPhase.Moved))) {
                if (touchTimer < touchTime + 5) {
                    touchTimer += Time.deltaTime;
                }
                if ((touchTimer > touchTime) || (LevelManager._instance.touchPos != LevelManager._instance.prioTouchPos)) {
                    touchStatus = 2;
                }

            }

            if (touchStatus == 2) {

                if (isOnGround) {
                    if (runTimer < runTime + 5) {
                        runTimer += Time.deltaTime;

                    }
                } else {
                    runTimer = 0;
                }

                if (canMove) {
                    MoveMode_05 ();
                }

            }
        }

        if (Input.GetMouseButtonUp (0) || ((Input.touchCount == 1) && (Input.GetTouch (0).phase == TouchPhase.Ended))) {
            if (touchStatus == 2 && canMove) {
                ActiveAndInvokeNavAgent ();
                StraightFallDown ();
            }
            runTimer = 0;
            touchTimer = 0;
            isInControl = false;
            touchStatus = 0;

            GameSceneManager._instance.hitOnUI = false;
        }
    }



    /// <summary>
    /// Keeps the current x and targets the bottom edge of fairyMoveRange.
    /// </summary>
    public override void StraightFallDown () {
        isInControl = false;
        SetDestination (new Vector3 (transform.position.x, fairyMoveRange [0].y, 0));

    }
}
