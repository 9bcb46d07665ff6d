/*
 * Builds a floating "+score" label from digit sprites, parented under this object. SetScore
 * creates one child per digit, least significant first, then a plus sign, so the list runs right
 * to left. It lays the children out leftward and recentres them around the origin. FlyAway then
 * lifts and fades them over one second before destroying the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyScore : MonoBehaviour
{
    List<Transform> scores;
    public float fontSpace;
    public GameObject scoreNumber;
    public Sprite plusIcon;
    Sprite[] scoreSprites;

    // Use this for initialization
    void Awake()
    {
        scores = new List<Transform>();
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public void SetScore(int score, Color32 c)
    {
        int tmp = score;

        if (scoreSprites == null)
        {
            scoreSprites = Resources.LoadAll<Sprite>("Numbers");
        }

        GameObject scoreObj;

        // The ones digit is emitted first; the break after tmp reaches 0 makes a score of 0 still
        // yield one "0" glyph. For 305 the glyphs are 5, 0, 3. A negative score emits no digits.
        while (tmp >= 0)
        {
            scoreObj = Instantiate(scoreNumber, transform);
            scoreObj.GetComponent<SpriteRenderer>().sprite = scoreSprites[tmp % 10];
            scoreObj.GetComponent<SpriteRenderer>().color = c;
            scoreObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            scores.Add(scoreObj.transform);
            tmp /= 10;
            if (tmp == 0)
            {
                break;
            }
        }

        scoreObj = Instantiate(scoreNumber, transform);
        scoreObj.GetComponent<SpriteRenderer>().sprite = plusIcon;
        scoreObj.GetComponent<SpriteRenderer>().color = c;
        scores.Add(scoreObj.transform);

        //init score font position;

        float posx = 0;
        float posadd = 0;
        float posstart = 0;
        for (int i = 0; i < scores.Count; i++)
        {
            if (i > 0)
            {
                posx += -fontSpace;
            }

            // Each glyph steps left by its sprite width divided by 3.5. A gap of fontSpace is
            // added before every glyph but the first, so posx ends as minus the total width.
            posadd = scores[i].GetComponent<SpriteRenderer>().sprite.bounds.size.x / 3.5f;
            if (i == 0)
            {
                // The first glyph is offset by half its own step so the row starts centred on it.
                posstart = -posadd / 2f;
            }
            scores[i].localPosition = new Vector3(posstart + posx, 0, 0);
            posx += -posadd;
        }

        for (int i = 0; i < scores.Count; i++)
        {
            // Subtracting half of the negative posx shifts every glyph right by half the row
            // width, centring the label on the parent.
            scores[i].localPosition = new Vector3(scores[i].localPosition.x - posx / 2f, 0, 0);
        }

        StartCoroutine(FlyAway(1f));
    }

    IEnumerator FlyAway(float time)
    {
        float dur = 0;
        List<Vector3> tars = new List<Vector3>();
        List<Vector3> srcs = new List<Vector3>();
        float alpha = 1;
        SpriteRenderer sr;
        for (int i = 0; i < scores.Count; i++)
        {
            sr = scores[i].GetComponent<SpriteRenderer>();
            srcs.Add(scores[i].position);
            // Each glyph rises by exactly one sprite height from where it started.
            tars.Add(new Vector3(scores[i].position.x, scores[i].position.y + sr.sprite.bounds.size.y, scores[i].position.z));
        }
        while (dur < time)
        {
            dur += Time.deltaTime;
            for (int i = 0; i < scores.Count; i++)
            {
                sr = scores[i].GetComponent<SpriteRenderer>();
                scores[i].position = Vector3.Lerp(srcs[i], tars[i], dur / time);
                alpha = Mathf.Lerp(1, 0, dur / time);
                // Only alpha changes, so each glyph keeps the colour SetScore gave it.
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
            }
            yield return null;
        }
        for (int i = 0; i < scores.Count; i++)
        {
            sr = scores[i].GetComponent<SpriteRenderer>();
            scores[i].position = tars[i];
            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0);
        }
        // One extra frame shows the fully faded state before the object is destroyed.
        yield return null;

        Destroy(gameObject);
    }
}
