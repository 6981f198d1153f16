/*
 * Runs a block-placement puzzle on a square grid of Data.col_row by Data.col_row cells, where an
 * active cell GameObject means a filled square. Awake and Start build the cell, shadow and effect
 * grids, then either restore a saved board from PlayerPrefs (SetupMap), spawn a fresh tray of
 * three pooled blocks (SpawnBlocks), or load a tutorial level from Resources (ReadFile). After a
 * drop, CheckEat flags full rows and columns, and Block_Up reads those flags to score the drop,
 * set clear delays and call EatCells. CheckEnablePlay then decides whether any tray block still
 * fits, leading to hints, rotation charges, the save-me offer or GameOver. The cells grid, the
 * blocks list, m_score and the isPause/isOver flags are shared by all of these, and SaveMap
 * snapshots them after changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvmeTo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlockLayer : MonoBehaviour, SettingLayer.ISettingLayerListener,
    GameOver.IGameOverListener, BInputField.IBInputFieldListener, LeaderBoard.ILeaderBoardListener
{
    /// <summary>
    /// Snapshot reused by SaveMap: its two lists are created in Awake and cleared and refilled on
    /// every save, so it only ever holds the latest board.
    /// </summary>
    private info list = new info();

    /// <summary>
    /// Grid points covered by the block just dropped. Block_Up gives one point per entry and uses
    /// each entry as the origin for clear delays and for the label position.
    /// </summary>
    public List<BPoint> listpointsShadow
    {
        get;
        set;
    }

    /// <summary>
    /// Set by GameOver; once true, SaveMap writes nothing and ClickePau does nothing.
    /// </summary>
    public bool isOver;
    public bool isPause;

    public GameObject effect_objs;
    public GameObject shadow;
    public GameObject Boom;
    public GameObject cellPrefab;
    public GameObject la;
    public GameObject best;
    public GameObject canvas;
    public GameObject loadinghome;
    public GameObject loading;
    public GameObject loadingProcess;
    public GameObject chickenLoading;
    public GameObject saveMe;
    public GameObject hightscoreUI;
    public GameObject hightScoreObject;
    public GameObject practiceFlowerHighScore;
    public GameObject praticeFirewordHighScore;
    public GameObject rate;
    public GameObject boadStar;
    public GameObject boad;
    public GameObject boad10;
    /// <summary>
    /// Board occupancy: a cell is filled exactly when its GameObject is active, and every fit test,
    /// clear test and save reads activeSelf.
    /// </summary>
    public Cell[,] cells;
    /// <summary>
    /// Built by create_objects with alpha 90 of 255, at z -0.2.
    /// </summary>
    public SpriteRenderer[,] shadows;
    /// <summary>
    /// Built at z -0.3; SetListEffectEnableUnique takes hint positions from this grid.
    /// </summary>
    public SpriteRenderer[,] effects;
    public LabelGui textGUIPrefabs;
    public Texture2D[] myFont;
    public TextAsset[] myXMLFont;
    public GameObject[] efect;
    public Sprite[] blockSprites;
    public Sprite[] efectSpr;
    public Sprite[] spriteRotations;
    public Sprite[] blockSprites1;
    public Sprite[] spriteOver;
    public Sprite[] suggest_cell;
    public static BlockLayer instance;
    /// <summary>
    /// Tray blocks in creation order; CheckEnablePlay, SaveMap and GameOver walk this list, and the
    /// save code skips null entries.
    /// </summary>
    public List<BlockNew> blocks;
    /// <summary>
    /// Bomb counters placed in Update (mode 2) or restored by SetupMap; CheckEnablePlay counts each
    /// one down, and RemoveBomb takes one out.
    /// </summary>
    private List<BombController> bombControllers;
    public Text Txtscore;
    public Text TxtbestScore;
    public Text Txtfps;
    /// <summary>
    /// The real score; Number only holds the value shown on screen while it tweens toward this.
    /// </summary>
    int m_score;
    int rank;
    int avt;
    public LineRenderer rotate_load;
    public GameOver gameOver;
    public LeaderBoard leaderBoard;
    public BInputField bInputField;
    public GameObject over;
    public GameObject pau;
    int count_block;
    public Sprite spriteStarOver;
    public Sprite suggestSpr;
    public bool is_enable_rotation;
    public bool isFirst;
    List<GameObject> list_sugget_cells;
    public float delta_rotate_load;
    /// <summary>
    /// Progress in degrees of the rotation arc that Update moves toward delta_rotate_load.
    /// </summary>
    float curent_rotate_load;
    public GameObject frame_count_rotation;
    public GameObject rotate_load_enable;
    public GameObject video_enable;
    public GameObject loadStar;
    public LabelGui txt_count_rotation;
    public Transform rada;
    public SpriteRenderer spriteRotationButton;
    /// <summary>
    /// Placement counter that Update checks against 7 in mode 2; SaveMap stores it and SetupMap
    /// restores it.
    /// </summary>
    public int count_block_down;
    float count_time_delay_check_video;
    bool is_have_video_rotation;
    public int type_video;
    public float deltaTime;
    /// <summary>
    /// Set by a type-2 video; after that CheckEnablePlay no longer turns on the bomb offer for
    /// block 3.
    /// </summary>
    bool is_haved_video_change;
    /// <summary>
    /// Flipped at the start of every SpawnBlocks call, so trays alternate between allowing one
    /// block 3 and allowing none.
    /// </summary>
    bool allow_have_id_three;
    /// <summary>
    /// Limits the save-me offer to one per game; SaveMeSuccesfull sets it.
    /// </summary>
    bool is_saved_me;
    public Image circleSaveMe;
    public Transform guid_hand;
    /// <summary>
    /// Looping tutorial hand animation; set_guid_hand(false) kills it, so a true call must come
    /// first.
    /// </summary>
    Sequence mySequence;
    public int idCl = 0;
    int rand;
    int idtest;
    GameObject[] DestroyableObjects;
 

    void Awake()
    {
        // The mode is set to 3 before anything reads it, so the sprite copy below runs and the
        // setup at the end takes the last branch (boad10 on, help_star 1).
        Data.id_mode = 3;
        if (Data.id_mode == 3)
        {
            // Copies by index, so blockSprites1 needs at least as many entries as blockSprites.
            for (int i = 0; i < blockSprites.Length; i++)
            {
                blockSprites[i] = blockSprites1[i];
            }
        }

        // The first instance becomes the static one. Destroy is deferred to the end of the frame,
        // so the rest of Awake still runs on a duplicate.
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        Data.Init();

        // Copies this mode's best into the plain "BEST" key, which Start and AddScore compare
        // against; SaveBest updates only the per-mode key.
        PlayerPrefs.SetInt("BEST", PlayerPrefs.GetInt("BEST" + Data.id_mode, 0));
        PlayerPrefs.SetString("Name", PlayerPrefs.GetString("Name", string.Empty));
        // These lists must exist before Start restores or spawns anything and before SaveMap first
        // clears them.
        list.cells = new List<info.CellData>();
        list.blocks = new List<info.BlockData>();
        listpointsShadow = new List<BPoint>();
        list_sugget_cells = new List<GameObject>();

        is_enable_rotation = false;
        // Modes 1, 2 and 3 set help_star to 1, so Start skips the tutorial branch for them.
        if (Data.id_mode == 0)
        {
            boadStar.SetActive(true);
            boad.SetActive(true);
        }
        else if (Data.id_mode == 1 || Data.id_mode == 2)
        {
            boad.SetActive(true);
            Data.help_star = 1;
        }
        else
        {
            boad10.SetActive(true);
            Data.help_star = 1;
        }
    }

 
    void Start()
    {
        bInputField.addInputFieldListener(this);

        isOver = false;
        gameOver.addGameOverListener(this);
        leaderBoard.addLeaderBoardListener(this);
        pau.GetComponent<SettingLayer>().addSettingLayerListener(this);
        // After Awake both keys hold the same value, so this only picks between "0" and the
        // per-mode number.
        if (PlayerPrefs.GetInt("BEST") == 0)
        {
            TxtbestScore.text = "0";
        }
        else
        {
            TxtbestScore.text = "" + PlayerPrefs.GetInt("BEST" + Data.id_mode);
        }


        blocks = new List<BlockNew>();
        // All cells start inactive, so the board starts empty until SetupMap or ReadFile fills it.
        cells = create_cells(Data.col_row, transform, 0);

        shadows = create_objects(Data.col_row, shadow.transform, true, -0.2f);

        effects = create_objects(Data.col_row, effect_objs.transform, false, -0.3f);
        bombControllers = new List<BombController>();
        // With 51 points and a step of per/50 degrees, CreatePoints makes the arc span exactly per
        // degrees; local space keeps it attached to its object.
        rotate_load.positionCount = 51;
        rotate_load.useWorldSpace = false;
        delta_rotate_load = 0;
        curent_rotate_load = 0;
        is_have_video_rotation = false;
        count_time_delay_check_video = 0;
        is_haved_video_change = false;
        // A delta of 0 leaves the charge count unchanged but refreshes the label and the rotation
        // view.
        SetCountRotate(0);
        allow_have_id_three = false;
        is_saved_me = false;
        // A saved score key means a game was in progress for this mode, so the board is rebuilt
        // instead of spawning a tray. CheckEnablePlay(true) then ends the game through
        // GameOver(true) if nothing fits, which clears the save and reloads the scene.
        if (Data.help_star == 1)
        {
            if (PlayerPrefs.HasKey("Score_cur_" + Data.id_mode))
            {
                SetupMap();
            }
            else
            {
                SpawnBlocks();
            }

            CheckEnablePlay(true);
        
            CheckRate();
   
        }
        else
        {
            
            // Tutorial path: step 0's layout comes from Resources/Help and the hand shows that
            // step's drag.
            Data.help_step = 0;
            ReadFile("help_star_" + Data.help_step);
            set_guid_hand(true, Data.help_step);
        }
    }

    /// <summary>
    /// Counts game starts. On the fifth start, if the player never accepted and the prompt has been
    /// shown fewer than 3 times, it shows the prompt, resets the counter and pauses. For example,
    /// counts 1 to 4 do nothing, 5 shows it and resets to 0, and after the third showing it never
    /// appears again.
    /// </summary>
    private void CheckRate()
    {
        PlayerPrefs.SetInt("ClickRateCount", PlayerPrefs.GetInt("ClickRateCount") + 1);
        if (!PlayerPrefs.HasKey("ClickRate") && PlayerPrefs.GetInt("ClickRateCount") == 5 &&
            PlayerPrefs.GetInt("ClickRateCountTotal") < 3)
        {
            PlayerPrefs.SetInt("ClickRateCountTotal", PlayerPrefs.GetInt("ClickRateCountTotal") + 1);
            rate.SetActive(true);
            PlayerPrefs.SetInt("ClickRateCount", 0);
            PlayerPrefs.Save();
            isPause = true;
        }
    }

    /// <summary>
    /// Setting "ClickRate" makes the first condition in CheckRate fail from then on.
    /// </summary>
    public void OkRate()
    {
        rate.SetActive(false);
        isPause = false;
        PlayerPrefs.SetInt("ClickRate", 1);
        Application.OpenURL(Data.link_rate);
    }

    public void CancelRate()
    {
        isPause = false;
        rate.SetActive(false);
    }


    void Update()
    {
        // The arc runs at 180 degrees per second toward the target. Each full 360 becomes one
        // rotation charge, and the target drops by 360. For a target of 450, after 2 s the arc
        // completes, a charge is added, the target becomes 90, and the arc then grows from 0 to 90
        // over 0.5 s.
        if (delta_rotate_load > curent_rotate_load)
        {
            curent_rotate_load += Time.deltaTime * 180;
            if (curent_rotate_load >= 360)
            {
                delta_rotate_load -= 360;
                curent_rotate_load = 0;
                rotate_load.gameObject.SetActive(false);
                SetCountRotate(1);
                // In the tutorial, a completed charge shows the hand again for the current step.
                if (Data.help_star == 0)
                {
                    set_guid_hand(true, Data.help_step);
                }
            }

            CreatePoints(curent_rotate_load);
        }
        else
        {
            // When the target is at or below the progress (for example after set_delta_rotate_load
            // resets it to 0), progress snaps to it instead of running backwards.
            curent_rotate_load = delta_rotate_load;
        }

        // In mode 2, every 7th counted placement puts a bomb with count 9 on a random filled cell
        // that has no bomb. When there is no such cell, that bomb is skipped.
        if (Data.id_mode == 2 && count_block_down == 7)
        {
            int _ix = 0;
            int _iy = 0;
            bool has_cell = false;
            // The retry loop below can only end if at least one filled cell without a bomb exists,
            // so this scan checks that first.
            foreach (Cell cell in cells)
            {
                has_cell |= !cell.is_bomb && cell.gameObject.activeSelf;
            }

            if (has_cell)
            {
                do
                {
                    _ix = Random.Range(0, Data.col_row);
                    _iy = Random.Range(0, Data.col_row);
                } while (cells[_ix, _iy].is_bomb || !cells[_ix, _iy].gameObject.activeSelf);

                // set_boom returns the controller for that cell; saving right away keeps the new
                // bomb in the stored map.
                bombControllers.Add(cells[_ix, _iy].set_boom(9));
                SaveMap();
            }

            count_block_down = 0;
        }

        // Q key writes the current board and tray to help_star_1.json under Application.dataPath
        // through SaveFile.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            info levelInfo = new info();
            SaveFile(levelInfo, "help_star_1");
        }
    }

    /// <summary>
    /// Shows or hides all rotation-charge pieces together; the button uses sprite 1 when charges
    /// exist and sprite 0 otherwise.
    /// </summary>
    void SetViewCountRotate(bool is_enable)
    {
        frame_count_rotation.SetActive(is_enable);
        txt_count_rotation.gameObject.SetActive(is_enable);
        rotate_load_enable.SetActive(is_enable);
        rada.gameObject.SetActive(is_enable);
        if (is_enable)
        {
            // The radar turns once every 3.5 seconds forever. After each turn it is hidden when
            // the roll is above 50 (49 of the 100 values 0 to 99) and shown otherwise. A loop
            // started by an earlier charge is killed first.
            rada.DOKill();
            rada.DORotate(new Vector3(0, 0, -360), 3.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                .SetLoops(-1).OnStepComplete(() =>
                {
                    int _ratio = UnityEngine.Random.Range(0, 10000) % 100;
                    if (_ratio > 50)
                    {
                        rada.gameObject.SetActive(false);
                    }
                    else
                    {
                        rada.gameObject.SetActive(true);
                    }
                });
            spriteRotationButton.sprite = spriteRotations[1];
            video_enable.SetActive(false);
            // Hiding the video button also stops its tweens and puts it back at a fixed position.
            video_enable.transform.DOKill();
            video_enable.transform.position = new Vector3(-2.36f, -3.68f, -0.4f);
        }
        else
        {
            // The radar angle is reset before its loop tween is killed, so it reappears upright
            // next time.
            rada.localEulerAngles = new Vector3(0, 0, 0);
            rada.DOKill();
            spriteRotationButton.sprite = spriteRotations[0];
        }
    }

    /// <summary>
    /// The star bar's x scale is a tenth of the target, so 10 units fill it to 1. For example, 7
    /// plus 3 reaches 10: the bar tweens to scale 1, and 0.3 s later (the tween length) one charge
    /// is added and the target goes back to 0. Update also moves the arc toward this same field.
    /// </summary>
    public void set_delta_rotate_load(int delta)
    {
        delta_rotate_load += delta;
        loadStar.transform.DOScaleX(delta_rotate_load * 0.1f, 0.3f);
        if (delta_rotate_load >= 10)
        {
            DOVirtual.DelayedCall(0.3f, () =>
            {
                SetCountRotate(1);
                delta_rotate_load = 0;
            });
        }
    }

    /// <summary>
    /// Points lie on a circle of radius 0.4, starting at 20 degrees with sin for x and cos for y,
    /// so angles run clockwise from the top. For per = 180, the 51 points are 3.6 degrees apart,
    /// from 20 to 200 degrees.
    /// </summary>
    void CreatePoints(float per)
    {
        rotate_load.gameObject.SetActive(true);
        float x;
        float y;

        float angle = 20f;
        for (int i = 0; i < rotate_load.positionCount; i++)
        {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * 0.4f;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * 0.4f;

            rotate_load.SetPosition(i, new Vector3(x, y, 0));

            angle += (per / 50);
        }
    }

    /// <summary>
    /// Adds delta and clamps at 0. For example, a count of 0 with delta -1 stays 0 and keeps
    /// is_have_video_rotation, while any non-negative result clears that flag.
    /// </summary>
    public void SetCountRotate(int delta)
    {
        Data.count_rotation += delta;
        if (Data.count_rotation < 0)
        {
            Data.count_rotation = 0;
        }
        else
        {
            is_have_video_rotation = false;
        }

        txt_count_rotation.setText(Data.count_rotation.ToString());
        txt_count_rotation.Build();
        
        SetViewCountRotate(Data.count_rotation > 0);
    }

    /// <summary>
    /// Each cell is placed at Data.MatrixToPosition(i, j, z) under parent and left inactive, so [i,
    /// j] in the array matches the board position.
    /// </summary>
    Cell[,] create_cells(int row_col, Transform parent, float z)
    {
        Cell[,] cells = new Cell[row_col, row_col];
        for (int i = 0; i < row_col; i++)
        {
            for (int j = 0; j < row_col; j++)
            {
                Vector3 _pos = Data.MatrixToPosition(i, j, z);
                GameObject element = Instantiate(cellPrefab);
                element.transform.parent = parent;
                element.transform.position = _pos;
                cells[i, j] = element.GetComponent<Cell>();
                element.SetActive(false);
            }
        }

        return cells;
    }

    /// <summary>
    /// Uses the same prefab as the cells but keeps only its SpriteRenderer; shadow sprites get
    /// alpha 90 so they show as translucent.
    /// </summary>
    SpriteRenderer[,] create_objects(int row_col, Transform parent, bool is_shadow, float z)
    {
        SpriteRenderer[,] defaults = new SpriteRenderer[row_col, row_col];
        for (int i = 0; i < row_col; i++)
        {
            for (int j = 0; j < row_col; j++)
            {
                Vector3 _pos = Data.MatrixToPosition(i, j, z);
                GameObject element = Instantiate(cellPrefab);
                element.transform.parent = parent;
                element.transform.position = _pos;
                defaults[i, j] = element.GetComponent<SpriteRenderer>();
                if (is_shadow)
                {
                    defaults[i, j].color = new Color32(255, 255, 255, 90);
                }

                element.SetActive(false);
            }
        }

        return defaults;
    }

    /// <summary>
    /// HideLoading runs on its own after 2.5 s and also moves the progress bar and chicken back to
    /// their start positions.
    /// </summary>
    public void ShowLoading()
    {
        loading.SetActive(true);
        loadinghome.SetActive(true);
        DOVirtual.DelayedCall(2.5f, () => { HideLoading(); });
    }

    public void HideLoading()
    {
        loading.SetActive(false);
        loadinghome.SetActive(false);
        loadingProcess.transform.position = new Vector2(5.1f, 0f);
        chickenLoading.transform.position = new Vector2(2.5f, 0);
    }

    /// <summary>
    /// Fills the three tray slots: x positions depend on mode 0 or not, y is -3.8 and z is -2.
    /// </summary>
    public void SpawnBlocks()
    {
        count_block = 3;
        float[] _pos_x;
        if (Data.id_mode == 0)
        {
            _pos_x = new float[] {-0.85f, 0.96f, 2.68f};
        }
        else
        {
            _pos_x = new float[] {-2.10f, 0.05f, 2.15f};
        }

        float[] _pos_y = new float[3] {-3.8f, -3.8f, -3.8f};

        float[] z_angle = new float[4] {0f, 90f, 180f, 270f};
        bool is_have_3 = false;
        // On a tray where this becomes false, id 3 is rerolled every time it appears, so none can
        // appear. On a tray where it becomes true, at most one block 3 is allowed because
        // is_have_3 forces rerolls after the first.
        allow_have_id_three = !allow_have_id_three;
        for (int i = 0; i < count_block; i++)
        {
            int id = 0;
            if (allow_have_id_three)
            {
                do
                {
                    // The id range grows with score: below 3000 it is 0 to 8, below 6000 it is 0
                    // to 9, and otherwise 0 to 10, since the int Random.Range excludes its
                    // maximum.
                    if (m_score < 3000)
                    {
                        id = Random.Range(0, 9);
                    }
                    else if (m_score < 6000)
                    {
                        id = Random.Range(0, 10);
                    }
                    else
                    {
                        id = Random.Range(0, 11);
                    }
                } while (id == 3 && is_have_3);
            }
            else
            {
                do
                {
                    if (m_score < 3000)
                    {
                        id = Random.Range(0, 9);
                    }
                    else if (m_score < 6000)
                    {
                        id = Random.Range(0, 10);
                    }
                    else
                    {
                        id = Random.Range(0, 11);
                    }
                } while (id == 3 && !allow_have_id_three);
            }

            if (id == 3)
            {
                is_have_3 = true;
                allow_have_id_three = true;
            }

            string name_prefab = "Block" + id;
            float angle = 0;
            if (Data.id_mode == 0)
            {
                // Only mode 0 gives tray blocks a random quarter-turn angle.
                angle = z_angle[Random.Range(0, z_angle.Length)];
            }

            Vector3 pos = new Vector3(_pos_x[i], _pos_y[i], -2f);
            // The exclusive maximum Length - 1 means colours 0 to Length - 2 are chosen here.
            int id_color = Random.Range(0, blockSprites.Length - 1);

            create_block(name_prefab, angle, pos, -1, id_color);
        }
    }

    /// <summary>
    /// Takes a pooled block by prefab name and rotates its root by rotation_z. Index 0 of
    /// GetComponentsInChildren is the root itself, so the loop counter-rotates only the children,
    /// keeping their sprites upright. The block appears at z 0 and tweens to pos at z -2 over 0.2
    /// s.
    /// </summary>
    private void create_block(string name_block, float rotation_z, Vector3 pos, int id_start, int id_color)
    {
        GameObject block = ObjectPool.instance.GetObjectForType(name_block, false);
        block.transform.localEulerAngles = new Vector3(0, 0, rotation_z);
        Transform[] children = block.GetComponentsInChildren<Transform>(true);
        for (int i = 1; i < children.Length; i++)
        {
            children[i].localEulerAngles = new Vector3(0, 0, 360 - rotation_z);
        }

        block.transform.localScale = new Vector3(Data.scale_bottom, Data.scale_bottom, Data.scale_bottom);
        block.transform.position = new Vector2(pos.x, pos.y);
        block.transform.DOMove(pos, 0.2f).OnComplete(() => { block.transform.DOKill(); });
        BlockNew blockTemp = block.GetComponent<BlockNew>();
        blockTemp.set_color(id_color);
        blockTemp.start_position = pos;
        blockTemp.is_boom = false;
        // A star argument below 1 gives a 50% chance: values 0 to 999 modulo 100 fall below 50 in
        // 500 of 1000 cases. Values 1 and above always set the star. SetupMap passes 0 for the
        // left slot, so that slot is also random.
        if (Data.id_mode == 0)
        {
            if (id_start < 1)
            {
                int _r = UnityEngine.Random.Range(0, 1000) % 100;
                if (_r < 50)
                {
                    blockTemp.set_star(id_start);
                }
            }
            else
            {
                blockTemp.set_star(id_start);
            }
        }

        // tinh toan ma tran --------------------
        blockTemp.set_matrix();
        // During tutorial step 2, new blocks start with set_color_enable_add(false), the same call
        // CheckEnablePlay makes for a block that fits nowhere.
        if (Data.help_star == 0 && Data.help_step == 2)
        {
            blockTemp.set_color_enable_add(false);
        }

        // Appending here is what makes the block visible to fit checks, saving and game over.
        blocks.Add(blockTemp);
    }

    /// <summary>
    /// Counts the tray blocks that are usable (bomb blocks always count) and updates each block's
    /// colour through set_color_enable_add. Block 3 gets its bomb offer turned off when it fits,
    /// and turned on when it does not fit, a rewarded video is loaded and no type-2 video was used.
    /// The result then drives hints, rotation rescue, the save-me offer or GameOver; is_start means
    /// this runs right after the board was built.
    /// </summary>
    public void CheckEnablePlay(bool is_start)
    {
        int count = 0;
        int index_blocks_enable = 0;
        
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].is_boom)
            {
                count++;
                index_blocks_enable = i;
            }
            else
            {
                bool is_enable = CheckEnablePlayBlock(blocks[i]);
                if (is_enable)
                {
                    count++;
                    index_blocks_enable = i;
                    if (blocks[i].id == 3)
                    {
                        blocks[i].set_boom_enable(false);
                    }
                }
                else
                {
                    if (blocks[i].id == 3)
                    {
                        if (AdmobController.instance.IsLoadedReward() && !is_haved_video_change)
                        {
                            blocks[i].set_boom_enable(true);
                        }
                    }
                }

                blocks[i].set_color_enable_add(is_enable);
            }
        }

        // Each call lowers every bomb by one. A bomb set to 9 reaches 0 on the ninth call, which
        // ends the game and greys out all tray blocks; the break stops any further bombs from
        // counting down.
        if (Data.id_mode == 2)
        {
            for (int i = 0; i < bombControllers.Count; i++)
            {
                int co = bombControllers[i].count - 1;
                bombControllers[i].SetCount(co);
                if (co < 1)
                {
                    GameOver(is_start);
                    for (int j = 0; j < blocks.Count; j++)
                    {
                        blocks[j].set_color_enable_add(false);
                    }

                    break;
                }
            }
        }

        // CheckEnableUnique stops after two hits, so Count is 0, 1 or 2. The hint appears only
        // when the single usable block has exactly one spot.
        if (count == 1)
        {
            List<List<BPoint>> bPoints = CheckEnableUnique(blocks[index_blocks_enable]);
            if (bPoints.Count == 1)
            {
                SetListEffectEnableUnique(true, bPoints[0]);
            }
        }
        else if (count == 0)
        {
            // In mode 0 with charges, each block is tried at every quarter-turn step
            // GetCountRotation allows. Blocks that fit in some rotation are counted, and the index
            // of the last one is kept.
            if (Data.id_mode == 0)
            {
                if (Data.count_rotation > 0)
                {
                    int count_enable_rotation = 0;
                    for (int i = 0; i < blocks.Count; i++)
                    {
                        string name_block = blocks[i].name;
                        int count_steps = GetCountRotation(blocks[i]);
                        for (int j = 0; j < count_steps; j++)
                        {
                            bool is_enable = CheckEnableAddMatrixBlockRotation(j, name_block);
                            if (is_enable)
                            {
                                count_enable_rotation++;
                                index_blocks_enable = i; // chi enable khi xoay
                                break;
                            }
                        }
                    }

                    // If no block fits even when rotated, the save-me offer comes first, once per
                    // game and only with a loaded video; otherwise the game ends.
                    if (count_enable_rotation <= 0)
                    {
                        if (!is_saved_me && AdmobController.instance.IsLoadedReward())
                        {
                            SetVisibleSaveMe(true);
                        }
                        else
                        {
                            GameOver(is_start);
                        }
                    }
                    else if (count_enable_rotation == 1)
                    {
                        // With only one rotatable block, its fitting steps are counted. If exactly
                        // one step fits, a pooled copy at that angle is used to look for a unique
                        // spot, and is returned to the pool afterwards.
                        int count_steps = GetCountRotation(blocks[index_blocks_enable]);
                        string name_block = blocks[index_blocks_enable].name;

                        int count_enable_steps = 0;
                        int step_enable = 0;
                        for (int i = 0; i < count_steps; i++)
                        {
                            bool is_enable = CheckEnableAddMatrixBlockRotation(i, name_block);
                            if (is_enable)
                            {
                                count_enable_steps++;
                                step_enable = i;
                            }
                        }

                        if (count_enable_steps == 1)
                        {
                            float angle = step_enable * 90;
                            GameObject block = ObjectPool.instance.GetObjectForType(name_block, false);
                            block.transform.localEulerAngles = new Vector3(0, 0, angle);
                            block.transform.localScale = new Vector3(Data.scale_bottom, Data.scale_bottom,
                                Data.scale_bottom);
                            block.SetActive(false);
                            BlockNew blockNew = block.GetComponent<BlockNew>();
                            List<List<BPoint>> bPoints = CheckEnableUnique(blockNew);
                            if (bPoints.Count == 1)
                            {
                                SetListEffectEnableUnique(true, bPoints[0]);
                            }

                            ObjectPool.instance.PoolObject(block, 0);
                        }
                    }
                }
                else
                {
                    // Without charges, play continues only if some block already reports
                    // is_enable_rotation.
                    bool is_haved_enable = false;
                    for (int i = 0; i < blocks.Count; i++)
                    {
                        if (blocks[i].is_enable_rotation)
                        {
                            is_haved_enable = true;
                            break;
                        }
                    }

                    if (!is_haved_enable)
                    {
                        if (!is_saved_me && AdmobController.instance.IsLoadedReward())
                        {
                            SetVisibleSaveMe(true);
                        }
                        else
                        {
                            GameOver(is_start);
                        }
                    }
                }
            }
            else
            {
                // Other modes never offer save-me at start, so a restored board that is already
                // stuck goes straight to GameOver(true).
                if (!is_saved_me && AdmobController.instance.IsLoadedReward() && !is_start)
                {
                    SetVisibleSaveMe(true);
                }
                else
                {
                    GameOver(is_start);
                }
            }
        }
    }

    /// <summary>
    /// Only the first block with id 3 in the tray is turned into a bomb.
    /// </summary>
    public void CreateBlockBoom()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].id == 3)
            {
                blocks[i].set_boom_really();
                break;
            }
        }
    }

    /// <summary>
    /// Number of quarter-turn steps tried when testing rotations: 4 for ids 0, 4, 5, 9 and any
    /// unlisted id such as 10, 2 for ids 6 to 8, and 0 for ids 1 to 3, which are therefore never
    /// tried rotated.
    /// </summary>
    int GetCountRotation(BlockNew blockNew)
    {
        switch (blockNew.id)
        {
            case 0:
                return 4;
            case 1:
                return 0;
            case 2:
                return 0;
            case 3:
                return 0;
            case 4:
                return 4;
            case 5:
                return 4;
            case 6:
                return 2;
            case 7:
                return 2;
            case 8:
                return 2;
            case 9:
                return 4;
        }

        return 4;
    }

    /// <summary>
    /// Borrows a pooled block of the same prefab, turns it step × 90 degrees and computes its
    /// matrix before returning it to the pool; the fit test then reads that computed matrix through
    /// the same component reference.
    /// </summary>
    bool CheckEnableAddMatrixBlockRotation(int step, string name_block)
    {
        float angle = step * 90;
        GameObject block = ObjectPool.instance.GetObjectForType(name_block, false);
        block.transform.localEulerAngles = new Vector3(0, 0, angle);
        block.transform.localScale = new Vector3(Data.scale_bottom, Data.scale_bottom, Data.scale_bottom);
        block.SetActive(false);
        BlockNew blockNew = block.GetComponent<BlockNew>();
        blockNew.set_matrix();
        ObjectPool.instance.PoolObject(block, 0);
        return CheckEnablePlayBlock(blockNew);
    }

    /// <summary>
    /// Only empty cells are tried as anchors, in row-major order, and the scan stops at the first
    /// anchor where check_enable_add_in_matrix succeeds.
    /// </summary>
    bool CheckEnablePlayBlock(BlockNew block)
    {
        bool is_haved_enable = false;
        for (int i = 0; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (!cells[i, j].gameObject.activeSelf)
                {
                    if (block.check_enable_add_in_matrix(i, j))
                    {
                        is_haved_enable = true;
                        break;
                    }
                }
            }

            if (is_haved_enable)
            {
                break;
            }
        }

        return is_haved_enable;
    }

    /// <summary>
    /// Collects the result of check_unique_ability at each empty anchor that gives a non-null list,
    /// stopping once there are two, since callers only ask whether exactly one exists.
    /// </summary>
    List<List<BPoint>> CheckEnableUnique(BlockNew block)
    {
        List<List<BPoint>> bPoints = new List<List<BPoint>>();
        for (int i = 0; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (!cells[i, j].gameObject.activeSelf)
                {
                    if (block.check_unique_ability(i, j) != null)
                    {
                        bPoints.Add(block.check_unique_ability(i, j));
                    }
                }

                if (bPoints.Count > 1)
                {
                    break;
                }
            }

            if (bPoints.Count > 1)
            {
                break;
            }
        }

        return bPoints;
    }

    int num = 0;

    /// <summary>
    /// Tween target for the on-screen score: every set rewrites Txtscore, so DOTween animates the
    /// text through this property.
    /// </summary>
    public int Number
    {
        set
        {
            num = value;
            Txtscore.text = num + "";
        }
        get { return num; }
    }

    /// <summary>
    /// Adds to the real score and tweens the display toward it over 2 s. The first time in a game
    /// that the score reaches the stored "BEST", checkBest is set and the best object is hidden 3 s
    /// later. With a stored best of 0, the first call already does this.
    /// </summary>
    void AddScore(int ScoreAd)
    {
        m_score += ScoreAd;
        DOTween.To(() => Number, (x) => Number = x, m_score, 2f);

        if (m_score >= PlayerPrefs.GetInt("BEST") && !checkBest)
        {
            checkBest = true;

            DOVirtual.DelayedCall(3f, () =>
            {
                best.SetActive(false);
            });
        }
    }

    bool checkBest;
    int count_eat_points;

    /// <summary>
    /// Scores one point per covered cell. Then, for each dropped cell that lies in a clearing line,
    /// every clearing cell in its row and column gets a distance of 0.1 per cell away. For example,
    /// a drop at (2,5) gives cell (2,8) a distance of 0.3. Later points overwrite distances already
    /// set.
    /// </summary>
    public void Block_Up(int color_id)
    {
        AddScore(listpointsShadow.Count);
        for (int i = 0; i < listpointsShadow.Count; i++)
        {
            BPoint p = listpointsShadow[i];
            if (cells[p.x, p.y].CanEat)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    if (cells[p.x, j].CanEat)
                        cells[p.x, j].distance = Mathf.Abs(0.1f * (j - p.y));
                }

                for (int j = 0; j < Data.col_row; j++)
                {
                    if (cells[j, p.y].CanEat)
                        cells[j, p.y].distance = Mathf.Abs(0.1f * (j - p.x));
                }
            }
        }

        // The average position of the dropped cells that clear is used by EatCells for placing the
        // effect and the label.
        Vector3 centroid = Vector3.zero;
        count_eat_points = 0;
        for (int i = 0; i < listpointsShadow.Count; i++)
        {
            BPoint p = listpointsShadow[i];
            if (cells[p.x, p.y].CanEat)
            {
                count_eat_points++;
                centroid += cells[p.x, p.y].gameObject.transform.position;
            }
        }

        // When nothing clears, count_eat_points is 0 and the float division gives NaN. EatCells uses
        // po only when d is above 0.
        centroid /= count_eat_points;
        EatCells(centroid, color_id);
    }

    /// <summary>
    /// Stores filled cells (with colour, plus bomb count for bomb cells), each tray block's
    /// position, angle, id and colour, and the mode-2 counter, under keys for the current mode.
    /// Unlike SaveFile, is_star and id_child_star are left at their defaults.
    /// </summary>
    public void SaveMap()
    {
        if (!isOver)
        {
            list.cells.Clear();
            list.blocks.Clear();

            for (int i = 0; i < Data.col_row; i++)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    if (cells[i, j].gameObject.activeSelf)
                    {
                        info.CellData cellData = new info.CellData();
                        cellData.x = i;
                        cellData.y = j;
                        cellData.id_color = cells[i, j].idCell;
                        if (cells[i, j].is_bomb)
                        {
                            cellData.is_boom = cells[i, j].is_bomb;
                            cellData.count = cells[i, j].bombController.count;
                        }

                        list.cells.Add(cellData);
                    }
                }
            }

            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i] != null)
                {
                    info.BlockData blockData = new info.BlockData();
                    blockData.x = blocks[i].gameObject.transform.position.x;
                    blockData.y = blocks[i].gameObject.transform.position.y;
                    blockData.z = blocks[i].gameObject.transform.localEulerAngles.z;
                    blockData.id = blocks[i].id;
                    blockData.id_color = blocks[i].id_color;
                    list.blocks.Add(blockData);
                }
            }

            list.count_block_down = count_block_down;
            // The score and the map are set together and flushed by one Save.
            PlayerPrefs.SetInt("Score_cur_" + Data.id_mode, m_score);
            string dataAsJson = JsonUtility.ToJson(list, true);
            PlayerPrefs.SetString("MapData_" + Data.id_mode, dataAsJson);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Start tests only the score key, so deleting it is what makes the next start spawn a fresh
    /// tray. The map string is rewritten with the cell list emptied, and PlayerPrefs.Save is not
    /// called here.
    /// </summary>
    public void ClearDataMap(int mode_id)
    {
        PlayerPrefs.DeleteKey("Score_cur_" + mode_id);
        list.cells.Clear();
        string dataAsJson = JsonUtility.ToJson(list, true);
        PlayerPrefs.SetString("MapData_" + mode_id, dataAsJson);
    }


    /// <summary>
    /// dataAsJson : cells + blocks
    /// </summary>
    public void SetupMap()
    {
        // Restores the score, the filled cells, the bombs with their saved counts and the tray
        // blocks, then the counter. The display counts up from its current value to the restored
        // score over 2 s.
        m_score = PlayerPrefs.GetInt("Score_cur_" + Data.id_mode);
        string dataAsJson = PlayerPrefs.GetString("MapData_" + Data.id_mode);
        info local = JsonUtility.FromJson<info>(dataAsJson);
        for (int i = 0; i < local.cells.Count; i++)
        {
            cells[local.cells[i].x, local.cells[i].y].canChangeColor = true;
            cells[local.cells[i].x, local.cells[i].y].set_active(local.cells[i].id_color, local.cells[i].is_star);
            if (local.cells[i].is_boom)
            {
                bombControllers.Add(cells[local.cells[i].x, local.cells[i].y].set_boom(local.cells[i].count));
            }
        }

        for (int i = 0; i < local.blocks.Count; i++)
        {
            string name_prefab = "Block" + local.blocks[i].id;
            float angle = local.blocks[i].z;
            Vector3 pos = new Vector3(local.blocks[i].x, local.blocks[i].y, -2f);
            int id_color = local.blocks[i].id_color;
            int id = 0;
            // The star argument is a tray slot taken from x: below -1 is 0, above 1 is 2, and
            // anything else is 1. The saved colour goes in as the colour.
            if (pos.x < -1f)
            {
                id = 0;
            }
            else if (pos.x > 1f)
            {
                id = 2;
            }
            else
            {
                id = 1;
            }

            create_block(name_prefab, angle, pos, id, id_color);
        }

        count_block_down = local.count_block_down;
        DOTween.To(() => Number, (x) => Number = x, m_score, 2f);
    }

    /// <summary>
    /// Every cell in a row where all cells have canChangeColor gets ChangeColor(color_id, true),
    /// and every cell in any other row gets false. The column pass runs second and only sets true,
    /// so a cell in a full column keeps true even if its row was not full.
    /// </summary>
    public void CheckColor(int color_id)
    {
        for (int i = 0; i < Data.col_row; i++)
        {
            bool can = true;
            for (int j = 0; j < Data.col_row; j++)
            {
                can &= cells[i, j].canChangeColor;
                if (!can)
                {
                    break;
                }
            }

            if (can)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    cells[i, j].ChangeColor(color_id, true);
                }
            }
            else
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    cells[i, j].ChangeColor(color_id, false);
                }
            }
        }

        for (int i = 0; i < Data.col_row; i++)
        {
            bool can = true;
            for (int j = 0; j < Data.col_row; j++)
            {
                can &= cells[j, i].canChangeColor;
                if (!can)
                {
                    break;
                }
            }

            if (can)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    cells[j, i].ChangeColor(color_id, true);
                }
            }
        }
    }

    /// <summary>
    /// Flags every cell of each completely filled row and column. A cell where a full row and a
    /// full column cross is flagged once, so on an 8-wide board one full row plus one full column
    /// flag 15 cells.
    /// </summary>
    public void CheckEat()
    {
        for (int i = 0; i < Data.col_row; i++)
        {
            bool can = true;
            for (int j = 0; j < Data.col_row; j++)
            {
                can &= cells[i, j].gameObject.activeSelf;
                if (!can)
                {
                    break;
                }
            }

            if (can)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    cells[i, j].CanEat = true;
                }
            }
        }

        for (int i = 0; i < Data.col_row; i++)
        {
            bool can = true;
            for (int j = 0; j < Data.col_row; j++)
            {
                can &= cells[j, i].gameObject.activeSelf;
                if (!can)
                {
                    break;
                }
            }

            if (can)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    cells[j, i].CanEat = true;
                }
            }
        }
    }

    /// <summary>
    /// The effect appears 0.6 above po, scales to 0.8 after a 0.2 s delay and is destroyed after 1
    /// s.
    /// </summary>
    void Efect(int i, Vector3 po)
    {
        GameObject _t = Instantiate(efect[i]);
        _t.transform.position = new Vector3(po.x, po.y + 0.6f, po.z);
        _t.transform.DOScale(0.8f, 0.5f).SetEase(Ease.OutBounce).SetDelay(0.2f);

        Destroy(_t, 1f);
    }

    /// <summary>
    /// Eats every flagged cell and counts them as d. The effect position is pulled 0.5 inward near
    /// the sides and moved to z -2.
    /// </summary>
    void EatCells(Vector3 po, int id_color)
    {
        int d = 0;
        for (int i = 0; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (cells[i, j].CanEat)
                {
                    d++;
                    cells[i, j].Eat(id_color, i, j);
                }
            }
        }

        if (po.x < -3)
        {
            po = new Vector3(po.x + 0.5f, po.y, -2);
        }
        else if (po.x < 3)
        {
            po = new Vector3(po.x, po.y, -2);
        }
        else
        {
            po = new Vector3(po.x - 0.5f, po.y, -2);
        }

        if (d > 0)
        {
            int _id = 0;
            SoundManager.PlaySound("erase");
            // Score tiers depend on d against the board width. For width 8: d up to 8 gives 9d, 9
            // to 16 gives round(13.5d), 17 to 24 gives 18d, 25 to 32 gives 27d, and more gives
            // 36d. For example, d = 16 scores 216.
            if (d < Data.col_row + 1)
            {
                addScore = 9 * d;
            }
            else if (d < (Data.col_row * 2 + 1))
            {
                addScore = Mathf.RoundToInt(d * 9 * (1.5f));
                Efect(0, po);
                SoundManager.PlaySound("sound_good");
                _id = 1;
            }
            else if (d < (Data.col_row * 3 + 1))
            {
                addScore = 9 * d * 2;
                Efect(1, po);
                _id = 2;
                SoundManager.PlaySound("sound_great");
            }
            else if (d < (Data.col_row * 4 + 1))
            {
                addScore = 9 * d * 3;
                Efect(2, po);
                _id = 3;
                SoundManager.PlaySound("sound_amazing");
            }
            else
            {
                addScore = 9 * d * 4;
                Efect(3, po);
                _id = 3;
                SoundManager.PlaySound("sound_exilent");
            }
            
            // Any tier above the first sets the animation speed of la to 1.
            if (_id > 0)
            {
                la.GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 1;
            }

            // addScore must be set before EfectText, which reads the field rather than a
            // parameter.
            EfectText(po, _id);
            AddScore(addScore);
        }
    }

    /// <summary>
    /// Shows the last clear score in the font at index idCl, slightly below po; it scales to 0.75
    /// after 0.2 s and is destroyed after 1 s.
    /// </summary>
    private void EfectText(Vector2 po, int id)
    {
        LabelGui new_labelGui = Instantiate(textGUIPrefabs);
        new_labelGui.textureFont = this.myFont[idCl];
        new_labelGui.textAsset = this.myXMLFont[idCl];
        new_labelGui.setText(addScore.ToString());
        new_labelGui.Build();
        new_labelGui.transform.position = new Vector3(po.x, po.y - 0.15f, -2f);
        Destroy(new_labelGui.gameObject, 1f);

        new_labelGui.transform.DOScale(0.75f, 0.5f).SetEase(Ease.OutBounce).SetDelay(0.2f);
    }

    #region logic

    /// <summary>
    /// True when the grid cell at that index is filled.
    /// </summary>
    public bool Block_CheckHasCell(int imatrix, int jmatrix)
    {
        return cells[imatrix, jmatrix].gameObject.activeSelf;
    }

    #endregion

    /// <summary>
    /// Score of the latest clear, shared between EatCells and EfectText.
    /// </summary>
    private int addScore = 0;

    /// <summary>
    /// With is_start, the save is cleared, the best is stored and the GameScreen scene reloads.
    /// Otherwise play pauses, bomb offers go off, filled cells run Lose, isOver blocks further
    /// saves, and the map is cleared. A new best shows the high-score view from 2 s to 5 s before
    /// the game-over panel; otherwise the panel follows a 2 s delay. The local int best hides the
    /// best GameObject field here.
    /// </summary>
    public void GameOver(bool is_start)
    {
        if (is_start)
        {
            ClearDataMap(Data.id_mode);
            SaveBest();
            Application.LoadLevel("GameScreen");
        }
        else
        {
            isPause = true;
            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i].id == 3)
                {
                    blocks[i].set_boom_enable(false);
                }
            }

            for (int i = 0; i < Data.col_row; i++)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    if (cells[i, j].gameObject.activeSelf)
                    {
                        cells[i, j].Lose();
                    }
                }
            }

            isOver = true;
            ClearDataMap(Data.id_mode);
            int best = PlayerPrefs.GetInt("BEST" + Data.id_mode);
            if (best < m_score)
            {
                SaveBest();
                best = m_score;
                DOVirtual.DelayedCall(2f, () =>
                {
                    SoundManager.PlaySound("newbest");
                    SetHighScoreActive(true);
                });
                DOVirtual.DelayedCall(5f, () =>
                {
                    SetHighScoreActive(false);
                    StartCoroutine(showGameOver(0, best, true));
                });
            }
            else
            {
                StartCoroutine(showGameOver(2f, best, false));
            }
        }
    }

    /// <summary>
    /// The sound plays at once; the interstitial comes after the delay, and the panel 0.3 s after
    /// that.
    /// </summary>
    IEnumerator showGameOver(float delay, int best, bool is_best)
    {
        SoundManager.PlaySound("over");
        yield return new WaitForSeconds(delay);
        AdmobController.instance.ShowInterstitial();
        DOVirtual.DelayedCall(0.3f, () => { gameOver.show(m_score, best, is_best); });
    }

    /// <summary>
    /// Writes the per-mode key only when the score is higher, and saves immediately.
    /// </summary>
    private void SaveBest()
    {
        int best = PlayerPrefs.GetInt("BEST" + Data.id_mode);
        if (best < m_score)
        {
            PlayerPrefs.SetInt("BEST" + Data.id_mode, m_score);
            PlayerPrefs.Save();
        }
    }

    #region Setting Layer Listener

    public void SettingLayer_Play()
    {
        pau.SetActive(false);
        isPause = false;
    }

    /// <summary>
    /// Pausing is ignored once the game is over.
    /// </summary>
    public void ClickePau()
    {
        if (!isOver)
        {
            SoundManager.PlaySound("btn");
            isPause = true;
            pau.SetActive(true);
            pau.GetComponent<SettingLayer>().show();
        }
    }

    /// <summary>
    /// Music is toggled through the audio source held by AdmobController; pausing happens only if
    /// it is playing.
    /// </summary>
    public void SettingLayer_ChangeAudioSetting(bool isEnabled)
    {
        if (isEnabled)
        {
            AdmobController.instance.audiosource.Play();
        }
        else
        {
            if (AdmobController.instance.audiosource.isPlaying)
            {
                AdmobController.instance.audiosource.Pause();
            }
        }
    }

    public void SettingLayer_ShowLeaderBoard()
    {
        leaderBoard.Show();
    }

    #endregion

    #region Gameover Listener

    public void GameOver_ShowLeaderBoard()
    {
        leaderBoard.Show();
    }

    #endregion

    #region InputField Listener

    /// <summary>
    /// Button 0 stores the typed name and refreshes the leaderboard if it is open. Button 1 gives a
    /// first-time player a generated name from Player100 to Player1999.
    /// </summary>
    public void BInputField_ButtonClicked(string text, int buttonIndex)
    {
        if (buttonIndex == 0)
        {
            PlayerPrefs.SetString("Name", text);
            PlayerPrefs.Save();
            if (leaderBoard.gameObject.activeSelf)
            {
                leaderBoard.Show();
            }
        }
        else if (buttonIndex == 1)
        {
            if (isFirst)
            {
                PlayerPrefs.SetString("Name", "Player" + UnityEngine.Random.Range(100, 2000));
                PlayerPrefs.Save();
            }
        }
    }

    #endregion

    #region LeaderBoard Listener

    public void LeaderBoard_Rename()
    {
        bInputField.Show();
    }

    #endregion

    /// <summary>
    /// Stores the flag and passes it to every tray block.
    /// </summary>
    public void CallRotation(bool is_enable)
    {
        is_enable_rotation = is_enable;
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].set_enable_rotation(is_enable);
        }
    }

    /// <summary>
    /// With true, one pooled hint per point is added, using sprite 0 in mode 3 and sprite 1
    /// otherwise, placed 0.1 nearer in z than the effect cell. These hints add to any already
    /// shown, and bPoints must be given. With false, every hint goes back to the pool and the list
    /// is emptied.
    /// </summary>
    public void SetListEffectEnableUnique(bool is_enable, List<BPoint> bPoints = null)
    {
        if (is_enable)
        {
            for (int i = 0; i < bPoints.Count; i++)
            {
                GameObject cell = ObjectPool.instance.GetObjectForType("suggest_cell", false);
                if (Data.id_mode == 3)
                {
                    cell.GetComponent<SpriteRenderer>().sprite = suggest_cell[0];
                }
                else
                {
                    cell.GetComponent<SpriteRenderer>().sprite = suggest_cell[1];
                }

                cell.transform.position = (effects[bPoints[i].x, bPoints[i].y].transform.position -
                                           new Vector3(0f, 0f, 0.1f));
                list_sugget_cells.Add(cell);
            }
        }
        else
        {
            for (int i = 0; i < list_sugget_cells.Count; i++)
            {
                ObjectPool.instance.PoolObject(list_sugget_cells[i], 0);
            }

            list_sugget_cells.Clear();
        }
    }

    /// <summary>
    /// The bomb panel and the pause flag are always set together.
    /// </summary>
    public void SetBoomLayer(bool is_active)
    {
        Boom.SetActive(is_active);
        isPause = is_active;
    }

    /// <summary>
    /// Records which video type was requested for handling elsewhere; type 2 also ends the bomb
    /// offer for block 3 in CheckEnablePlay.
    /// </summary>
    public void ShowVideoUnityAds(int type_video)
    {
        AdmobController.instance.ShowRewardBasedVideo();
        this.type_video = type_video;
        if (type_video == 2)
        {
            is_haved_video_change = true;
        }
    }

    public void SoundEffectButton()
    {
        SoundManager.PlaySound("btn");
    }

    /// <summary>
    /// The pause follows the panel. The ring fills over 5 s while the panel is shown; hiding it
    /// kills the tween and empties the ring.
    /// </summary>
    public void SetVisibleSaveMe(bool is_active)
    {
        isPause = is_active;
        saveMe.SetActive(is_active);
        if (is_active)
        {
            circleSaveMe.DOFillAmount(1, 5f);
        }
        else
        {
            circleSaveMe.DOKill();
            circleSaveMe.fillAmount = 0;
        }
    }

    /// <summary>
    /// After 0.5 s, play resumes, save-me is marked used, and filled cells in the top-left quarter
    /// are eaten: indices below col_row / 2 in integer division, so 16 cells on an 8-wide board.
    /// The board is then rechecked as a normal turn and saved.
    /// </summary>
    public void SaveMeSuccesfull()
    {
        DOVirtual.DelayedCall(0.5f, () =>
        {
            isPause = false;
            is_saved_me = true;
            for (int i = 0; i < Data.col_row / 2; i++)
            {
                for (int j = 0; j < Data.col_row / 2; j++)
                {
                    if (cells[i, j].gameObject.activeSelf)
                    {
                        cells[i, j].Eat(cells[i, j].idCell, i, j);
                    }
                }
            }

            CheckEnablePlay(false);
            SaveMap();
        });
    }

    /// <summary>
    /// Called when a bomb is gone, so CheckEnablePlay stops counting it down.
    /// </summary>
    public void RemoveBomb(BombController bombController)
    {
        bombControllers.Remove(bombController);
    }

    public void SetHighScoreActive(bool is_active)
    {
        hightScoreObject.SetActive(is_active);
        hightscoreUI.SetActive(is_active);
    }

    public void SetPraticeHighScoreActive(bool is_active)
    {
        practiceFlowerHighScore.SetActive(is_active);
        praticeFirewordHighScore.SetActive(is_active);
    }

    /// <summary>
    /// Like SaveMap but keeps star data and no bomb data, and writes name.json under
    /// Application.dataPath instead of PlayerPrefs.
    /// </summary>
    private void SaveFile(info levelInfo, string name)
    {
        levelInfo.cells = new List<info.CellData>();
        levelInfo.blocks = new List<info.BlockData>();
        for (int i = 0; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (cells[i, j].gameObject.activeSelf)
                {
                    info.CellData cellData = new info.CellData();
                    cellData.x = i;
                    cellData.y = j;
                    cellData.id_color = cells[i, j].idCell;
                    cellData.is_star = cells[i, j].is_star;
                    levelInfo.cells.Add(cellData);
                }
            }
        }

        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i] != null)
            {
                info.BlockData blockData = new info.BlockData();
                blockData.x = blocks[i].gameObject.transform.position.x;
                blockData.y = blocks[i].gameObject.transform.position.y;
                blockData.z = blocks[i].gameObject.transform.localEulerAngles.z;
                blockData.id = blocks[i].id;
                blockData.id_color = blocks[i].id_color;
                blockData.id_child_star = blocks[i].id_child_star;

                levelInfo.blocks.Add(blockData);
            }
        }

        string dataAsJson = JsonUtility.ToJson(levelInfo, true);
        string filePath = Path.Combine(Application.dataPath, name + ".json");
        File.WriteAllText(filePath, dataAsJson);
    }

    /// <summary>
    /// Loads Resources/Help/name as a TextAsset and rebuilds cells and tray blocks. Each block's
    /// saved star child id is passed as id_start, which in mode 0 sets that star whenever it is 1
    /// or higher.
    /// </summary>
    public void ReadFile(string name)
    {
        string path = "Help/" + name;

        string dataAsJson = Resources.Load<TextAsset>(path).text;
        info levelData = JsonUtility.FromJson<info>(dataAsJson);
        for (int i = 0; i < levelData.cells.Count; i++)
        {
            cells[levelData.cells[i].x, levelData.cells[i].y].canChangeColor = true;
            cells[levelData.cells[i].x, levelData.cells[i].y]
                .set_active(levelData.cells[i].id_color, levelData.cells[i].is_star);
        }

        for (int i = 0; i < levelData.blocks.Count; i++)
        {
            string name_prefab = "Block" + levelData.blocks[i].id;
            float angle = levelData.blocks[i].z;
            int child_id = levelData.blocks[i].id_child_star;
            Vector3 pos = new Vector3(levelData.blocks[i].x, levelData.blocks[i].y, -2f);
            int id_color = levelData.blocks[i].id_color;
            create_block(name_prefab, angle, pos, child_id, id_color);
        }
    }

    /// <summary>
    /// The step indexes both position arrays, so it must be 0 to 4. The hand starts 0.5 right of
    /// the top point and moves onto it, grows, moves to the bottom point over 1 s when the y values
    /// differ (0 s otherwise), grows again and moves once more, looping forever. Steps 2 and 3 have
    /// equal top and bottom, so the hand only pulses there.
    /// </summary>
    public void set_guid_hand(bool is_active, int step = 0)
    {
        Vector3[] posTop = new Vector3[]
        {
            new Vector3(0.2f, -4.49f, -3), new Vector3(0.66f, -4.41f, -3), new Vector3(-2.71f, -4.44f, -3),
            new Vector3(0.68f, -4.44f, -3), new Vector3(0.68f, -4.44f, -3)
        };
        Vector3[] posBot = new Vector3[]
        {
            new Vector3(0.41f, 0.93f, -3), new Vector3(0.04f, 0.95f, -3), new Vector3(-2.71f, -4.44f, -3),
            new Vector3(0.68f, -4.44f, -3), new Vector3(-1.28f, 0.96f, -3)
        };
        if (is_active)
        {
            Vector3 posTemp = posTop[step] + new Vector3(0.5f, 0, 0);
            guid_hand.position = posTemp;
            mySequence = DOTween.Sequence();
            mySequence.Append(guid_hand.DOMove(posTop[step], 0.3f).SetEase(Ease.Linear)).Append(guid_hand
                    .DOScale(1f, 0.3f)
                    .SetDelay(0.2f))
                .Append(guid_hand.DOMove(posBot[step], posTop[step].y != posBot[step].y ? 1 : 0)
                    .SetEase(Ease.Linear).SetDelay(0.3f)).Append(guid_hand
                    .DOScale(1.2f, 0.3f)
                    .SetDelay(0.5f)).Append(
                    guid_hand
                        .DOMove(posBot[step], posTop[step].y != posBot[step].y ? 0.7f : 0.3f)
                        .SetEase(Ease.Linear)).SetEase(Ease.Linear)
                .SetLoops(-1);
        }
        else
        {
            mySequence.Kill();
        }

        guid_hand.gameObject.SetActive(is_active);
    }
}
