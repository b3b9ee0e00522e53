/*
 * Base class for the goblin controllers. It holds the state they share, leaves the per-level hooks
 * as empty virtuals, and supplies helpers for nav pathing, animation and tween cleanup. Awake
 * stores the object in the static _instance and sets default speeds. InitScripts must cache the
 * transform, collider, nav agent, model and Animator before BasicResetData or any update runs, and
 * screenBorders must be filled before setMoveRange. Physics callbacks track contact with objects
 * named "Land", start FixJump hops or end jumps through AllowMove, and forward events to
 * LevelManager while its canPlay is set.
 */
using UnityEngine;
using DG.Tweening;

public class GoblinManager : MonoBehaviour
{

    //功能性數值，擁有此腳本的gameobject只能是哥布林,是獨立的
    public static GoblinManager _instance;        //場景單例
    public Vector3 startPos;//初始出生點
    public Transform thisTransform;//順便拖這個過來方便寫的GO本體Transform
    public BoxCollider2D goblinCollider;
    public NavMeshAgent2D navAgent;

    public bool canPlay;//可否遊玩
    public bool canMove;//可否啟動移動
    public bool isInControl;//在控制中
    public bool isUsingMagic;//是否在釋放魔法

    
    /// <summary>
    /// UpdateDestination never sends the agent more than 5 units toward this x at once; miniTargetX
    /// holds the intermediate x.
    /// </summary>
    public Vector3 moveTarget;//遠端目標位置
    public float miniTargetX;//近端目標位置
    public Vector2[] screenBorders;//場景範圍
    /// <summary>
    /// Index 0 holds the left x and the y from screenBorders[2]; index 1 holds the right x and the
    /// y from screenBorders[3]. See setMoveRange.
    /// </summary>
    public Vector2[] goblinMoveRange;//移動範圍
    public bool isMovingToNext;//是否將跑著穿場

    float walkSpeed;//走路速度
    float runSpeed;//跑步速度
    public bool isOnGround;//是否在地面上
    /// <summary>
    /// True on reset and after leaving Land, and cleared at the end of each Land stay frame. In
    /// OnCollisionStay2D it therefore marks the first frame of a fresh landing.
    /// </summary>
    public bool hasLeftGround;//是否真的離開過地面
    public bool isJumping;//是否正在跳躍
    public bool canCheckJump;//是否開始檢查跳躍中
    
    public Transform modelTr;//模型
    public Animator goblinAnim;//模型動畫
    public float faceDir;//面向
    protected float walkAnimSpeed;//走路速度
    protected float runAnimSpeed;//跑步速度
    protected float magicAnimSpeed;//魔法速度
    protected float idleAnimSpeed;//待機速度

    /// <summary>
    /// The contact normal recorded before a corrective hop. It is reset to (0,1) on leaving Land.
    /// </summary>
    protected Vector2 landSlope;//落地斜率

    //數值
    public Camera activeCamera;

    protected float runTime;//多久算跑步
    protected float runTimer;//跑多久了
    protected float touchTime;//觸碰多久算是觸碰
    protected float touchTimer;//觸碰多久
    /// <summary>
    /// In the subclasses' input code, 0 means no touch and 2 means a drag.
    /// </summary>
    protected int touchStatus;//觸碰狀態
    protected Vector3 prioTouchPos;

    public virtual void InitData()
    {
        

    }

    public virtual void ResetData()
    {
        
            
        
        
    }

    public virtual void UpdateData_01()
    {
        
    }

    public virtual void UpdateData_02()
    {
        
    }

    public virtual void UpdateData_03()
    {
       
    }

    public virtual void UpdateData_04()
    {

    }

    public virtual void Jump()
    {

    }
    public virtual void FixJump(float _dis)
    {

    }

    public virtual void StraightFixFall()
    {

    }

    public virtual void AllowMove(Vector3 _targetpos)
    {

    }
    public virtual void ForceToStop()
    {

    }
    public virtual void FixStop()
    {

    }

    private void Awake() 
    {
        
        _instance = this;
        // screenBorders gets the four slots that setMoveRange reads. UpdateAnim_01 applies the
        // walk speed of 2 and the run speed of 10 to the agent.
        screenBorders = new Vector2[4];

        runTime = 3f ;//多久算跑步
        touchTime = 0.6f;//觸碰多久算是觸碰

        walkSpeed = 2f;
        runSpeed = 10f;
        walkAnimSpeed = 1f;
        runAnimSpeed = 1f;
        magicAnimSpeed = 1f;
        idleAnimSpeed = 1f;


        

    }

    

    public void InitScripts()
    {
        thisTransform = transform;
        goblinCollider = transform.GetComponent<BoxCollider2D>();
        navAgent = thisTransform.GetComponent<NavMeshAgent2D>();
        // modelTr is the child named "Goblin", which UpdateAnim_01 rotates to face the target. The
        // Animator is taken from this object itself.
        modelTr = thisTransform.Find("Goblin");
        goblinAnim = thisTransform.GetComponent<Animator>();
        
    }

    /// <summary>
    /// Requires InitScripts first. The agent is disabled before the transform moves to startPos;
    /// SetDestination then re-enables and resumes it, and Warp places it at startPos. Setting
    /// isOnGround false and hasLeftGround true makes the first Land contact count as a landing.
    /// canPlay and canMove end false.
    /// </summary>
    public void BasicResetData()
    {
        faceDir = -1;//面前向

        goblinAnim.SetInteger("Animation", 999);
        navAgent.enabled = false;
        transform.position = startPos;
        SetDestination(startPos);
        navAgent.Warp(startPos);
        
        
        canPlay = false;
        canMove = false;
        isJumping = false;
        isUsingMagic = false;
        
        isOnGround = false;
        hasLeftGround = true;
        canCheckJump = false;
        isMovingToNext = false;
        isInControl = false;
        



        runTimer = 0;//跑了幾秒
        touchTimer = 0;//按了幾秒
        touchStatus = 0;//狀態
    }

    /// <summary>
    /// Only records the target and re-enables the agent. The agent's own destination is set by
    /// UpdateDestination on the next update.
    /// </summary>
    public void SetDestination(Vector3 _pos)//控制目標位置
    {
        moveTarget = _pos;
        miniTargetX = transform.position.x;
        ActiveAndInvokeNavAgent();
        

    }

    protected void UpdateDestination()//路徑
    {
        ActiveAndInvokeNavAgent();

        // Example: at x 0 with target x 12, the agent heads to x 5; at 4 units away it heads
        // straight for the target. y always comes from moveTarget.
        if (Mathf.Abs(transform.position.x - moveTarget.x) > 5)
        {
            if (moveTarget.x > transform.position.x)
            {
                miniTargetX = transform.position.x + 5;
            }
            else
            {
                miniTargetX = transform.position.x - 5;
            }

            navAgent.SetDestination(new Vector2(miniTargetX, moveTarget.y));
        }
        else
        {
            navAgent.SetDestination(new Vector2(moveTarget.x, moveTarget.y));
        }
    }

    /// <summary>
    /// In the guarded branches, speeds and state are written only when the state actually changes.
    /// </summary>
    protected void UpdateAnim_01()//更新移動動畫和方向
    {
        if (isInControl)
        {
            if (isJumping)
            {
                if (goblinAnim.GetInteger("Animation") != 2)
                {
                    goblinAnim.SetInteger("Animation", 2);
                }
            }
            else if (isMovingToNext)
            {
                if (goblinAnim.GetInteger("Animation") != 3)
                {
                    goblinAnim.speed = runAnimSpeed;
                    navAgent.speed = runSpeed;
                    goblinAnim.SetInteger("Animation", 3);
                }

            }
            else
            {
                // Thresholds: over 10 units away runs (state 3, runSpeed), over 1.5 walks (state
                // 0, walkSpeed), and anything closer is idle (state 1). For example, 12 away runs
                // and 5 away walks.
                if (Mathf.Abs(transform.position.x - moveTarget.x) > 10)
                {
                    if (goblinAnim.GetInteger("Animation") != 3)
                    {
                        goblinAnim.speed = runAnimSpeed;
                        navAgent.speed = runSpeed;
                        goblinAnim.SetInteger("Animation", 3);
                    }

                }
                else if (Mathf.Abs(transform.position.x - moveTarget.x) > 1.5f)
                {
                    if (goblinAnim.GetInteger("Animation") != 0)
                    {
                        goblinAnim.speed = walkAnimSpeed;
                        navAgent.speed = walkSpeed;
                        goblinAnim.SetInteger("Animation", 0);
                    }

                }
                else
                {
                    if (goblinAnim.GetInteger("Animation") != 1)
                    {
                        goblinAnim.speed = idleAnimSpeed;
                        navAgent.speed = walkSpeed;
                        goblinAnim.SetInteger("Animation", 1);
                    }
                }
            }
        }
        else
        {



            if (isJumping)
            {
                if (goblinAnim.GetInteger("Animation") != 2)
                {
                    goblinAnim.SetInteger("Animation", 2);
                }
            }
            else if (isMovingToNext)
            {
                if (goblinAnim.GetInteger("Animation") != 3)
                {
                    goblinAnim.speed = runAnimSpeed;
                    navAgent.speed = runSpeed;
                    goblinAnim.SetInteger("Animation", 3);
                }

            }
            else
            {
                // Out of control, the idle state is written every frame without a guard, and the
                // touch timers are reset.
                goblinAnim.speed = idleAnimSpeed;
                navAgent.speed = walkSpeed;
                goblinAnim.SetInteger("Animation", 1);
            }

            runTimer = 0;
            touchTimer = 0;
        }

        // The 1.5-unit dead zone matches the idle threshold, so the model turns only toward a
        // target it would walk or run to. It rotates to y -90 or 90 over 0.5 s.
        if ((moveTarget.x - thisTransform.position.x) < -1.5f)
        {
            faceDir = -1;
            modelTr.DORotate(new Vector3(0, faceDir * 90, 0), 0.5f).SetId("TurnLeft");
        }
        else if ((moveTarget.x - thisTransform.position.x) > 1.5f)
        {
            faceDir = 1;
            modelTr.DORotate(new Vector3(0, faceDir * 90, 0), 0.5f).SetId("TurnRight");
        }
    }

    void StartJump()
    {
        goblinAnim.speed = 0;
    }

    

    /// <summary>
    /// The subclasses call this when isUsingMagic is set and the state is not yet 101.
    /// </summary>
    protected void UpdateAnim_02()//更新魔法動畫和方向
    {
        
                goblinAnim.speed = magicAnimSpeed;
                goblinAnim.SetInteger("Animation", 101);
                
            

    }

    /// <summary>
    /// Clears isJumping even when no tween is running, and kills the three tween ids the subclasses
    /// use. Gravity and the nav agent are left as they are, so callers such as MoveMode_02 follow
    /// with FallDown or AllowMove.
    /// </summary>
    public void StopAllJumpTween()
    {
        isJumping = false;
        if (DOTween.IsTweening("GoblinJump"))
        {
            DOTween.Kill("GoblinJump");
            Debug.Log("Paus Jump");
            
        }
        if (DOTween.IsTweening("GoblinFall"))
        {
            DOTween.Kill("GoblinFall");
            
            Debug.Log("Paus Fall");
        }
        if (DOTween.IsTweening("GoblinFixJump"))
        {
            DOTween.Kill("GoblinFixJump");
            Debug.Log("Paus FixJump");
        }
    }
    public void ActiveAndInvokeNavAgent()
    {
        if (!navAgent.isActiveAndEnabled)
        {
            navAgent.enabled = true;
        }
        // Resume is called every time, even on an agent that was already enabled.
        navAgent.Resume();
    }

    public void setMoveRange()
    {
        // Insets the range 5 units from the left and right borders; for example, borders at x -20
        // and 20 give -15..15.
        goblinMoveRange[0] = new Vector2(screenBorders[0].x + 5f, screenBorders[2].y);
        goblinMoveRange[1] = new Vector2(screenBorders[1].x - 5f, screenBorders[3].y);
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        // Trigger events reach LevelManager only while its canPlay is set.
        if (LevelManager._instance.canPlay)
        {
            LevelManager._instance.CheckTriggerEnter2D(_other);
        }
    }

    private void OnTriggerStay2D(Collider2D _other)
    {

        if (LevelManager._instance.canPlay)
        {
            LevelManager._instance.CheckTriggerStay2D(_other);
        }
    }

    private void OnTriggerExit2D(Collider2D _other)
    {
        if (LevelManager._instance.canPlay)
        {
            LevelManager._instance.CheckTriggerExit2D(_other);
        }

    }

    private void OnCollisionEnter2D(Collision2D _other)
    {
        // Ground is recognized by object name, not by tag or layer.
        if (_other.transform.name == "Land")
        {
            isOnGround = true;
        }
        if (LevelManager._instance.canPlay)
        {
            LevelManager._instance.CheckCollisionEnter2D(_other);
            
        }

    }

    private void OnCollisionStay2D(Collision2D _other)
    {
        if (_other.transform.name == "Land")
        {
            
            isOnGround = true;
            // Contact checks run only while canCheckJump is set, and each contact's normal picks a
            // branch.
            if (canCheckJump)
            {
                foreach (ContactPoint2D _contact in _other.contacts)
                {
                    // Any normal with |x| above 0.1 lands here, whether sloped or vertical. If the
                    // goblin was grounded since the last frame and is under control, the contact
                    // starts a hop: FixJump(1) when over 2 units from the target, else
                    // FixJump(0.5). A fresh landing, or a contact without control while jumping,
                    // ends the jump with AllowMove.
                    if (Mathf.Abs(_contact.normal.x) > 0.1f)//如果地表是直的並且沒有跳躍的檢查工作
                    {
                        if (!hasLeftGround)
                        {
                            if (isInControl)//front touch execute fix jump
                            {
                                // MoveMode_03 sets isJumping, so later contacts in the same frame
                                // skip this.
                                if (!isJumping)
                                {
                                    StopAllJumpTween();
                                    landSlope = _contact.normal;
                                    if (Vector3.Distance(transform.position,moveTarget)>2)
                                    {
                                        FixJump(1);
                                    }
                                    else
                                    {
                                        FixJump(0.5f);
                                    }
                                }
                            }
                            else
                            {
                                if (isJumping)
                                {
                                    StopAllJumpTween();
                                    AllowMove(moveTarget);
                                }
                            }
                        }
                        else
                        {
                            if (isJumping)
                            {
                                StopAllJumpTween();
                                AllowMove(moveTarget);
                            }
                        }
                    }
                    else if (_contact.normal.y > 0.95f) //如果地表是水平的
                    {
                        if (hasLeftGround)
                        {
                            if (isJumping)
                            {
                                StopAllJumpTween();
                                AllowMove(moveTarget);
                            }
                        }
                    }
                    else//如果是斜面並且有跳躍檢查
                    {
                        if (!hasLeftGround)//如果角色是自然著地
                        {
                            if (isInControl)//front touch execute fix jump
                            {
                                if (!isJumping)
                                {
                                    StopAllJumpTween();
                                    landSlope = _contact.normal;
                                    if (Vector3.Distance(transform.position,moveTarget)>2)
                                    {
                                        FixJump(1);
                                    }
                                    else
                                    {
                                        FixJump(0.5f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (isJumping)
                            {
                                StopAllJumpTween();
                                AllowMove(moveTarget);
                            }
                        }
                    }
                }
            }
            // Cleared after the loop, so hasLeftGround is true for at most one Land stay frame per
            // landing.
            hasLeftGround = false;
        }
        if (LevelManager._instance.canPlay)
        {
            LevelManager._instance.CheckCollisionStay2D(_other);
        }

    }

    private void OnCollisionExit2D(Collision2D _other)
    {
        // Exits are ignored while the rigidbody is not simulated.
        if (transform.GetComponent<Rigidbody2D>().simulated)
        {
            if (_other.transform.name == "Land")
            {
                
                isOnGround = false;
                hasLeftGround = true;
                // Leaving Land while not already jumping, for example by walking off a ledge,
                // starts a hop sized by the distance to the target.
                if (canCheckJump)
                {
                    if (!isJumping)
                    {
                        StopAllJumpTween();
                        if (Vector3.Distance(transform.position, moveTarget) > 2)
                        {
                            FixJump(1);
                        }
                        else
                        {
                            FixJump(0.5f);
                        }
                    }
                }
                // Reset after FixJump, so that hop still uses the last recorded normal.
                landSlope = new Vector2(0, 1);

            }
        }

    }
}
