/*
 * Fills lightColor with a fixed table of numbers chosen by level number and screen index. Each
 * successful call assigns a new array, so any reference a caller kept to the old array still holds
 * the old values. Levels 2, 3 and 7 pick one of five tables by screen. Levels 4 and 5 share one
 * table, and level 6 has its own, both whatever the screen. Any other level, or an unknown screen
 * for the screen-based levels, only writes a log line and leaves lightColor as it was, which is
 * null if it has never been filled.
 */
using UnityEngine;

public class ColorfulLightsConfig : MonoBehaviour {

    /// <summary>
    /// Public and replaced wholesale by GetLightsColor; its length differs by level and screen, so
    /// readers must use Length rather than assume a size.
    /// </summary>
    public float[] lightColor;

    /// <summary>
    /// Nothing is returned; the result is left in lightColor for the caller to read after the call.
    /// </summary>
    public void GetLightsColor (int _lv, int _screen) {
        // The level is checked first; for levels 2, 3 and 7 the screen then selects the table.
        switch (_lv) {
        case 2:
        case 3:
        case 7:
            // Screens 0 to 4 give tables of 8, 9, 10, 11 and 11 entries in that order.
            switch (_screen) {
            case 0:
                // The array is sized to exactly the number of entries written after it, so every
                // slot is set.
                lightColor = new float[8];
                lightColor [0] = 5;
                lightColor [1] = 5;
                lightColor [2] = 2;
                lightColor [3] = 2;
                lightColor [4] = 5;
                lightColor [5] = 8;
                lightColor [6] = 5;
                lightColor [7] = 5;
                break;
            case 1:
                lightColor = new float[9];
                lightColor [0] = 3;
                lightColor [1] = 6;
                lightColor [2] = 2;
                lightColor [3] = 8;
                lightColor [4] = 2;
                lightColor [5] = 3;
                lightColor [6] = 1;
                lightColor [7] = 5;
                lightColor [8] = 5;
                break;
            case 2:
                lightColor = new float[10];
                lightColor [0] = 5;
                lightColor [1] = 8;
                lightColor [2] = 3;
                lightColor [3] = 5;
                lightColor [4] = 5;
                lightColor [5] = 8;
                lightColor [6] = 5;
                lightColor [7] = 3;
                lightColor [8] = 5;
                lightColor [9] = 3;
                break;
            case 3:
                lightColor = new float[11];
                lightColor [0] = 5;
                lightColor [1] = 6;
                lightColor [2] = 2;
                lightColor [3] = 2;
                lightColor [4] = 3;
                lightColor [5] = 6;
                lightColor [6] = 8;
                lightColor [7] = 10;
                lightColor [8] = 12;
                lightColor [9] = 3;
                lightColor [10] = 6;
                break;
            case 4:
                lightColor = new float[11];
                lightColor [0] = 5;
                lightColor [1] = 3;
                lightColor [2] = 3;
                lightColor [3] = 6;
                lightColor [4] = 5;
                lightColor [5] = 8;
                lightColor [6] = 2;
                lightColor [7] = 5;
                lightColor [8] = 3;
                lightColor [9] = 5;
                lightColor [10] = 5;
                Debug.Log ("Wrong Light Color");
                break;
            // Screens outside 0 to 4 reach this branch and keep the previous lightColor.
            default:
                Debug.Log ("Cannot find the color in the screen" + _screen);
                break;
            }
            break;
        // Both levels fall through to one table, so they always get identical values and _screen
        // is ignored.
        case 4:
        case 5:
            // 29 entries; all are whole numbers except entries 8 and 9.
            lightColor = new float[29];
            lightColor [0] = 100;
            lightColor [1] = 3;
            lightColor [2] = 2;
            lightColor [3] = 2;
            lightColor [4] = 100;
            lightColor [5] = 2;
            lightColor [6] = 100;
            lightColor [7] = 1;
            lightColor [8] = 3.5f;
            lightColor [9] = 3.5f;
            lightColor [10] = 3;
            lightColor [11] = 130;
            lightColor [12] = 3;
            lightColor [13] = 3;
            lightColor [14] = 130;
            lightColor [15] = 2;
            lightColor [16] = 2;
            lightColor [17] = 3;
            lightColor [18] = 130;
            lightColor [19] = 130;
            lightColor [20] = 130;
            lightColor [21] = 2;
            lightColor [22] = 2;
            lightColor [23] = 2;
            lightColor [24] = 130;
            lightColor [25] = 2;
            lightColor [26] = 1;
            lightColor [27] = 90;
            lightColor [28] = 200;
            break;
        // Level 6 ignores _screen and always gets the same 61-entry table.
        case 6:
            lightColor = new float[61];
            lightColor [0] = 2;
            lightColor [1] = 10;
            lightColor [2] = 2;
            lightColor [3] = 2;
            lightColor [4] = 5;
            lightColor [5] = 3;
            lightColor [6] = 3;
            lightColor [7] = 8;
            lightColor [8] = 6;
            lightColor [9] = 5;
            lightColor [10] = 3;
            lightColor [11] = 8;
            lightColor [12] = 6;
            lightColor [13] = 8;
            lightColor [14] = 8;
            lightColor [15] = 6;
            lightColor [16] = 6;
            lightColor [17] = 6;
            lightColor [18] = 10;
            lightColor [19] = 2;
            lightColor [20] = 3;
            lightColor [21] = 2;
            lightColor [22] = 2;
            lightColor [23] = 2;
            lightColor [24] = 2;
            lightColor [25] = 2;
            lightColor [26] = 12;
            lightColor [27] = 6;
            lightColor [28] = 5;
            lightColor [29] = 6;
            lightColor [30] = 6;
            lightColor [31] = 8;
            lightColor [32] = 7;
            lightColor [33] = 10;
            lightColor [34] = 8;
            lightColor [35] = 8;
            lightColor [36] = 12;
            lightColor [37] = 8;
            lightColor [38] = 8;
            lightColor [39] = 8;
            lightColor [40] = 10;
            lightColor [41] = 10;
            lightColor [42] = 5;
            lightColor [43] = 5;
            lightColor [44] = 6;
            lightColor [45] = 10;
            lightColor [46] = 5;
            lightColor [47] = 5;
            lightColor [48] = 2;
            lightColor [49] = 2;
            lightColor [50] = 8;
            lightColor [51] = 10;
            lightColor [52] = 8;
            lightColor [53] = 8;
            lightColor [54] = 8;
            lightColor [55] = 8;
            lightColor [56] = 8;
            lightColor [57] = 8;
            lightColor [58] = 8;
            lightColor [59] = 8;
            lightColor [60] = 8;
            break;
        // Unknown levels, including 0, 1 and anything above 7, only log; lightColor is not
        // cleared.
        default:
            Debug.Log ("Cannot find the color in the level " + _lv);
            break;
        }
    }
}
