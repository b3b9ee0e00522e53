/*
 * Animates flower meshes by moving each material's texture window across an 8x8 sprite sheet, one
 * cell per step. InitData sets the grid and empties the table. ResetData then registers every
 * grandchild of each screen's Plants object with its own timers. Each Bloom call moves flowers
 * through waiting, blooming, a back-and-forth swing and a return toward the start frame, while
 * ActiveFlower and InactiveFlower switch flowers under one parent into the waiting or sleeping
 * state. Per-flower state is a struct, so every change is copied out, edited and stored back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlowerBloom : MonoBehaviour
{
    /// <summary>
    /// Keys run 0, 1, 2 and on without gaps because InitFlowerTex takes them from flowerNum; the
    /// loops below index the table from 0 to Count-1 and rely on that.
    /// </summary>
    public Dictionary<int, FLOWERInfor> FLOWERMANAGER;
    public float maxFrameX;
    public float maxFrameY;
    public float maxSize;
    public int maxFrame;
    public Vector2 texSize;
    private FLOWERInfor tempInfor;

    private int defaultStartFrame;
    public bool isDone;

    private int flowerNum;
    /// <summary>
    /// One count shared by all flowers, not kept per parent; the third flower to finish blooming
    /// sets isDone and restarts the count at 0.
    /// </summary>
    public int bloomProgress;

    #region Init Data
    public void InitData()
    {
        maxFrameX = 8;
        maxFrameY = 8;
        maxFrame = (int)(maxFrameX * maxFrameY);
        texSize = new Vector2((1 / maxFrameX), (1 / maxFrameY));
        // Evaluates to 7/8 = 0.875, the V offset of the top row; texture V grows upward while
        // frame rows are counted from the top, so row positions are subtracted from this value.
        maxSize = (maxFrameX - 1) / maxFrameX;
        FLOWERMANAGER = new Dictionary<int, FLOWERInfor>();
        defaultStartFrame = 11;
        flowerNum = 0;
    }

    /// <summary>
    /// Searches Screen_0 to Screen_(_screen-1), and the null check covers a screen that has no
    /// Plants child. Dictionary.Add throws on a key already present and only InitData resets
    /// flowerNum, so InitData must run before flowers are registered again.
    /// </summary>
    public void ResetData(int _screen)
    {
        for (int i = 0; i < _screen; i++)
        {
            Transform temptr = transform.Find("Screen_" + i).Find("Plants");
            if (temptr != null)
                InitFlowerTex(temptr);
        }
        isDone = false;
        bloomProgress = 0;
    }
    #endregion

    /// <summary>
    /// The inner index x sets a start delay of 1.6 times x seconds, so the first three flowers of a
    /// group start 0, 1.6 and 3.2 seconds after activation.
    /// </summary>
    private void InitFlowerTex(Transform _tr)
    {
        for (int i = 0; i < _tr.childCount; i++)
        {
            for (int x = 0; x < _tr.GetChild(i).childCount; x++)
            {
                tempInfor.go = _tr.GetChild(i).GetChild(x).gameObject;
                tempInfor.bloom_frame_time = 0.05f;
                tempInfor.swing_frame_time = 0.1f;
                tempInfor.wait_start_time = x + x * 0.6f;
                tempInfor.cur_time = 0;
                // Reading renderer.material gives this renderer its own material instance, so the
                // scale and offset set below affect only this flower.
                tempInfor.renderer = tempInfor.go.GetComponent<MeshRenderer>();
                tempInfor.loop_start_frame = 32;
                tempInfor.cur_frame = defaultStartFrame;
                tempInfor.cur_frame_x = defaultStartFrame % maxFrameX;
                // Frame number to grid cell, for frame 11: x = 11 % 8 = 3 and y = (11 - 3) / 8 =
                // 1, so the offset below is (3/8, 0.875 - 1/8) = (0.375, 0.75).
                tempInfor.cur_frame_y = (defaultStartFrame - tempInfor.cur_frame_x) / maxFrameY;
                tempInfor.can_start_bloom = false;
                tempInfor.prepare_bloom = false;
                tempInfor.finish_bloom = false;
                tempInfor.reviseSwing = false;
                tempInfor.prepare_sleep = false;
                Vector2 offset = new Vector2((tempInfor.cur_frame_x / maxFrameX), (maxSize - tempInfor.cur_frame_y / maxFrameY));
                tempInfor.renderer.material.SetTextureScale("_MainTex", texSize);
                tempInfor.renderer.material.SetTextureOffset("_MainTex", offset);
                FLOWERMANAGER.Add(flowerNum, tempInfor);
                flowerNum++;
            }
        }
    }

    /// <summary>
    /// Each state adds Time.deltaTime to cur_time and acts only once it passes that state's
    /// interval, then zeroes it, so a flower moves at most one frame per call.
    /// </summary>
    public void Bloom()
    {
        for (int i = 0; i < FLOWERMANAGER.Count; i++)
        {
            tempInfor = FLOWERMANAGER[i];
            if (tempInfor.prepare_bloom)
            {
                tempInfor.cur_time += Time.deltaTime;
                if (tempInfor.cur_time > tempInfor.wait_start_time)
                {
                    tempInfor.can_start_bloom = true;
                    tempInfor.prepare_bloom = false;
                    tempInfor.cur_time = 0;
                }
            }
            else if (tempInfor.can_start_bloom)
            {
                tempInfor.cur_time += Time.deltaTime;
                if (tempInfor.cur_time > tempInfor.bloom_frame_time)
                {
                    // From the default start this shows frames 11 to 37, one per bloom_frame_time;
                    // once cur_frame reaches 38 the flower switches to swinging.
                    if (tempInfor.cur_frame < (tempInfor.loop_start_frame + 6))
                    {
                        tempInfor.cur_frame_x = tempInfor.cur_frame % maxFrameX;
                        tempInfor.cur_frame_y = (tempInfor.cur_frame - tempInfor.cur_frame_x) / maxFrameY;

                        Vector2 offset = new Vector2((tempInfor.cur_frame_x / maxFrameX), (maxSize - tempInfor.cur_frame_y / maxFrameY));

                        tempInfor.renderer.material.SetTextureOffset("_MainTex", offset);

                        tempInfor.cur_frame++;
                    }
                    else
                    {
                        tempInfor.finish_bloom = true;
                        tempInfor.can_start_bloom = false;
                        bloomProgress++;
                        if (bloomProgress == 3)
                        {
                            isDone = true;
                            bloomProgress = 0;
                        }
                    }
                    tempInfor.cur_time = 0;
                }
            }
            else if (tempInfor.finish_bloom)
            {
                tempInfor.cur_time += Time.deltaTime;
                if (tempInfor.cur_time > tempInfor.swing_frame_time)
                {
                    // The swing runs forward until cur_frame reaches maxFrame - 1 (63), then
                    // backward until it reaches loop_start_frame + 1 (33), flipping reviseSwing at
                    // each end, so frames 33 to 63 loop.
                    if (!tempInfor.reviseSwing)
                    {
                        if (tempInfor.cur_frame < (maxFrame - 1))
                        {
                            tempInfor.cur_frame_x = tempInfor.cur_frame % maxFrameX;
                            tempInfor.cur_frame_y = (tempInfor.cur_frame - tempInfor.cur_frame_x) / maxFrameY;

                            Vector2 offset = new Vector2((tempInfor.cur_frame_x / maxFrameX), (maxSize - tempInfor.cur_frame_y / maxFrameY));
                            tempInfor.renderer.material.SetTextureOffset("_MainTex", offset);

                            tempInfor.cur_frame++;
                        }
                        else
                        {
                            tempInfor.reviseSwing = true;
                        }
                    }
                    else
                    {
                        if (tempInfor.cur_frame > (tempInfor.loop_start_frame + 1))
                        {
                            tempInfor.cur_frame_x = tempInfor.cur_frame % maxFrameX;
                            tempInfor.cur_frame_y = (tempInfor.cur_frame - tempInfor.cur_frame_x) / maxFrameY;

                            Vector2 offset = new Vector2((tempInfor.cur_frame_x / maxFrameX), (maxSize - tempInfor.cur_frame_y / maxFrameY));

                            tempInfor.renderer.material.SetTextureOffset("_MainTex", offset);

                            tempInfor.cur_frame--;
                        }
                        else
                        {
                            tempInfor.reviseSwing = false;
                        }
                    }
                    tempInfor.cur_time = 0;
                }
            }
            else if (tempInfor.prepare_sleep)
            {
                tempInfor.cur_time += Time.deltaTime;
                if (tempInfor.cur_time > tempInfor.bloom_frame_time)
                {
                    // Steps backward at bloom speed until cur_frame is back at defaultStartFrame,
                    // then clears the last flag, so Bloom stops changing the flower until
                    // ActiveFlower sets prepare_bloom.
                    if (tempInfor.cur_frame > defaultStartFrame)
                    {
                        tempInfor.cur_frame_x = tempInfor.cur_frame % maxFrameX;
                        tempInfor.cur_frame_y = (tempInfor.cur_frame - tempInfor.cur_frame_x) / maxFrameY;

                        Vector2 offset = new Vector2((tempInfor.cur_frame_x / maxFrameX), (maxSize - tempInfor.cur_frame_y / maxFrameY));
                        tempInfor.renderer.material.SetTextureOffset("_MainTex", offset);

                        tempInfor.cur_frame--;
                    }
                    else
                    {
                        tempInfor.prepare_sleep = false;
                    }
                    tempInfor.cur_time = 0;
                }
            }
            // Stores the edited copy; without it the changes to the struct would be lost.
            FLOWERMANAGER[i] = tempInfor;
        }
    }

    public void ActiveFlower(Transform _tr)
    {
        for (int i = 0; i < FLOWERMANAGER.Count; i ++)
        {
            if (FLOWERMANAGER[i].go.transform.parent == _tr)
            {
                tempInfor = FLOWERMANAGER[i];
                tempInfor.prepare_bloom = true;
                FLOWERMANAGER[i] = tempInfor;
            }
        }
    }

    /// <summary>
    /// Clearing finish_bloom lets the else-if chain in Bloom reach the sleep branch; a flower still
    /// waiting or blooming keeps those flags, and those branches are checked first.
    /// </summary>
    public void InactiveFlower(Transform _tr)
    {
        Debug.Log("Inactive Flower");
        for (int i = 0; i < FLOWERMANAGER.Count; i ++)
        {
            if (FLOWERMANAGER[i].go.transform.parent == _tr)
            {
                tempInfor = FLOWERMANAGER[i];
                tempInfor.finish_bloom = false;
                tempInfor.prepare_sleep = true;
                FLOWERMANAGER[i] = tempInfor;
            }
        }
    }

    /// <summary>
    /// Frame numbers count sheet cells left to right, top to bottom, from 0 to maxFrame - 1.
    /// </summary>
    public struct FLOWERInfor
    {
        public GameObject go;
        public float bloom_frame_time;
        public float swing_frame_time;
        public float wait_start_time;
        public float cur_time;
        public MeshRenderer renderer;
        public int loop_start_frame;
        public int cur_frame;
        public float cur_frame_x;
        public float cur_frame_y;
        public bool can_start_bloom;
        public bool prepare_bloom;
        public bool finish_bloom;
        public bool reviseSwing;
        public bool prepare_sleep;
    }
}
