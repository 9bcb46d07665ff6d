// Does the engine's part: builds the scene that the editor would hold, runs its frames, turns typed
// commands into presses and taps, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Set by BuildScene; the press lambdas below read it only when they run, so BuildScene must
    /// come before any call to Do.
    /// </summary>
    static GameController game;
    static readonly Dictionary<string, Action> presses = new Dictionary<string, Action>
    {
        ["new"] = () => game.ShowGameUI(),
        ["continue"] = () => game.ShowGameUI(true),
        ["help"] = () => game.ShowHelpUI(),
        ["sound"] = () => game.OnSndBtnClick(),
    };

    public static GameController BuildScene()
    {
        // Every sprite file under Resources/UI; the First calls below throw if no sprite named
        // plus, sndOn or sndOff is among them.
        Sprite[] ui = Resources.LoadAll<Sprite>("UI");
        GameObject prefabs = new GameObject("Prefabs");
        // The prefabs sit under an inactive object, so Engine.Frame never runs their Start or
        // Update; only copies made under an active table do.
        prefabs.SetActive(false);
        Block block = Add<SpriteRenderer>("Block", prefabs).gameObject.AddComponent<Block>();
        block.srNumber = Add<SpriteRenderer>("Number", block.gameObject);
        block.particle = Add<ParticleSystem>("Particle", block.gameObject);
        block.particle.gameObject.AddComponent<Renderer>();
        FlyScore fly = Add<FlyScore>("FlyScore", prefabs);
        // The digit prefab is a sibling of the FlyScore prefab, not its child.
        fly.scoreNumber = Add<SpriteRenderer>("Digit", prefabs).gameObject;
        fly.plusIcon = ui.First(s => s.name == "plus");
        fly.fontSpace = 0.05f;

        game = Add<GameController>("GameController", null);
        // GameTable is built first, so its HitUp Awake claims HitUp.instance; HitUpDemo's Awake is
        // empty and claims nothing.
        game.GameTable = Table<HitUp>("GameTable", block, fly);
        game.gameTableDemo = Table<HitUpDemo>("GameTableDemo", block, fly);
        // Inactive, so the demo table gets no Start or Update while it is hidden.
        game.gameTableDemo.SetActive(false);
        game.audioTable = game.GameTable.GetComponent<AudioSource>();
        game.audioTableDemo = game.gameTableDemo.GetComponent<AudioSource>();
        GameOverDlg dlg = Add<GameOverDlg>("GameOverUI", null);
        dlg.score = Add<Text>("Score", dlg.gameObject);
        dlg.blk = Add<Image>("Block", dlg.gameObject);
        dlg.blkval = Add<Image>("BlockValue", dlg.gameObject);
        game.GameOverUI = dlg.gameObject;
        game.GameOverUI.SetActive(false);
        game.GameDemoUI = new GameObject("GameDemoUI");
        game.GameDemoUI.SetActive(false);
        game.PanelBtnGroup = new GameObject("PanelBtnGroup");
        game.buttonPause = new GameObject("ButtonPause");
        game.buttonContinue = new GameObject("ButtonContinue");
        game.sndBtnPauseImg = Add<Image>("ButtonSound", game.PanelBtnGroup);
        game.sndOn = ui.First(s => s.name == "sndOn");
        game.sndOff = ui.First(s => s.name == "sndOff");
        game.versionText = Add<Text>("Version", null);
        return game;
    }

    // Presses the button or taps the cell that the command names; false for an unknown command.
    public static bool Do(string command)
    {
        // Runs of spaces are dropped, so "tap  1   0" still splits into three words.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 1 && presses.TryGetValue(words[0], out Action press))
        {
            press();
        }
        else if (words.Length == 3 && words[0] == "tap" && int.TryParse(words[1], out int col) && int.TryParse(words[2], out int row))
        {
            // Column and row are added as whole units to the shown table's position. HitUp.Update
            // subtracts that position and rounds, so "tap 1 0" reaches cell index 1, and off-board
            // numbers are dropped there. The click waits for the next Engine.Frame.
            Engine.Click(ShownTable().transform.position + new Vector3(col, row, 0));
        }
        else
        {
            Console.WriteLine("unknown command: " + command);
            return false;
        }
        return true;
    }

    // Runs frames enough for moves and flying scores to end.
    public static void Settle()
    {
        // 200 frames of 0.05 seconds give ten seconds of game time.
        for (int i = 0; i < 200; i++)
        {
            Engine.Frame(0.05f);
        }
    }

    static void Show()
    {
        HitUp table = ShownTable();
        Console.WriteLine(table.gameObject.name + ", score " + table.scoreText.text);
        // Top row first, since row 0 is the bottom; an empty cell prints as a dot, and values are
        // padded to two characters.
        for (int row = HitUp.Size - 1; row >= 0; row--)
        {
            Console.WriteLine(string.Join(" ", table.blocks.Skip(row * HitUp.Size).Take(HitUp.Size).Select(b => (b?.blockValue.ToString() ?? ".").PadLeft(2))));
        }
        GameOverDlg dlg = game.GameOverUI.GetComponent<GameOverDlg>();
        if (dlg.gameObject.activeSelf)
        {
            // The top value is read back from the value image's sprite name, which int.Parse
            // requires to be a number.
            Console.WriteLine("game over: score " + dlg.score.text + ", top value " + int.Parse(dlg.blkval.sprite.name));
        }
        Console.WriteLine("sound button: " + game.sndBtnPauseImg.sprite.name + ", version " + game.versionText.text);
    }

    /// <summary>
    /// The game table while it is active, otherwise the demo table.
    /// </summary>
    static HitUp ShownTable() => (game.GameTable.activeSelf ? game.GameTable : game.gameTableDemo).GetComponent<HitUp>();

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        // A null parent leaves the object at the root.
        gameObject.transform.parent = parent?.transform;
        return gameObject.AddComponent<T>();
    }

    static GameObject Table<T>(string name, Block block, FlyScore fly) where T : HitUp, new()
    {
        // The AudioSource goes on before the table script, so GetComponent<AudioSource> on the
        // table object finds it.
        T table = Add<AudioSource>(name, null).gameObject.AddComponent<T>();
        table.blockPrefab = block.gameObject;
        table.flyScorePrefab = fly.gameObject;
        table.particleMaterial = new Material();
        table.btnUpSnd = new AudioClip();
        table.scoreText = Add<Text>("Score", table.gameObject);
        return table.gameObject;
    }

    static void Main()
    {
        BuildScene();
        // One frame before the first print lets each active behaviour's Start run.
        Engine.Frame(0.05f);
        Show();
        // Reading stops at end of input or at a line that trims to quit; an unknown command is
        // reported and prints no board.
        for (string line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
        {
            if (Do(line))
            {
                Settle();
                Show();
            }
        }
    }
}
