/*
 * Runs the game headlessly from standard input. Start registers the GameScreen loader, loads the
 * scene and lets it play for settle seconds, then Main feeds each input line to Command and prints
 * the state with Print. Commands become simulated pointer frames through Touch, SendMessage calls,
 * InputField text or a key press, and most are followed by settle seconds of frames. Frame steps
 * the engine by one sixtieth of a second and gathers the live LabelGui objects into popups, which
 * Print lists and then empties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvmeTo;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part, what the Unity player does: it registers and loads the GameScreen scene, runs
/// frames of 1/60 s, turns each typed command into touches, button presses, typing or a key, and
/// prints the board after each. PlayerPrefs are saved on quit, as Unity saves them.
/// </summary>
public static class Host
{
    /// <summary>
    /// Run counts in these steps, so Run(settle) plays about 150 frames.
    /// </summary>
    const float frame = 1f / 60;

    /// <summary>
    /// The time a command is given to play out: the score label counts up over 2 seconds.
    /// </summary>
    const float settle = 2.5f;

    /// <summary>
    /// Labels seen since the last Print; a set, so a label alive over many frames is listed only
    /// once.
    /// </summary>
    static readonly HashSet<LabelGui> popups = new HashSet<LabelGui>();

    public static void Main()
    {
        // Start must come first: BlockLayer.instance and the board exist only once the scene has
        // loaded and run.
        Start();
        Print();
        string line;
        // The loop ends at end of input as well as on quit.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Command(line))
                {
                    break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException ||
                                      e is MissingMethodException)
            {
                // Only the four listed kinds of exception are reported and skipped; for example
                // "drag" with no numbers reads past the words array and lands here. Any other
                // exception ends the program.
                Console.WriteLine("? " + e.Message);
            }

            // The state is printed after every line that does not quit, including one that failed.
            Print();
        }

        PlayerPrefs.Save();
    }

    public static void Start()
    {
        // This ties the scene name to GameScreen.Load, and the next line asks for the scene by
        // that name.
        Engine.AddLevel("GameScreen", GameScreen.Load);
        Application.LoadLevel("GameScreen");
        Run(settle);
    }

    /// <summary>
    /// Plays one typed command; false for quit.
    /// </summary>
    public static bool Command(string line)
    {
        // Empty entries are dropped, so doubled spaces still parse and a blank line yields no
        // words, which is the null case below.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "drag":
                // Press on the piece's tray spot, move to the centre of the target square while
                // held, then release, one frame each; "drag 0 3 4" drops the leftmost piece with
                // its root on column 3, row 4.
                Vector3 start = Tray()[int.Parse(words[1])].start_position;
                Vector3 target = Data.MatrixToPosition(int.Parse(words[2]), int.Parse(words[3]), 0);
                Touch(start, true);
                Touch(target, true);
                Touch(target, false);
                break;
            case "tap":
                // Press and release without moving, which BlockNew.Update takes as a turn when
                // rotation is enabled.
                start = Tray()[int.Parse(words[1])].start_position;
                Touch(start, true);
                Touch(start, false);
                break;
            case "click":
                GameObject button = Shown(words[1]);
                // A fourth word becomes the one message argument, typed by Value; "click
                // InputField ClickButton 0" passes the int 0.
                if (words.Length > 3)
                {
                    button.SendMessage(words[2], Value(words[3]));
                }
                else
                {
                    button.SendMessage(words[2]);
                }

                break;
            case "type":
                // The remaining words are joined with single spaces, so runs of spaces in the
                // typed text collapse to one.
                Shown(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                break;
            case "key":
                // An unknown key name throws ArgumentException, which Main reports.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same on any locale; the early return
                // skips the settle time.
                Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "quit":
                return false;
            case null:
                return true;
            default:
                throw new ArgumentException("no command " + words[0]);
        }

        // Each played command gets settle seconds, so the score's two-second count-up has finished
        // before Print reads it.
        Run(settle);
        return true;
    }

    /// <summary>
    /// The tray's pieces, left to right.
    /// </summary>
    public static List<BlockNew> Tray()
    {
        // Sorting by x gives screen order, which stays stable when drop removes a piece from the
        // blocks list.
        return BlockLayer.instance.blocks.OrderBy(block => block.start_position.x).ToList();
    }

    /// <summary>
    /// The squares that hint markers stand on.
    /// </summary>
    public static HashSet<(int, int)> Hints()
    {
        return new HashSet<(int, int)>(Object.FindObjectsOfType<SpriteRenderer>()
            .Where(marker => marker.name == "suggest_cell")
            .Select(marker => Data.PositionToMatrix(marker.transform.position))
            .Select(square => (square.x, square.y)));
    }

    /// <summary>
    /// A piece that fits nowhere is drawn dimmed.
    /// </summary>
    public static bool Dimmed(BlockNew piece)
    {
        // The first square sprite, inactive ones included, stands for the piece;
        // set_color_enable_add dims to alpha 0.4 and restores 1.
        return piece.GetComponentsInChildren<SpriteRenderer>(true)[0].color.a < 1;
    }

    static GameObject Shown(string name)
    {
        // GameObject.Find returns only active objects, so a hidden panel counts as not on the
        // screen.
        return GameObject.Find(name) ?? throw new ArgumentException(name + " is not on the screen");
    }

    static object Value(string word)
    {
        if (bool.TryParse(word, out bool flag))
        {
            return flag;
        }

        // Tried in order bool, int, float: "true" gives a bool, "2" an int, "2.5" a float;
        // anything else throws FormatException.
        return int.TryParse(word, out int number) ? (object) number : float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Touch(Vector3 world, bool held)
    {
        // The world point goes through the main camera to screen space, and one frame runs so that
        // Update sees the new pointer state.
        Input.SetMouse(Camera.main.WorldToScreenPoint(world), held);
        Frame();
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += frame)
        {
            Frame();
        }
    }

    static void Frame()
    {
        Engine.Frame(frame);
        // The rotation counter is a permanent label, so it is left out of the popups.
        popups.UnionWith(Object.FindObjectsOfType<LabelGui>().Where(label => label != BlockLayer.instance.txt_count_rotation));
    }

    /// <summary>
    /// The score and best, the board (. empty, else the colour, * a hint), the tray, the rotation
    /// charges, the open panels with their texts, and the points that popped up.
    /// </summary>
    static void Print()
    {
        BlockLayer layer = BlockLayer.instance;
        Console.WriteLine("score " + layer.Txtscore.text + "   best " + layer.TxtbestScore.text);
        HashSet<(int, int)> hints = Hints();
        // The header is cut to the board's width plus a three-character margin: on an 8 x 8 board
        // it ends at 7, matching rows written as the row digit and two spaces.
        Console.WriteLine("   0123456789"[..(Data.col_row + 3)]);
        for (int j = 0; j < Data.col_row; j++)
        {
            string row = j + "  ";
            for (int i = 0; i < Data.col_row; i++)
            {
                Cell cell = layer.cells[i, j];
                // A hint mark wins over a filled square; a filled square shows its colour id.
                row += hints.Contains((i, j)) ? "*" : cell.gameObject.activeSelf ? cell.idCell.ToString() : ".";
            }

            Console.WriteLine(row);
        }

        List<BlockNew> tray = Tray();
        for (int p = 0; p < tray.Count; p++)
        {
            BlockNew piece = tray[p];
            Console.WriteLine("tray " + p + ": Block" + piece.id + " colour " + piece.id_color + " " +
                              string.Concat(piece.matrix.Select(square => "(" + square.x + "," + square.y + ")")) +
                              (Dimmed(piece) ? " dimmed" : "") +
                              (piece.is_boom ? " bomb" : "") + (piece.boom_button.activeSelf ? " [bomb button]" : ""));
        }

        if (layer.frame_count_rotation.activeSelf)
        {
            Console.WriteLine("rotations " + layer.txt_count_rotation.text);
        }

        foreach (GameObject panel in new[]
                 {
                     layer.video_enable, layer.rate, layer.saveMe, layer.Boom, layer.hightscoreUI, layer.pau,
                     layer.gameOver.gameObject, layer.leaderBoard.gameObject, layer.bInputField.gameObject
                 })
        {
            // activeInHierarchy hides a panel whose parent is inactive, even if the panel itself
            // is switched on.
            if (panel.activeInHierarchy)
            {
                Console.WriteLine("open " + panel.name + string.Concat(panel.GetComponentsInChildren<Text>(false)
                    .Select(text => " [" + text.name + " " + text.text + "]")) + string.Concat(panel
                    .GetComponentsInChildren<InputField>(false).Select(field => " [text " + field.text + "]")));
            }
        }

        foreach (LabelGui popup in popups)
        {
            Console.WriteLine("popup " + popup.text);
        }

        // Emptied so the next printout lists only labels seen after this one.
        popups.Clear();
    }
}
