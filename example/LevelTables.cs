using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The numbers a level's scene needs that no code gives, one table per level id: how many members
/// each of its LevelBaseN's `&lt;prefix&gt;List` fields holds (the scene's &lt;prefix&gt;1..n), and the
/// tags of the elements that need them ("break", or "fw" with the name of the element the hit is
/// passed to). Worked out from the level scripts; the comment says where from.
/// </summary>
public static class LevelTables
{
    public class Table
    {
        public Dictionary<string, int> lists = new Dictionary<string, int>();
        public Dictionary<string, Tag[]> tags = new Dictionary<string, Tag[]>();
        /// <summary>Elements set apart from the grid, at these positions.</summary>
        public Dictionary<string, Vector3> places = new Dictionary<string, Vector3>();
        /// <summary>Laser elements (laserMaxLength set) by the ball they hang from; the ball's turn aims them.</summary>
        public Dictionary<string, string> lasers = new Dictionary<string, string>();
        /// <summary>A crane camera (its level script sets cameraCrane) and the crane it rides on, so the view turns with it.</summary>
        public Dictionary<string, string> cranes = new Dictionary<string, string>();
    }

    /// <summary>
    /// Level 8's balls turn by their yaw only (the crane's euler y, within its camera's limits), and
    /// a beam runs along the ball's local x (CameraControls casts along transform.right). The
    /// receivers lie 10 units from a ball on the yaw that aims it at them: l1..l4 and r2 from the
    /// left ball (140..250), r1..r4 from the right one (140..225); r2, which both reach, on both lines.
    /// </summary>
    public static readonly Dictionary<string, float> leftBallYaws = new Dictionary<string, float> { ["l1"] = 150f, ["l2"] = 165f, ["l3"] = 180f, ["l4"] = 195f, ["r2"] = 225f };
    public static readonly Dictionary<string, float> rightBallYaws = new Dictionary<string, float> { ["r2"] = 150f, ["r3"] = 175f, ["r4"] = 195f, ["r1"] = 215f };

    /// <summary>The balls and receivers, 100 units below the grid, where no beam meets anything else.</summary>
    static Dictionary<string, Vector3> level8Places()
    {
        Vector3 left = new Vector3(0f, -100f, 30f), right = left + beam(leftBallYaws["r2"]) - beam(rightBallYaws["r2"]);
        // The left ball at rest (yaw 0) aims at laserSecond, a beam no script taps or reads a hit on.
        Dictionary<string, Vector3> places = new Dictionary<string, Vector3> { ["smallBallLeft"] = left, ["smallBallRight"] = right, ["laserSecond"] = left + beam(0f) };
        foreach (KeyValuePair<string, float> aim in leftBallYaws) {
            places[aim.Key] = left + beam(aim.Value);
        }
        foreach (KeyValuePair<string, float> aim in rightBallYaws) {
            places[aim.Key] = right + beam(aim.Value);
        }
        return places;
    }

    static Vector3 beam(float yaw) { return Quaternion.Euler(0f, yaw, 0f) * Vector3.right * 10f; }

    public static Tag forward(string target) { return new Tag { name = "fw", properties = new[] { target } }; }

    public static readonly Dictionary<int, Table> levels = new Dictionary<int, Table> {
        // gList: the 25-entry masks; bpPlacementList: 12 slots (comment on weightsCorrectMask);
        // item_bpList: bp1..bp5 (Items enum); bList: b1..b4; camUpViaList: the via path to camUp.
        [5] = new Table { lists = { ["b"] = 4, ["bpPlacement"] = 12, ["camUpVia"] = 2, ["g"] = 25, ["item_bp"] = 5 } },
        // Every member is also a field: gateFirstRot_1..7, gateSecondRot_1..20, l1..4, p1c1..4, p2c1..4, r1..4.
        [8] = new Table { lists = { ["gateFirstRot_"] = 7, ["gateSecondRot_"] = 20, ["l"] = 4, ["p1c"] = 4, ["p2c"] = 4, ["r"] = 4 },
            places = level8Places(), lasers = { ["smallBallLaserLeft"] = "smallBallLeft", ["smallBallLaserRight"] = "smallBallRight" },
            cranes = { ["camLeftBall"] = "smallBallLeft", ["camRightBall"] = "smallBallRight" } },
        // monolith1..21 (13-15 are not named; 14 is monolithstatic14), placedStick2..19 by slot number.
        [9] = new Table { lists = { ["monolith"] = 21, ["placedStick"] = 19 } },
        // g/h/j/b: the 9 slots of a hintMap row (hintMap[row * 9 + i]); blinkShort/Long1..4.
        [10] = new Table { lists = { ["blinkLong"] = 4, ["blinkShort"] = 4, ["b"] = 9, ["g"] = 9, ["h"] = 9, ["j"] = 9 } },
        // Pillars p1c..p4c 1..5 (3 unnamed), laser1..4, rotators r1..4 (r1 unnamed).
        [11] = new Table { lists = { ["laser"] = 4, ["p1c"] = 5, ["p2c"] = 5, ["p3c"] = 5, ["p4c"] = 5, ["r"] = 4 } },
        // hand1..3, item_symbol1..6 (the six symbol slots), upS1..7; symbolFw passes taps to item_symbol3.
        [12] = new Table { lists = { ["hand"] = 3, ["item_symbol"] = 6, ["upS"] = 7 }, tags = { ["symbolFw"] = new[] { forward("item_symbol3") } } },
        // b1..3, fd1..4, k1o..k4o 1..20 (the cells of each 20-cell puzzle), LRotation1..6.
        [13] = new Table { lists = { ["b"] = 3, ["fd"] = 4, ["k1o"] = 20, ["k2o"] = 20, ["k3o"] = 20, ["k4o"] = 20, ["LRotation"] = 6 } },
        // ball1r1..3, k1b..k4b 1..4.
        [14] = new Table { lists = { ["ball1r"] = 3, ["k1b"] = 4, ["k2b"] = 4, ["k3b"] = 4, ["k4b"] = 4 } },
        // b/r/rs: 9 swinging stones (stamps has 9); c: 5 pie slots (placed); ss: 18 scales pans;
        // item_pie1..5, lock1..4, rotatorHint1..3, blinkShort/Long1..4.
        [15] = new Table { lists = { ["blinkLong"] = 4, ["blinkShort"] = 4, ["b"] = 9, ["c"] = 5, ["item_pie"] = 5, ["lock"] = 4, ["r"] = 9, ["rotatorHint"] = 3, ["rs"] = 9, ["ss"] = 18 },
            cranes = { ["camDeviceD"] = "deviceDCrane" } },
        // LevelBase17 has no lists.
        [17] = new Table(),
        // The auto-camera view: autoCamera and the notes only.
        [102] = new Table(),
    };
}
