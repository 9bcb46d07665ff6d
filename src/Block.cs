/*
 * Shows one numbered, coloured game tile and animates it. All blocks share one digit-sprite array,
 * loaded from Resources on first need. A caller fills movePath, then calls DoDel or TidyMove. The
 * block walks the waypoints from the last entry back to the first. Each leg is one MoveToPos
 * coroutine whose end callback removes the reached point and starts the next leg. When the list
 * empties, endcall receives coreidx (or -1 for TidyMove) and blockIdx.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour
{
    public SpriteRenderer srNumber;
    public HitUp hitUp;
    public int blockValue;
    public int blockIdx;
    public Color32 blockColor;

    SpriteRenderer srBlock;

    /// <summary>
    /// Static, so every Block reads the same array; it is filled once and then reused.
    /// </summary>
    public static Sprite[] numSprites = null;

    [HideInInspector]
    public List<Vector3> movePath;


    public ParticleSystem particle;
    public float moveTime = 0.2f;

    public static uint[] blockColors =
    {
        0X00AA90FF,
        0XFB9966FF,
        0X2EA9DFFF,
        0X8B81C3FF,
        0XFFB11BFF,
        0X7BA23FFF,
        0XC1328EFF,
        0XBDC0BAFF,
        0XA8D8B9FF,
        0XE1A679FF,
        0X81C7D4FF,
        0X986DB2FF,
        0X405B55FF,
        0XF7D94CFF,
        0XF596AAFF,
        0X89916BFF,
        0X5DAC81FF,
        0XEB7A77FF,
        0X64363CFF,
        0X7B90D2FF,
        0XFAD689FF,
        0XE03C8AFF,
        0X86C166FF,
        0X8F77B5FF,
        0X66BAB7FF,
        0XFFFFFFFF,
    };

    void Awake()
    {
        if (numSprites == null)
        {
            numSprites = Resources.LoadAll<Sprite>("Numbers");
        }
        srBlock = GetComponent<SpriteRenderer>();
        movePath = new List<Vector3>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static Sprite GetNumSprite(int val)
    {
        if (numSprites == null)
        {
            numSprites = Resources.LoadAll<Sprite>("Numbers");
        }
        return numSprites[val];
    }

    public static Color32 ColorHex2Color32(uint c)
    {
        // Unpacks 0xRRGGBBAA with red in the top byte; for example 0x11223344 gives r=0x11,
        // g=0x22, b=0x33, a=0x44.
        return new Color32((byte)(c >> 24), (byte)((c & 0XFF0000) >> 16), (byte)((c & 0XFF00) >> 8), (byte)(c & 0XFF));
    }


    public void Init(int idx, int? v = null)
    {
        blockIdx = idx;
        if (v != null)
        {
            // The colour index wraps modulo Length-1 (25), so v=27 picks entry 2. The sprite index
            // uses the raw value, so numSprites needs at least v+1 entries.
            blockColor = ColorHex2Color32(blockColors[v.Value % (blockColors.Length - 1)]);
            srBlock.color = blockColor;
            srNumber.sprite = numSprites[v.Value];
            blockValue = v.Value;
        }
    }

    public void OnHit(Action<int, int> callback)
    {
        callback(blockIdx, blockValue);
    }

    public void DoDel(int coreidx, Action<int, int> endcall)
    {
        if (movePath.Count > 0)
        {
            // With an empty path nothing moves and endcall is never invoked.
            StartCoroutine(MoveToPos(movePath[movePath.Count - 1], moveTime, OnMoveEnd, coreidx, endcall));
        }
    }

    IEnumerator MoveToPos(Vector3 pos, float time, Action<int, Action<int, int>> callback = null, int coreidx = -1, Action<int, int> endcall = null)
    {
        float dur = 0;
        while (dur < time)
        {
            dur += Time.deltaTime;
            // Lerps from the current position each frame rather than the start, so motion eases
            // out. The snap after the loop guarantees the exact target.
            transform.position = Vector3.Lerp(transform.position, pos, dur / time);
            yield return null;
        }
        transform.position = pos;
        if (callback != null)
        {
            callback(coreidx, endcall);
        }
    }

    void OnMoveEnd(int coreidx, Action<int, int> endcall = null)
    {
        // Drops the waypoint just reached, so the next leg targets the new last entry.
        movePath.RemoveAt(movePath.Count - 1);
        if (movePath.Count > 0)
        {
            StartCoroutine(MoveToPos(movePath[movePath.Count - 1], moveTime, OnMoveEnd, coreidx, endcall));
        }
        else if (endcall != null)
        {
            endcall(coreidx, blockIdx);
        }
    }

    //renderer layer command
    public void RenderLayerUp()
    {
        srBlock.sortingOrder = 3;
        srNumber.sortingOrder = 4;
    }

    public void RenderLayerDown()
    {
        srBlock.sortingOrder = 1;
        srNumber.sortingOrder = 2;
    }

    public void BlockValUp()
    {
        // Clamped at 99; the recolour then wraps the same way as Init. Clearing movePath discards
        // any pending waypoints.
        blockValue++;
        if (blockValue > 99)
        {
            blockValue = 99;
        }
        blockColor = ColorHex2Color32(blockColors[blockValue % (blockColors.Length - 1)]);
        srBlock.color = blockColor;
        srNumber.sprite = numSprites[blockValue];
        movePath.Clear();
    }

    public void TidyMove(Action<int, int> callback)
    {
        // Unlike DoDel there is no empty check, so movePath must hold at least one point here.
        StartCoroutine(MoveToPos(movePath[movePath.Count - 1], moveTime, OnTidyMoveEnd, -1, callback));
    }

    void OnTidyMoveEnd(int idx, Action<int, int> endcall)
    {
        movePath.RemoveAt(movePath.Count - 1);
        if (movePath.Count > 0)
        {
            StartCoroutine(MoveToPos(movePath[movePath.Count - 1], moveTime, OnTidyMoveEnd, -1, endcall));
        }
        else if (endcall != null)
        {
            // idx is always -1 on this path, because TidyMove passes -1.
            endcall(idx, blockIdx);
        }
    }

    public void RotateBlock(float rotdeg, Action<Transform> callback = null)
    {
        StartCoroutine(RotateToAngle(0.5f, rotdeg, callback));
    }

    IEnumerator RotateToAngle(float time, float rotdeg, Action<Transform> callback = null)
    {
        float dur = 0;
        Vector3 tar = new Vector3(0, 0, 0);
        // Starts tilted rotdeg around the y axis and lerps back to zero rotation over the given
        // time, then snaps.
        Vector3 src = new Vector3(tar.x, rotdeg, tar.z);
        transform.eulerAngles = src;
        while (dur < time)
        {
            dur += Time.deltaTime;
            transform.eulerAngles = Vector3.Lerp(src, tar, dur / time);
            yield return null;
        }
        transform.eulerAngles = tar;
        if (callback != null)
        {
            callback(transform);
        }
    }

    public void PlayParticle(Material m)
    {
        particle.GetComponent<Renderer>().material = m;
        // The int overload of Random.Range excludes its max, so 5 to 7 particles are emitted.
        particle.Emit(UnityEngine.Random.Range(5, 8));
    }
}
