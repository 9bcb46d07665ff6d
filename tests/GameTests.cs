/*
 * Drives the example's scene through its text commands and checks the board, score, game-over
 * dialog, sound button and prefab copies. All facts share one scene and the static PlayerPrefs, so
 * those that read the board set it up first with Restore or "new".
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One scene, built by the example, for the whole run: the scripts keep statics.
public class GameTests
{
    static readonly GameController game;

    /// <summary>
    /// One frame after building lets Start run before any fact.
    /// </summary>
    static GameTests()
    {
        game = Program.BuildScene();
        Engine.Frame(0.05f);
    }

    static HitUp Table => game.GameTable.GetComponent<HitUp>();

    static int[] Values(HitUp table) => table.blocks.Select(b => b.blockValue).ToArray();

    static void Run(string command)
    {
        Program.Do(command);
        Program.Settle();
    }

    // Saves a board as the game does and continues it; no two neighbours of the checkerboard match.
    static int[] Restore(params (int idx, int val)[] cells)
    {
        // (row + column) % 2 + 1 gives 1 and 2 alternating, as on a checkerboard, before the
        // overrides are written.
        int[] board = Enumerable.Range(0, Table.blocks.Length).Select(i => (i / HitUp.Size + i % HitUp.Size) % 2 + 1).ToArray();
        foreach (var cell in cells)
        {
            board[cell.idx] = cell.val;
        }
        for (int i = 0; i < board.Length; i++)
        {
            PlayerPrefs.SetInt("block" + i, board[i]);
        }
        PlayerPrefs.SetInt("score", 0);
        Run("continue");
        return board;
    }

    [Fact]
    public void LaunchShowsVersionAndSoundState()
    {
        Assert.Equal(Application.version, game.versionText.text);
        Assert.Equal("sndOff", game.sndBtnPauseImg.sprite.name);
    }

    [Fact]
    public void NewGameDealsAFullBoard()
    {
        Run("new");
        Assert.All(Table.blocks, b => Assert.InRange(b.blockValue, 1, 3));
        Assert.Equal("0", Table.scoreText.text);
        Assert.False(game.GameOverUI.activeSelf || game.GameDemoUI.activeSelf || game.gameTableDemo.activeSelf);
    }

    [Fact]
    public void HelpShowsTheDemoAndContinueBringsTheGameBack()
    {
        // Cells 1 and 2 become 3 side by side. Tapping column 1, row 0 merges them into cell 1,
        // and the score of 8 is a block of 4 times a group of two.
        Restore((1, 3), (2, 3));
        Run("tap 1 0");
        int[] board = Values(Table);
        Run("help");
        Assert.False(game.GameTable.activeSelf);
        Assert.Equal(new[] { 1, 1, 2, 3, 3 }, Values(game.gameTableDemo.GetComponent<HitUp>()).Take(5));
        Run("continue");
        Assert.Equal(board, Values(Table));
        Assert.Equal("8", Table.scoreText.text);
    }

    [Fact]
    public void SoundMutesBothTablesAndBack()
    {
        Run("sound");
        Assert.True(game.audioTable.mute && game.audioTableDemo.mute);
        Assert.Equal("sndOn", game.sndBtnPauseImg.sprite.name);
        Run("sound");
        Assert.False(game.audioTable.mute || game.audioTableDemo.mute);
        Assert.Equal("sndOff", game.sndBtnPauseImg.sprite.name);
    }

    [Fact]
    public void TapMergesAGroupButNotALoneBlockAndHelpWaits()
    {
        int[] board = Restore((1, 3), (2, 3), (7, 3));
        // Cell 24 has no equal neighbour on the checkerboard, so the board must stay as it was.
        Run("tap 4 4");
        Assert.Equal(board, Values(Table));
        Program.Do("tap 1 0");
        // Only one frame runs, so the merge is still under way when help is pressed, and the demo
        // is expected to stay hidden.
        Engine.Frame(0.05f);
        Run("help");
        Assert.False(game.gameTableDemo.activeSelf);
        Assert.Equal("12", Table.scoreText.text);
        // The group of cells 1, 2 and 7 merges into cell 1 for 4 × 3 = 12. Column 2 lost cells 2
        // and 7, so the block at 12 falls to 2 and the one at 17 falls to 7.
        Assert.Equal(new[] { 4, board[12], board[17] }, new[] { 1, 2, 7 }.Select(i => Table.blocks[i].blockValue));
        Assert.Equal(7, Table.blocks[7].blockIdx);
        Assert.All(Table.blocks, b => Assert.InRange(b.blockValue, 1, 4));
    }

    [Fact]
    public void GameOverShowsTheDialogAndKeepsTheBestScore()
    {
        PlayerPrefs.SetInt("bestScore", 0);
        // Values 10 to 32 never match, apart from the two 50s at cells 23 and 24. Tapping 24 makes
        // 51 and scores 51 × 2 = 102, and the new block dropped into 23 is 1 to 3, so no pair is
        // left.
        Restore(Enumerable.Range(0, Table.blocks.Length).Select(i => (i, i >= 23 ? 50 : i + 10)).ToArray());
        Run("tap 4 4");
        GameOverDlg dlg = game.GameOverUI.GetComponent<GameOverDlg>();
        Assert.True(dlg.gameObject.activeSelf);
        Assert.Equal("102", dlg.score.text);
        Assert.Equal("51", dlg.blkval.sprite.name);
        Assert.Equal(102, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void BlockAndFlyScoreRules()
    {
        Run("new");
        Block block = Table.blocks[0];
        block.Init(0, 25);
        Assert.Equal(Block.ColorHex2Color32(Block.blockColors[0]), block.blockColor);
        block.Init(0, 99);
        block.BlockValUp();
        Assert.Equal(99, block.blockValue);

        Transform fly = Object.Instantiate(Table.flyScorePrefab, Table.transform).transform;
        fly.GetComponent<FlyScore>().SetScore(0, block.blockColor);
        // A score of 0 is expected to give one digit and the plus icon, with the plus to the left.
        Assert.Equal(2, fly.childCount);
        Assert.Equal("plus", fly.GetChild(1).GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(fly.GetChild(1).localPosition.x < fly.GetChild(0).localPosition.x);
    }
}
