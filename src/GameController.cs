/*
 * Switches the screen between the live game table, the help/demo table and the game-over panel. It
 * also owns a static sound flag that mutes or unmutes both tables' audio sources. Start applies
 * the current flag, and the sound button toggles it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    [HideInInspector]
    public static bool isSoundPlay = true;

    public GameObject PanelBtnGroup;
    public GameObject GameTable;
    public GameObject gameTableDemo;
    public GameObject GameOverUI;
    public GameObject GameDemoUI;

    public GameObject buttonPause;
    public GameObject buttonContinue;

    public Sprite sndOn;
    public Sprite sndOff;

    public Image sndBtnPauseImg;

    public AudioSource audioTable;
    public AudioSource audioTableDemo;

    public Text versionText;

    public static GameController instance;

    void Awake()
    {
        // Only the first GameController to wake becomes the shared instance; later ones keep
        // running but are not reachable through it.
        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        versionText.text = Application.version;
        // Because isSoundPlay is static, the saved choice is re-applied to the new UI and audio
        // sources on start.
        SetSndEnable(isSoundPlay);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /*
        UI Function
    */
    public void ShowGameUI(bool restore = false)
    {
        HitUp.instance.PlayBtnUpSnd();
        buttonPause.SetActive(true);
        buttonContinue.SetActive(false);
        GameTable.SetActive(true);
        // The restore flag passes straight through to HitUp.ReNew.
        GameTable.GetComponent<HitUp>().ReNew(restore);

        GameOverUI.SetActive(false);
        GameDemoUI.SetActive(false);
        PanelBtnGroup.SetActive(true);
        gameTableDemo.SetActive(false);
    }

    public void ShowHelpUI()
    {
        // Help opens only when HitUp reports clicks allowed. The game is saved first, before its
        // table is hidden.
        if (HitUp.instance.GetCanClick())
        {
            HitUp.instance.SaveGameData();
            HitUp.instance.PlayBtnUpSnd();
            GameTable.SetActive(false);
            GameOverUI.SetActive(false);
            GameDemoUI.SetActive(true);
            PanelBtnGroup.SetActive(false);
            gameTableDemo.SetActive(true);
            gameTableDemo.GetComponent<HitUpDemo>().ReNew();
        }
    }

    public void OnSndBtnClick()
    {
        SetSndEnable(!isSoundPlay);
    }

    public void SetSndEnable(bool b)
    {
        isSoundPlay = b;
        if (isSoundPlay)
        {
            // While sound plays, the button shows sndOff; while muted, it shows sndOn.
            sndBtnPauseImg.sprite = sndOff;
            audioTable.mute = false;
            audioTableDemo.mute = false;
        }
        else
        {
            sndBtnPauseImg.sprite = sndOn;
            audioTable.mute = true;
            audioTableDemo.mute = true;
        }
    }
}
