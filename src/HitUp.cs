/*
 * Runs a five-by-five board of numbered blocks, where tapping a block merges its connected group
 * of equal values into it. Update turns a click into a cell and passes OnBlockHit to that Block's
 * OnHit. OnBlockHit finds the group by breadth-first search and sends every other member along its
 * search path, with OnDelArrive as callback. The last arrival removes the members, raises the
 * tapped block, adds to the score and calls Tidy, whose falls report to OnFallEnd until EndMove
 * runs. The moving counter gates each stage, and canClick stays false from the start of a merge
 * until EndMove finds a legal move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HitUp : MonoBehaviour
{
    public const int Size = 5;

    /// <summary>
    /// Only the first HitUp whose Awake runs claims this; later ones leave it as it is.
    /// </summary>
    public static HitUp instance;

    public GameObject blockPrefab;
    public GameObject flyScorePrefab;
    public Material particleMaterial;
    public AudioClip btnUpSnd;
    public Text scoreText;

    // Index = row * Size + column, row 0 at the bottom.
    [HideInInspector]
    public Block[] blocks = new Block[Size * Size];

    protected bool canClick;
    int score;
    int moving;
    /// <summary>
    /// Filled in search order by OnBlockHit and read again by OnDelArrive; index 0 is always the
    /// tapped cell.
    /// </summary>
    List<int> group = new List<int>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Update()
    {
        if (canClick && Input.GetMouseButtonDown(0))
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            // Rounds to the nearest cell, with halves going up: 1.5 gives 2, -0.4 gives 0, and
            // -0.6 gives -1, which the range check drops.
            int col = (int)Math.Floor(pos.x + 0.5f);
            int row = (int)Math.Floor(pos.y + 0.5f);
            if (col >= 0 && col < Size && row >= 0 && row < Size)
            {
                blocks[row * Size + col].OnHit(OnBlockHit);
            }
        }
    }

    public void PlayBtnUpSnd()
    {
        GetComponent<AudioSource>().PlayOneShot(btnUpSnd);
    }

    // With restore, deals the board and score that SaveGameData kept, if there are any.
    public virtual void ReNew(bool restore = false)
    {
        // A board is restored only when the score key exists, and any block key it lacks reads as
        // 0. Fresh cells get 1 to 3, since Range's upper bound is exclusive.
        bool saved = restore && PlayerPrefs.HasKey("score");
        int[] values = new int[blocks.Length];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = saved ? PlayerPrefs.GetInt("block" + i) : UnityEngine.Random.Range(1, 4);
        }
        Deal(values, saved ? PlayerPrefs.GetInt("score") : 0);
    }

    public bool GetCanClick()
    {
        return canClick;
    }

    public void SaveGameData()
    {
        for (int i = 0; i < blocks.Length; i++)
        {
            PlayerPrefs.SetInt("block" + i, blocks[i].blockValue);
        }
        PlayerPrefs.SetInt("score", score);
    }

    protected void Deal(int[] values, int newScore)
    {
        for (int i = 0; i < blocks.Length; i++)
        {
            if (blocks[i] != null)
            {
                Destroy(blocks[i].gameObject);
            }
            NewBlock(i, values[i]);
        }
        score = newScore;
        scoreText.text = score.ToString();
        canClick = true;
    }

    Block NewBlock(int idx, int val)
    {
        Block block = Instantiate(blockPrefab, transform).GetComponent<Block>();
        block.transform.position = CellPosition(idx);
        block.hitUp = this;
        block.Init(idx, val);
        blocks[idx] = block;
        return block;
    }

    Vector3 CellPosition(int idx)
    {
        return transform.position + new Vector3(idx % Size, idx / Size, 0);
    }

    IEnumerable<int> Neighbours(int idx)
    {
        int col = idx % Size;
        // Up and down are tried by adding or subtracting Size and dropped if off the board. Left
        // and right become -1 at the edges, so the filter drops them. Index 5 (column 0, row 1)
        // gives 0, 10 and 6.
        return new[] { idx - Size, idx + Size, col > 0 ? idx - 1 : -1, col < Size - 1 ? idx + 1 : -1 }.Where(n => n >= 0 && n < blocks.Length);
    }

    // Every other member of the group moves back along the search to the tapped cell.
    void OnBlockHit(int idx, int val)
    {
        // from holds each found cell's predecessor in the search, or -1 for cells not yet found;
        // the tapped cell points to itself, which ends the walks below.
        int[] from = new int[blocks.Length];
        Array.Fill(from, -1);
        from[idx] = idx;
        group.Clear();
        group.Add(idx);
        for (int i = 0; i < group.Count; i++)
        {
            foreach (int next in Neighbours(group[i]))
            {
                if (from[next] < 0 && blocks[next].blockValue == val)
                {
                    from[next] = group[i];
                    group.Add(next);
                }
            }
        }
        if (group.Count < 2)
        {
            return;
        }
        canClick = false;
        // Set before any member starts moving, so no arrival can bring the count to zero early.
        moving = group.Count - 1;
        blocks[idx].RenderLayerUp();
        for (int i = 1; i < group.Count; i++)
        {
            Block block = blocks[group[i]];
            int stop = group[i];
            do
            {
                stop = from[stop];
                // Prepending builds the path tapped cell first: a member at 12, found via 7 and 2
                // from tapped cell 1, gets the positions of 1, 2 and 7.
                block.movePath.Insert(0, CellPosition(stop));
            }
            while (stop != idx);
            block.DoDel(idx, OnDelArrive);
        }
    }

    void OnDelArrive(int coreIdx, int idx)
    {
        if (--moving > 0)
        {
            return;
        }
        for (int i = 1; i < group.Count; i++)
        {
            Destroy(blocks[group[i]].gameObject);
            blocks[group[i]] = null;
        }
        Block core = blocks[coreIdx];
        core.RenderLayerDown();
        core.BlockValUp();
        core.PlayParticle(particleMaterial);
        // Uses the value after BlockValUp: a group of three whose tapped block rises to 4 gains
        // 12.
        int gain = core.blockValue * group.Count;
        score += gain;
        scoreText.text = score.ToString();
        FlyScore fly = Instantiate(flyScorePrefab, transform).GetComponent<FlyScore>();
        fly.transform.position = core.transform.position;
        fly.SetScore(gain, core.blockColor);
        Tidy();
    }

    // Blocks above a gap fall one stop a cell and new ones flip in at the top.
    void Tidy()
    {
        List<Block> falls = new List<Block>();
        for (int col = 0; col < Size; col++)
        {
            int target = col;
            for (int idx = col; idx < blocks.Length; idx += Size)
            {
                Block block = blocks[idx];
                if (block == null)
                {
                    continue;
                }
                if (target != idx)
                {
                    // The path holds every cell from the new one up to just below the old one: a
                    // block falling from 17 to 7 gets 7 and 12.
                    for (int stop = target; stop < idx; stop += Size)
                    {
                        block.movePath.Add(CellPosition(stop));
                    }
                    blocks[idx] = null;
                    blocks[target] = block;
                    block.Init(target);
                    falls.Add(block);
                }
                target += Size;
            }
            // Cells left above the kept blocks get new values of 1 to 3; they are not counted in
            // moving.
            for (; target < blocks.Length; target += Size)
            {
                NewBlock(target, UnityEngine.Random.Range(1, 4)).RotateBlock(90);
            }
        }
        moving = falls.Count;
        foreach (Block block in falls)
        {
            block.TidyMove(OnFallEnd);
        }
        if (moving == 0)
        {
            EndMove();
        }
    }

    void OnFallEnd(int coreIdx, int idx)
    {
        if (--moving == 0)
        {
            EndMove();
        }
    }

    // Clicks come back while some two neighbours match; else the game is over and they stay blocked.
    protected virtual void EndMove()
    {
        canClick = Enumerable.Range(0, blocks.Length).Any(i => Neighbours(i).Any(next => blocks[next].blockValue == blocks[i].blockValue));
        if (canClick)
        {
            return;
        }
        // The highest value; on a tie OrderByDescending keeps index order, so the lowest index
        // wins.
        Block top = blocks.OrderByDescending(b => b.blockValue).First();
        // Only a strictly higher score replaces the best, and an unset best reads as 0.
        bool isBestScore = score > PlayerPrefs.GetInt("bestScore");
        if (isBestScore)
        {
            PlayerPrefs.SetInt("bestScore", score);
        }
        GameController.instance.GameOverUI.GetComponent<GameOverDlg>().Init(score, top.blockColor, top.blockValue, isBestScore);
    }
}
