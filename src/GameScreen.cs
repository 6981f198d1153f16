/*
 * Builds the GameScreen scene in code: Load makes the camera, a Prefabs holder with the cell and
 * piece templates, the object pool, the sound and ad objects, and BlockLayer with every field it
 * reads. Make leaves roots inactive, so no Awake runs while fields are still being set; the final
 * loop switches on five roots, and Prefabs stays inactive so its templates never run. All art
 * comes from Sprites as blank one-pixel sprites named by index, and the digit font is a blank
 * texture with generated glyph XML.
 */
using System.Collections.Generic;
using System.Linq;
using EvmeTo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The GameScreen scene, as the editor would have built it: the camera, the board with every field
/// that BlockLayer reads, the pool and its prefabs, the sound and the ads. The art is blank
/// placeholders. All is built inactive and switched on at the end, so that Awake finds its fields set.
/// </summary>
public static class GameScreen
{
    /// <summary>
    /// The squares of piece id as (column, row) pairs from its root, rows going down.
    /// </summary>
    static readonly int[][] shapes =
    {
        new[] {0, 0, 0, 1, 1, 1},
        new[] {0, 0},
        new[] {0, 0, 1, 0, 0, 1, 1, 1},
        new[] {0, 0, 1, 0, 2, 0, 0, 1, 1, 1, 2, 1, 0, 2, 1, 2, 2, 2},
        new[] {0, 0, 0, 1, 0, 2, 1, 2},
        new[] {0, 0, 1, 0, 2, 0, 1, 1},
        new[] {0, 0, 1, 0},
        new[] {0, 0, 1, 0, 2, 0},
        new[] {0, 0, 1, 0, 2, 0, 3, 0},
        new[] {0, 0, 0, 1, 0, 2, 1, 2, 2, 2},
        new[] {0, 0, 1, 0, 1, 1, 2, 1}
    };

    /// <summary>
    /// One AudioClip per name is made for SoundManager, in this order.
    /// </summary>
    static readonly string[] sounds =
        {"btn", "erase", "sound_good", "sound_great", "sound_amazing", "sound_exilent", "newbest", "over"};

    /// <summary>
    /// One shared one-pixel texture backs every sprite that Sprites makes.
    /// </summary>
    static readonly Texture2D blank = new Texture2D(1, 1);

    public static void Load()
    {
        GameObject prefabs = Make("Prefabs", null);
        GameObject camera = Make("Main Camera", null);
        camera.AddComponent<Camera>();

        GameObject cellPrefab = Make("Cell", prefabs.transform);
        cellPrefab.AddComponent<SpriteRenderer>();
        // The countdown starts hidden; Cell.set_boom shows it and sets its count.
        GameObject bomb = Make("Bomb", cellPrefab.transform, false);
        bomb.AddComponent<Text>();
        cellPrefab.AddComponent<Cell>().bombController = bomb.AddComponent<BombController>();

        // A placeholder bitmap font for the digits: ten 10 x 10 pixel glyphs side by side.
        Texture2D font = new Texture2D(100, 10);
        // Glyph ids 48 to 57 are the character codes of the digits 0 to 9; digit 3 gives id 51 at
        // x 30.
        TextAsset fontXml = new TextAsset("<font><chars>" + string.Concat(Enumerable.Range(0, 10).Select(d =>
            "<char id=\"" + (48 + d) + "\" x=\"" + d * 10 + "\" y=\"0\" width=\"10\" height=\"10\" xadvance=\"10\"/>")) +
            "</chars></font>");

        GameObject pool = Make("ObjectPool", null);
        List<GameObject> pooled = new List<GameObject>();
        // Pool slot 0 holds the hint marker, whose name Host.Hints looks for; piece id sits in
        // slot id + 1.
        pooled.Add(Make("suggest_cell", prefabs.transform));
        pooled[0].AddComponent<SpriteRenderer>();
        for (int id = 0; id < shapes.Length; id++)
        {
            GameObject piece = Make("Block" + id, prefabs.transform);
            BlockNew block = piece.AddComponent<BlockNew>();
            block.id = id;
            for (int k = 0; k < shapes[id].Length; k += 2)
            {
                GameObject square = Make("Square" + k / 2, piece.transform);
                square.transform.localPosition = new Vector3(shapes[id][k], -shapes[id][k + 1], 0);
                square.AddComponent<SpriteRenderer>();
            }

            // The bomb button starts hidden until set_boom_enable(true).
            block.boom_button = Make("BoomButton", piece.transform, false);
            pooled.Add(piece);
        }

        pool.AddComponent<ObjectPool>().objectPrefabs = pooled.ToArray();

        GameObject sound = Make("SoundManager", null);
        sound.AddComponent<AudioSource>();
        // Clips carry only their names, no sound data.
        sound.AddComponent<SoundManager>().clips = sounds.Select(name => new AudioClip {name = name}).ToArray();

        GameObject ads = Make("AdmobController", null);
        // The ad controller gets its own AudioSource, which its Start plays when the Music pref is
        // 1.
        ads.AddComponent<AdmobController>().audiosource = ads.AddComponent<AudioSource>();

        GameObject board = Make("BlockLayer", null);
        BlockLayer layer = board.AddComponent<BlockLayer>();
        Transform ui = board.transform;
        // Eight block sprites; set_boom_really paints bombs with the last, blockSprites[7].
        layer.blockSprites = Sprites("block", 8);
        layer.blockSprites1 = Sprites("block10_", 8);
        layer.spriteOver = Sprites("over", 8);
        layer.spriteStarOver = Sprites("star_over", 1)[0];
        layer.suggest_cell = Sprites("suggest", 2);
        layer.spriteRotations = Sprites("rotation", 2);
        layer.cellPrefab = cellPrefab;
        layer.shadow = Make("Shadows", ui);
        layer.effect_objs = Make("Effects", ui);
        // Board backgrounds are made hidden; which one is shown is up to BlockLayer.
        layer.boad10 = Make("Board10", ui, false);
        layer.boad = Make("Board", ui, false);
        layer.boadStar = Make("BoardStar", ui, false);
        layer.Txtscore = Make("Score", ui).AddComponent<Text>();
        layer.Txtscore.text = "0";
        layer.TxtbestScore = Make("BestScore", ui).AddComponent<Text>();
        layer.best = Make("Best", ui, false);
        layer.la = Make("Character", ui);
        layer.la.AddComponent<SkeletonAnimation>();
        // The effect objects are templates under Prefabs, so they stay inactive there.
        layer.efect = new[] {"Good", "Great", "Amazing", "Excellent"}.Select(name => Make(name, prefabs.transform))
            .ToArray();
        layer.textGUIPrefabs = Make("LabelGui", prefabs.transform).AddComponent<LabelGui>();
        layer.myFont = new[] {font};
        layer.myXMLFont = new[] {fontXml};
        layer.rotate_load = Make("RotateLoad", ui, false).AddComponent<LineRenderer>();
        layer.rotate_load_enable = Make("RotateLoadEnable", ui, false);
        layer.frame_count_rotation = Make("FrameCountRotation", ui, false);
        // The rotation counter shares the digit font; Host.Frame leaves this label out of the
        // popups.
        layer.txt_count_rotation = Make("CountRotation", ui, false).AddComponent<LabelGui>();
        layer.txt_count_rotation.textureFont = font;
        layer.txt_count_rotation.textAsset = fontXml;
        layer.rada = Make("Radar", ui, false).transform;
        layer.spriteRotationButton = Make("RotationButton", ui).AddComponent<SpriteRenderer>();
        layer.video_enable = Make("VideoRotation", ui);
        layer.loadStar = Make("LoadStar", ui);
        layer.guid_hand = Make("GuideHand", ui, false).transform;
        layer.rate = Make("Rate", ui, false);
        layer.saveMe = Make("SaveMe", ui, false);
        layer.circleSaveMe = Make("CircleSaveMe", layer.saveMe.transform).AddComponent<Image>();
        layer.Boom = Make("Boom", ui, false);
        layer.hightscoreUI = Make("HighScoreUI", ui, false);
        layer.hightScoreObject = Make("HighScore", ui, false);
        layer.practiceFlowerHighScore = Make("PracticeFlower", ui, false);
        layer.praticeFirewordHighScore = Make("PracticeFirework", ui, false);
        layer.loading = Make("Loading", ui, false);
        layer.loadinghome = Make("LoadingHome", ui, false);
        layer.loadingProcess = Make("LoadingProcess", ui, false);
        layer.chickenLoading = Make("ChickenLoading", ui, false);

        layer.pau = Make("Pause", ui, false);
        // The pause panel's Music text is a child, so Print lists it when the panel is open.
        layer.pau.AddComponent<SettingLayer>().txt_music = Make("Music", layer.pau.transform).AddComponent<Text>();

        GameObject over = Make("GameOver", ui, false);
        layer.gameOver = over.AddComponent<GameOver>();
        layer.gameOver.txt_score = Make("Score", over.transform).AddComponent<Text>();
        layer.gameOver.txt_best = Make("Best", over.transform).AddComponent<Text>();
        layer.gameOver.new_best = Make("NewBest", over.transform, false);
        // A fixed text, so Print shows "NewBest new best" whenever GameOver.show activates it for
        // a new best.
        layer.gameOver.new_best.AddComponent<Text>().text = "new best";

        GameObject leaderBoard = Make("LeaderBoard", ui, false);
        layer.leaderBoard = leaderBoard.AddComponent<LeaderBoard>();
        layer.leaderBoard.txt_name = Make("Name", leaderBoard.transform).AddComponent<Text>();
        layer.leaderBoard.txt_best = Make("Best", leaderBoard.transform).AddComponent<Text>();

        GameObject input = Make("InputField", ui, false);
        // The InputField goes on first because BInputField.Show and ClickButton read it through
        // GetComponent.
        input.AddComponent<InputField>();
        layer.bInputField = input.AddComponent<BInputField>();

        // Switched on in this order, so ObjectPool, SoundManager and AdmobController wake before
        // BlockLayer, which goes last.
        foreach (GameObject root in new[] {camera, pool, sound, ads, board})
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// A new object, inactive; under a parent it takes the given state, while a root waits for the end
    /// of Load.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject obj = new GameObject(name);
        // Deactivated before it gets a parent or components, so no Awake fires during setup.
        obj.SetActive(false);
        obj.transform.parent = parent;
        if (parent != null)
        {
            obj.SetActive(active);
        }

        return obj;
    }

    static Sprite[] Sprites(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            // Each sprite is the whole one-pixel texture with its pivot at the centre, named like
            // "block0".
            Sprite sprite = Sprite.Create(blank, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name + i;
            return sprite;
        }).ToArray();
    }
}
