using UnityEngine;
using UnityEngine.UI;

public class GameOverDlg : MonoBehaviour
{
    public Text score;
    public Image blk;
    public Image blkval;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// isbestscore is accepted but not used here. val must be a valid index into the Number
    /// sprites.
    /// </summary>
    public void Init(int score, Color32 c, int val, bool isbestscore)
    {
        gameObject.SetActive(true);
        this.score.text = score.ToString();
        blk.color = c;
        blkval.sprite = Block.GetNumSprite(val);
    }
}
