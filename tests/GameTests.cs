/*
 * Drives the game through Host the way a player does. Each test either seeds a saved game with
 * Resume or starts fresh, then sends text commands (drag, click, tap, type, wait, key) through
 * Play. It then checks the scene through BlockLayer.instance, Host's tray and hint queries, and
 * PlayerPrefs. The constructor gives each test its own temp working directory, empty prefs, a
 * zeroed rotation count and a fixed seed. Parallel runs are off for the assembly because these are
 * process-wide statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the host as a player does: the scene, the frame loop, touches and buttons.
/// Each test starts in a new working directory with PlayerPrefs cleared.
/// </summary>
public class GameTests
{
    /// <summary>
    /// World x of the tray's three slots, left to right; Resume puts saved pieces on them, and a
    /// piece that fails to drop is expected back at its slot's x.
    /// </summary>
    static readonly float[] slots = {-2.10f, 0.05f, 2.15f};

    public GameTests()
    {
        // The stub's Application.dataPath is the current directory, so PlayerPrefs.json, Resources
        // and help_star_1.json are all read and written in this test's own folder.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        // The stub keeps prefs in memory after first use and does not reread the file, so without
        // this an earlier test's entries would survive the directory change.
        PlayerPrefs.DeleteAll();
        // This static outlives a test; the rotation test expects exactly 1 after one video.
        Data.count_rotation = 0;
        // A fixed seed makes every draw through UnityEngine.Random.Range repeat from run to run.
        UnityEngine.Random.InitState(7);
    }

    static BlockLayer Layer
    {
        get { return BlockLayer.instance; }
    }

    /// <summary>
    /// Starts on a saved game, as a player who quit mid-game does: score, the filled squares (in
    /// colour 1) and the tray's pieces (in colours 2, 3, 4, slot by slot).
    /// </summary>
    static void Resume(int score, Func<int, int, bool> filled, params int[] pieces)
    {
        info saved = new info {cells = new List<info.CellData>(), blocks = new List<info.BlockData>()};
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                if (filled(i, j))
                {
                    saved.cells.Add(new info.CellData {x = i, y = j, id_color = 1});
                }
            }
        }

        for (int k = 0; k < pieces.Length; k++)
        {
            saved.blocks.Add(new info.BlockData {x = slots[k], y = -3.8f, id = pieces[k], id_color = 2 + k});
        }

        // Both keys must be set before Host.Start reads the save; calling Resume again overwrites
        // them and restarts, as the scoring test does twice.
        PlayerPrefs.SetInt("Score_cur_3", score);
        PlayerPrefs.SetString("MapData_3", JsonUtility.ToJson(saved, false));
        Host.Start();
    }

    /// <summary>
    /// Every square filled but two in each row and column, side by side down a diagonal: no 3 x 3
    /// fits, a single does.
    /// </summary>
    static bool Diagonal(int i, int j)
    {
        // Row i is empty at j = i and j = i + 1, wrapping to 0 at i = 9, so (9, 9) and (9, 0) are
        // free; each column likewise keeps two empty squares.
        return j != i && j != (i + 1) % 10;
    }

    static bool Empty(int i, int j)
    {
        return false;
    }

    /// <summary>
    /// Square k is cells[k % 10, k / 10], so k = i + 10 j: index 54 is i 4, j 5. An inactive square
    /// shows as '.', an active one as its idCell.
    /// </summary>
    static string Board()
    {
        return string.Concat(Enumerable.Range(0, 100)
            .Select(k => Layer.cells[k % 10, k / 10].gameObject.activeSelf ? Layer.cells[k % 10, k / 10].idCell.ToString() : "."));
    }

    static int Filled()
    {
        return Board().Count(c => c != '.');
    }

    static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Command(command);
        }
    }

    [Fact]
    public void NewGameDealsThreePiecesOnAnEmptyBoardAndShowsTheBest()
    {
        PlayerPrefs.SetInt("BEST3", 120);
        Host.Start();
        Assert.Equal(0, Filled());
        Assert.Equal(3, Layer.blocks.Count);
        Assert.Equal("120", Layer.TxtbestScore.text);
        Assert.Equal("0", Layer.Txtscore.text);
    }

    [Fact]
    public void DropFillsTheSquaresAndScoresThemWhileAPieceThatDoesNotFitGoesBack()
    {
        Resume(0, Empty, 2, 2);
        Play("drag 0 4 5");
        string board = Board();
        // The 2 x 2 dropped at (4, 5) covers i 4–5 and j 5–6; one point a square gives 4, saved
        // under Score_cur_3 at once.
        Assert.Equal(new[] {54, 55, 64, 65}, Enumerable.Range(0, 100).Where(k => board[k] != '.'));
        Assert.Equal("4", Layer.Txtscore.text);
        Assert.Equal(4, PlayerPrefs.GetInt("Score_cur_3"));

        Play("drag 0 5 6", "drag 0 9 9");
        Assert.Equal(4, Filled());
        Assert.Single(Layer.blocks);
        Assert.Equal(slots[1], Layer.blocks[0].transform.position.x, 3);
        Assert.Equal(Data.scale_bottom, Layer.blocks[0].transform.localScale.x, 3);
    }

    [Fact]
    public void OneLineScoresNineASquareAndTwoAtOnceHalfAsMuchAgain()
    {
        Resume(0, (i, j) => j == 0 && i > 1, 6);
        Play("drag 0 0 0");
        Assert.Equal(0, Filled());
        // Eight squares of row j 0 are filled and the piece adds two: 2 placed plus 10 x 9 for the
        // line makes 92.
        Assert.Equal("92", Layer.Txtscore.text);

        Resume(0, (i, j) => j < 2 && i > 1, 2);
        Play("drag 0 0 0");
        Assert.Equal(0, Filled());
        // Two rows of 16 plus a 2 x 2 at the corner: 4 placed plus 20 cleared x 9 x 1.5 = 270
        // makes 274.
        Assert.Equal("274", Layer.Txtscore.text);
    }

    [Fact]
    public void TheTrayRefillsWhenEmptyAndMarksWhatCannotFit()
    {
        Resume(0, Empty, 1);
        Play("drag 0 0 0");
        Assert.Equal(3, Layer.blocks.Count);

        // Only (0, 0) and (1, 0) are free: the 3 x 3 is dimmed, and the one spot of the line of two is
        // marked.
        Resume(0, (i, j) => j > 0 || i > 1, 6, 3);
        Assert.False(Host.Dimmed(Host.Tray()[0]));
        Assert.True(Host.Dimmed(Host.Tray()[1]));
        Assert.Equal(new[] {(0, 0), (1, 0)}, Host.Hints().OrderBy(p => p));
    }

    [Fact]
    public void AMoveIsSavedAtOnceAndResumedAfterAReload()
    {
        Host.Start();
        Play("drag 0 0 0");
        string board = Board();
        string score = Layer.Txtscore.text;
        string tray = string.Join(" ", Host.Tray().Select(piece => piece.id + "/" + piece.id_color));

        Dictionary<string, JsonElement> file =
            JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText("PlayerPrefs.json"));
        info map = JsonUtility.FromJson<info>(file["MapData_3"].GetString());
        // Read from PlayerPrefs.json rather than memory, so the move reached the file at once; on
        // an empty board nothing clears, so the score equals the squares filled.
        Assert.Equal(file["Score_cur_3"].GetInt32(), map.cells.Count);
        Assert.Equal(score, map.cells.Count.ToString());

        Application.LoadLevel("GameScreen");
        Host.Run(2.5f);
        Assert.Equal(board, Board());
        Assert.Equal(score, Layer.Txtscore.text);
        Assert.Equal(tray, string.Join(" ", Host.Tray().Select(piece => piece.id + "/" + piece.id_color)));
    }

    [Fact]
    public void GameOverAfterTheRescueIsDeclinedShowsTheScoreAndEndsTheSave()
    {
        Resume(50, Diagonal, 1, 3);
        // The single at (0, 0) leaves (0, 1) and (9, 0) free, so no line clears and the score goes
        // from 50 to 51; the 3 x 3 then fits nowhere.
        Play("drag 0 0 0");
        Assert.True(Layer.saveMe.activeSelf);
        Play("click BlockLayer SetVisibleSaveMe false", "click BlockLayer GameOver false", "wait 3");
        Assert.True(Layer.gameOver.gameObject.activeSelf);
        Assert.Equal("51", Layer.gameOver.txt_score.text);
        Assert.Equal("51", Layer.gameOver.txt_best.text);
        Assert.Equal(51, PlayerPrefs.GetInt("BEST3"));
        Assert.False(PlayerPrefs.HasKey("Score_cur_3"));

        Play("click GameOver ClickReplay");
        Assert.Equal(0, Filled());
        Assert.Equal(3, Layer.blocks.Count);
    }

    [Fact]
    public void ABoardDeadAtLoadStartsAFreshGame()
    {
        Resume(30, Diagonal, 3);
        // The lone 3 x 3 cannot fit the diagonal board, so loading ends the game: 30 becomes the
        // best and a fresh board follows.
        Host.Run(1);
        Assert.Equal(0, Filled());
        Assert.Equal(3, Layer.blocks.Count);
        Assert.Equal(30, PlayerPrefs.GetInt("BEST3"));
    }

    [Fact]
    public void TheRescueVideoClearsTheTopLeftQuarterOnceAGame()
    {
        Resume(0, Diagonal, 1, 3, 3);
        Play("drag 0 0 0", "click BlockLayer ShowVideoUnityAds 0");
        Assert.False(Layer.saveMe.activeSelf);
        string board = Board();
        // k % 10 < 5 and k / 10 < 5 select i and j below 5, the top-left quarter.
        Assert.DoesNotContain(Enumerable.Range(0, 100), k => k % 10 < 5 && k / 10 < 5 && board[k] != '.');

        // The 3 x 3 fills the corner; the last one fits nowhere, and no second rescue is offered.
        Play("drag 0 0 0");
        board = Board();
        Assert.Equal(9, Enumerable.Range(0, 100).Count(k => k % 10 < 5 && k / 10 < 5 && board[k] != '.'));
        Assert.False(Layer.saveMe.activeSelf);
        Assert.True(Layer.isOver);
    }

    [Fact]
    public void TheBombVideoTurnsTheThreeByThreeIntoABombThatEmptiesWhatItCovers()
    {
        Resume(0, Diagonal, 1, 3);
        Assert.True(Host.Tray()[1].boom_button.activeSelf);
        Play("click Block3 ClickBoom");
        Assert.True(Layer.Boom.activeSelf);
        Play("click BlockLayer ShowVideoUnityAds 2");
        Assert.False(Layer.Boom.activeSelf);
        Assert.True(Host.Tray()[1].is_boom);

        Play("drag 1 0 0");
        string board = Board();
        Assert.DoesNotContain(Enumerable.Range(0, 100), k => k % 10 < 3 && k / 10 < 3 && board[k] != '.');
        // Of the nine squares the bomb covers at (0, 0), the diagonal leaves four filled: (1, 0),
        // (2, 0), (2, 1) and (0, 2). All nine end empty, and the score of 9 matches the squares
        // covered, not the four emptied.
        Assert.Equal("9", Layer.Txtscore.text);
    }

    [Fact]
    public void TheRotationVideoGivesAChargeThatATapSpendsToTurnAPiece()
    {
        Resume(0, Empty, 4);
        Play("click BlockLayer ShowVideoUnityAds 1");
        Assert.Equal(1, Data.count_rotation);
        Assert.True(Layer.frame_count_rotation.activeSelf);

        Play("click BlockLayer CallRotation true", "tap 0");
        // With rotation called, the tap turns the tray piece instead of placing it: its cells
        // become (0, 0), (1, 0), (2, 0), (2, -1), and the charge is spent.
        Assert.Equal(new[] {(0, 0), (1, 0), (2, 0), (2, -1)}, Host.Tray()[0].matrix.Select(p => (p.x, p.y)));
        Assert.Equal(0, Data.count_rotation);
        Assert.Equal(0, Filled());
    }

    [Fact]
    public void PauseStopsDragsUntilResumedAndSwitchesTheMusic()
    {
        Host.Start();
        Assert.True(AdmobController.instance.audiosource.isPlaying);
        Play("click BlockLayer ClickePau", "drag 0 0 0");
        Assert.Equal(0, Filled());

        Play("click Pause ClickMusic");
        Assert.False(AdmobController.instance.audiosource.isPlaying);
        Play("click Pause ClickMusic");
        Assert.True(AdmobController.instance.audiosource.isPlaying);

        Play("click Pause ClickPlay", "drag 0 0 0");
        Assert.False(Layer.pau.activeSelf);
        Assert.NotEqual(0, Filled());
    }

    [Fact]
    public void TheLeaderBoardAsksForANameFirstAndStoresTheTypedOne()
    {
        Host.Start();
        Play("click BlockLayer ClickePau", "click Pause ClickLeaderBoard");
        Assert.True(Layer.bInputField.gameObject.activeSelf);
        Play("click InputField ClickButton 1");
        Assert.Matches("^Player[0-9]+$", PlayerPrefs.GetString("Name"));

        Play("click LeaderBoard ClickRename", "type InputField Ann", "click InputField ClickButton 0");
        Assert.Equal("Ann", PlayerPrefs.GetString("Name"));
        Assert.Equal("Ann", Layer.leaderBoard.txt_name.text);
        Assert.False(Layer.isFirst);
    }

    [Fact]
    public void TheRatePromptComesOnTheFifthStartAndNeverAfterOk()
    {
        for (int start = 1; start <= 5; start++)
        {
            // Layer && uses UnityEngine.Object's bool conversion, false for null, so the check
            // holds before the first scene exists.
            Assert.False(Layer && Layer.rate.activeSelf);
            Host.Start();
        }

        Assert.True(Layer.rate.activeSelf);
        Play("click BlockLayer OkRate");
        for (int start = 1; start <= 5; start++)
        {
            Host.Start();
            Assert.False(Layer.rate.activeSelf);
        }
    }

    [Fact]
    public void KeyQWritesTheBoardAsATutorialLayout()
    {
        Host.Start();
        Play("drag 0 0 0", "key Q");
        // Key Q writes help_star_1.json into the working directory, with as many cells and blocks
        // as the board and tray hold.
        info layout = JsonUtility.FromJson<info>(File.ReadAllText("help_star_1.json"));
        Assert.Equal(Filled(), layout.cells.Count);
        Assert.Equal(Host.Tray().Count, layout.blocks.Count);
    }
}
