/*
 * Controls the goblin from mouse or touch input. While a drag is held, UpdateData_01 walks the
 * goblin toward the pointer; a short tap, or UpdateData_04, makes it jump on release. A jump stops
 * and disables the nav agent and tweens the body to an apex. When that tween completes it calls
 * FallDown, which either slides x while gravity pulls the body down or, if already grounded, calls
 * AllowMove to zero gravity, warp the agent to the body and resume pathing. Landings during a jump
 * are otherwise finished by GoblinManager's collision callbacks, which also start FixJump hops.
 * isJumping blocks a second jump until AllowMove or StopAllJumpTween clears it.
 */
using UnityEngine;
using DG.Tweening;

public class GoblinL3Movement : GoblinManager
{
    //方便計算的數值
    Vector3 touchPos;

    /// <summary>
    /// goblinMoveRange needs two slots because setMoveRange writes indices 0 and 1, so this must
    /// run before ResetData.
    /// </summary>
    public override void InitData()
    {
        goblinMoveRange = new Vector2[2];
    }

    /// <summary>
    /// BasicResetData leaves canPlay false, so input is ignored after a reset until something else
    /// sets it. setMoveRange needs screenBorders to be filled already.
    /// </summary>
    public override void ResetData()
    {
        BasicResetData();

        setMoveRange();
    }

    public override void UpdateData_01()
    {
        if (canPlay)
        {
            //移動模式踢人
            Movement();
        }
    }

    public override void UpdateData_02()
    {
        
    }

    /// <summary>
    /// Runs each frame. The path is refreshed only when not jumping, because UpdateDestination
    /// would re-enable the nav agent that MoveMode_03 turned off for the tween.
    /// </summary>
    public override void UpdateData_03()
    {


        if (!isJumping)//如果沒跳
        {
            UpdateDestination();
        }

        // Raising isUsingMagic makes the next frame switch the Animator to state 101 and clear the
        // flag. If the state is already 101, the flag stays set and the movement animation is not
        // updated.
        if (!isUsingMagic)
        {
            if (gameObject.activeInHierarchy)
            {
                UpdateAnim_01();
            }
        }
        else
        {
            if (goblinAnim.GetInteger("Animation") != 101)
            {
                if (gameObject.activeInHierarchy)
                {
                    UpdateAnim_02();
                }
                isUsingMagic = false;
            }
        }

        // A stuck agent whose target is over 5 units away gets a corrective hop. FixJump(1) shifts
        // the apex x by 6.4 and the fall x by 12.8 from the start.
        if (navAgent.isStuck)
        {
            if (Vector3.Distance(thisTransform.position, moveTarget) > 5f)
            {
                FixJump(1);

            }
        }

        // Without canCheckJump, any jump tween is killed every frame and isJumping is cleared, so
        // jumps cannot run then.
        if (!canCheckJump)
        {
            //停
            StopAllJumpTween();
        }
    }

    public override void UpdateData_04()
    {
        if (canPlay)
        {
            //移動模式踢人
            Movement_01();
        }
    }

    void MoveMode_01()//移動1
    {
        // Target x is the pointer's x clamped 0.5 inside the move range, and y is the range floor.
        // For example, a range of -10..10 with the pointer at 12 gives x 9.5.
        SetDestination(new Vector3(Mathf.Clamp(LevelManager._instance.realPos.x, goblinMoveRange[0].x + 0.5f, goblinMoveRange[1].x - 0.5f), goblinMoveRange[0].y, 0));
        isInControl = true;
    }

    /// <summary>
    /// _type 0 is a launch jump and 1 is a corrective hop. The whole body is skipped while
    /// isJumping is set.
    /// </summary>
    void MoveMode_03(int _type,float _jumpp,float _fallp,Vector3 _targetpos, float _jumpt, float _fallt)//跳躍
    {
        if (!isJumping)
        {
            isJumping = true;
            goblinAnim.speed = 1.8f;

            touchStatus = 0;//狀態無

            isInControl = true;
            Vector3 jump_pos = new Vector3();
            Vector3 fall_pos = new Vector3();
            Vector3 final_pos = new Vector3();
            GetComponent<Rigidbody2D>().gravityScale = 3;//角色重力

            // The agent is stopped and disabled so it does not steer against the tween. AllowMove
            // re-enables it through SetDestination after landing.
            if (navAgent.isActiveAndEnabled)
            {
                navAgent.SetDestination(new Vector2(transform.position.x, transform.position.y));
                navAgent.Stop();
                navAgent.enabled = false;
            }

            // Within 1 unit of the target, faceDir keeps its previous value.
            if ((moveTarget.x - thisTransform.position.x) < -1)
            {
                faceDir = -1;
            }
            else if ((moveTarget.x - thisTransform.position.x) > 1)
            {
                faceDir = 1;
            }

            //0是跳起走,1是跳躍修正
            if (_type==0)
            {
                Debug.Log("Jump");
                // The launch apex is 3 units up and faceDir*_jumpp across, within the full range.
                // Jump passes zero offsets, so from (2,1) the apex is (2,4) and the fall point is
                // (2, floor y), which also becomes moveTarget.
                jump_pos = new Vector3(Mathf.Clamp(thisTransform.position.x + (faceDir * _jumpp), goblinMoveRange[0].x, goblinMoveRange[1].x), transform.position.y + 3f, 0);
                fall_pos = new Vector3(thisTransform.position.x + (faceDir * _fallp), goblinMoveRange[0].y, 0);
                moveTarget = fall_pos;
                // The lambda reads the moveTarget field when the tween completes, not now, so if
                // the target changes mid-jump, FallDown receives the new one.
                thisTransform.DOMove(jump_pos, _jumpt).SetId("GoblinJump").OnComplete(()=>FallDown(fall_pos,moveTarget,_fallt));
                GoblinManager._instance.thisTransform.transform.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 600));
            }
            else if (_type==1)
            {
                // Hop height scales with the recorded slope. FixJump(1) on normal (0.5, 0.866)
                // rises 4*|1.732*0.1|, about 0.69, with x shifted 6.4. When landSlope.x is zero it
                // rises a fixed 0.5.
                if (landSlope.x!=0)
                {
                    jump_pos = new Vector3(Mathf.Clamp(thisTransform.position.x + (faceDir * _jumpp*1.6f), goblinMoveRange[0].x + 0.5f, goblinMoveRange[1].x - 0.5f),_jumpp* Mathf.Abs(landSlope.y/landSlope.x*0.1f) + transform.position.y, 0);
                }
                else
                {
                    jump_pos = new Vector3(Mathf.Clamp(thisTransform.position.x + (faceDir * _jumpp * 1.6f), goblinMoveRange[0].x + 0.5f, goblinMoveRange[1].x - 0.5f), transform.position.y + 0.5f, 0);
                    
                }
                fall_pos = new Vector3(thisTransform.position.x + (faceDir * _fallp*1.6f), goblinMoveRange[0].y, 0);
                // final_pos copies moveTarget now, so later target changes do not reach FallDown,
                // unlike the launch jump. The fall x is not clamped to the range.
                final_pos = moveTarget;
                thisTransform.DOMove(jump_pos, _jumpt).SetId("GoblinFixJump").OnComplete(() => FallDown(fall_pos,final_pos,_fallt + 0.2f));
            }
            
        }
    }

    /// <summary>
    /// Ends a drag. StopAllJumpTween clears isJumping before FallDown, and FallDown at the current
    /// position starts no x tween. The block after it leaves the agent stopped and disabled either
    /// way.
    /// </summary>
    void MoveMode_02()
    {
        isInControl = false;
        if (isJumping)
        {
            //跳中停
            StopAllJumpTween();
            FallDown(transform.position, transform.position,1.0f);
        }
        if (navAgent.isActiveAndEnabled)
        {
            SetDestination(transform.position);
            navAgent.Stop();
            navAgent.enabled = false;
        }
    }

    /// <summary>
    /// Works like MoveMode_02 but also clears canMove. This blocks drag walking and release
    /// handling in Movement until canMove is set again.
    /// </summary>
    public void MoveMode_04()//無論如何都要停，持續修正路徑
    {

        canMove = false;
        isInControl = false;
        if (isJumping)
        {
            StopAllJumpTween();
            FallDown(transform.position, transform.position, 1.0f);
        }
        else
        {
            if (navAgent.isActiveAndEnabled)
            {
                SetDestination(transform.position);
            }
        }
        if (navAgent.isActiveAndEnabled)
        {
            navAgent.Stop();
            navAgent.enabled = false;
        }

    }


    public override void Jump()
    {
        MoveMode_03(0, 0,0, thisTransform.position, 0.5f, 1.0f);
    }

    /// <summary>
    /// _dis scales the offsets. FixJump(0.5) passes 2 and 4, which become 3.2 and 6.4 units after
    /// MoveMode_03's 1.6 factor.
    /// </summary>
    public override void FixJump(float _dis)
    {
        MoveMode_03(1, 4f*_dis,8f*_dis, moveTarget, 1.0f, 1.0f);
    }
    /// <summary>
    /// With zero offsets, the apex stays at the current y when a slope is recorded, or rises 0.5
    /// when landSlope.x is zero. The fall x equals the start x.
    /// </summary>
    public override void StraightFixFall()
    {
        MoveMode_03(1, 0,0, moveTarget, 1.0f, 1.0f);
    }
    public override void ForceToStop()
    {
        touchStatus = 0;//狀態無
        MoveMode_04();
    }
    public override void FixStop()
    {
        touchStatus = 0;//狀態無
        MoveMode_02();
    }

    /// <summary>
    /// A pointer hit tagged UI keeps re-issuing the current moveTarget instead of reading input.
    /// Holding longer than touchTime (0.6 s, set in Awake) or moving the pointer sets touchStatus
    /// to 2, a drag, which walks toward the pointer every frame.
    /// </summary>
    void Movement()//移動模式控制
    {
       

        if (LevelManager._instance.hit.collider != null && LevelManager._instance.hit.transform.tag == "UI")
        {
            if (navAgent.isActiveAndEnabled)
            {
                SetDestination(new Vector2(moveTarget.x, moveTarget.y));
            }
        }
        else
        {
            if (Input.GetMouseButton(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved))
            {
                // touchTimer stops growing once it passes touchTime + 5 seconds.
                if (touchTimer < touchTime + 5)
                {
                    touchTimer += Time.deltaTime;
                }
                if (touchTimer > touchTime || LevelManager._instance.touchPos != LevelManager._instance.prioTouchPos)
                {
                    touchStatus = 2;//狀態拖曳
                }
            }

            if (touchStatus == 2)
            {
                runTimer += Time.deltaTime;

                if (canMove && !isJumping)
                {
                    MoveMode_01();
                }

            }
        }


        if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))//放開
        {
            if (touchStatus == 2)
            {
                if (canMove && !isJumping)
                {
                    FixStop();
                }
                isInControl = false;

            }
            else
            {
                // A tap falls through to Movement_01, which sees the same release this frame and
                // jumps unless GameSceneManager flagged a UI hit.
                if (canMove)
                {
                    Movement_01();
                }
            }
            runTimer = 0;
            touchTimer = 0;
            touchStatus = 0;//回復正常狀態
        }

    }

    /// <summary>
    /// While airborne, gravity pulls the body down and x slides to the fall point if it is over 0.5
    /// units away; GoblinManager.OnCollisionStay2D then finishes the landing. If already grounded,
    /// the jump ends at once.
    /// </summary>
    void FallDown(Vector3 _falldownpos, Vector3 _targetpos, float _t)
    {
        Debug.Log("FallDown");
        goblinAnim.speed = 0.5f;
        isInControl = false;
        

        if (!isOnGround)
        {
            GetComponent<Rigidbody2D>().gravityScale = 3;

            if (Mathf.Abs(_falldownpos.x - transform.position.x) > 0.5f)
            {
                thisTransform.DOMoveX(_falldownpos.x, _t).SetId("GoblinFall");
            }
        }
        else
        {
            AllowMove(_targetpos);
        }

    }

    /// <summary>
    /// Ends a jump. Zero gravity hands the body back to the agent, and Warp snaps the agent to
    /// where the physics left it. The goblin keeps walking only when isMovingToNext is set and the
    /// target is at a different x; otherwise it holds position.
    /// </summary>
    public override void AllowMove(Vector3 _targetpos)
    {
        goblinAnim.speed = 1;
        isJumping = false;
        GetComponent<Rigidbody2D>().gravityScale = 0;
        if (isMovingToNext)
        {
            if (_targetpos.x != transform.position.x)
            {
                Debug.Log("Keep Moving");
                navAgent.Warp(new Vector2(transform.position.x, transform.position.y));
                SetDestination(_targetpos);
            }
            else
            {
                Debug.Log("Stay");
                navAgent.Warp(new Vector2(transform.position.x, transform.position.y));
                SetDestination(transform.position);
            }
        }
        else
        {
            Debug.Log("Stay");
            navAgent.Warp(new Vector2(transform.position.x, transform.position.y));
            SetDestination(transform.position);
        }
        
    }
    /// <summary>
    /// hitOnUI is cleared on every release, so a UI hit suppresses only one jump.
    /// </summary>
    void Movement_01() //移動模式2控制
    {
        
        if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))//放開
        {
            
            if (!GameSceneManager._instance.hitOnUI)
            {
                Jump();
            }
            GameSceneManager._instance.hitOnUI = false;

        }
    }

}
