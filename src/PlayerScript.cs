/*
 * Drives the player's block editing each frame. Holding the left button breaks the targeted block
 * over btime seconds and moves it into the inventory, while a quick click places the selected
 * block in the cell in front. In fill mode, the box between the press and release points is
 * cleared to air. bbCast turns the mouse raycast into a point just inside or just outside the hit
 * face. The script also applies the position stored in pos.txt once 64 chunks exist, and saves the
 * map and the rounded position every 30 seconds and on quit.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour {


    public float buildDistance;
    public Block currentBlock;
    public GameObject chunkFab;
    public static PlayerScript player;
    public Transform minepanel;
    public ParticleSystem particlesys;
    public string[] playerPos;

    InventoryManager im;
    float breaktimer, saveTimer;
    Vector3 saveVec,resetVec;
    /// <summary>
    /// breaktimerbool is true while a break is in progress. putinposition records that the saved
    /// position has already been applied.
    /// </summary>
    bool breaktimerbool, canbuild, guiOpen, putinposition;
    RaycastHit hit;
    Vector3 blockhit, particlepos;
    string pPos;
    Vector3 corner1;
    Vector3 corner2;

    float btime = 1;
    public bool canBuild = true;
    bool fillMode = false;

    void OnApplicationQuit()
    {
        WorldSerializer.SaveMap("TheMap");
        im.SavePos(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
    }

    public void openGUI()
    {
        if (guiOpen)
        {
            guiOpen = false;
        }
        else
        {
            guiOpen = true;
        }
    }

    void Start()
    {
        resetVec = new Vector3(50, 100, 50);
        player = this;

        im = GetComponent<InventoryManager>();
        // pPos holds the text "x,y,z" until Update parses it. A missing file is created holding
        // the reset position 50,100,50.
        if (File.Exists(Application.persistentDataPath + "/pos.txt"))
        {

            pPos = File.ReadAllText(Application.persistentDataPath + "/pos.txt");

        }
        else
        {
            FileStream fs = new FileStream(Application.persistentDataPath + "/pos.txt", FileMode.Create);
            fs.Close();

            File.AppendAllText(Application.persistentDataPath + "/pos.txt", "50,100,50");
            pPos = "50,100,50";
        }
    }
    
    public void ResetPos()
    {
        transform.position = resetVec;
    }

	/// <summary>
	/// Numbers 1 to 8 each pick a block; any other number leaves currentBlock unchanged.
	/// </summary>
	public void selectBlock(int num)
    {
        if (num == 1)
            currentBlock = Block.sand;
        if (num == 2)
            currentBlock = Block.cobble;
        if (num == 3)
            currentBlock = Block.sandbrick;
        if (num == 4)
            currentBlock = Block.wood;
        if (num == 5)
            currentBlock = Block.stonebrick;
        if (num == 6)
            currentBlock = Block.glass;
        if (num == 7)
            currentBlock = Block.brick;
        if (num == 8)
            currentBlock = Block.stone;


    }

    /// <summary>
    /// The bar's height comes from breaktimer / btime, not from the argument, so half a second into
    /// a one-second break gives 0.5.
    /// </summary>
    void adjustMineScale(float dtime)
    {
        Vector3 newscale = minepanel.localScale;
        newscale.y = breaktimer / btime;
        minepanel.localScale = newscale;
    }

    /// <summary>
    /// Mode 2 moves the hit point half a unit into the surface, which selects the block that was
    /// hit. Any other mode moves it outward, which selects the empty cell in front. A hit at x = 3
    /// on a face with normal +x gives 2.5 to break and 3.5 to build, and the chunk floors these to
    /// cells 2 and 3.
    /// </summary>
    Vector3 bbCast(int buildorbreak)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, buildDistance))
        {
            Vector3 pos;
            if (buildorbreak == 2)
            {
                pos = hit.point + hit.normal * -0.5f;
                Debug.Log(pos);

            }
            else
            {
                pos = hit.point + hit.normal * 0.5f;
            }

            return pos;

        }
        return Vector3.zero + hit.normal * -0.5f;

    }

    bool CastB()
    {
        
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, buildDistance))
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// breaktimer is zeroed before adjustMineScale runs, so the bar collapses to zero height.
    /// </summary>
    void StopBBPRoc()
    {
        breaktimer = 0;
        breaktimerbool = false;
        adjustMineScale(btime);
        particlesys.gameObject.SetActive(false);
    }

    /// <summary>
    /// Places one block only when the inventory holds at least one of that type, using the variant
    /// that can create a missing chunk. In fill mode it instead sets corner1 a full unit out from
    /// the hit point.
    /// </summary>
    void buildBlock()
    {
        if (!fillMode)
        {
            if (im.GetBlockAmount(im.BlockInt(currentBlock.name)) >= 1)
            {
                StartCoroutine(World.SetBlockWithNewChunk(bbCast(1), currentBlock));
                im.RemoveBlock(im.BlockInt(currentBlock.name), 1);
            }
        }
        else {
            corner1 = bbCast(1) + hit.normal * 0.5f;
        }
        GetComponent<GameUI>().UpdateTextInventory();
    }

	void Update ()
    {
        Debug.Log(World.chunks.Count);
        if (saveTimer >= 30)
        {
            WorldSerializer.SaveMap("TheMap");
            im.SavePos(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
            saveTimer = 0;
        }
        else
        {
            saveTimer += Time.deltaTime;
        }
        // The saved position is applied only after 64 chunks have registered, and putinposition
        // makes it happen once.
        if (World.chunks.Count == 64 && !putinposition)
        {
            playerPos = pPos.Split(',');
            saveVec = new Vector3(float.Parse(playerPos[0]), float.Parse(playerPos[1]), float.Parse(playerPos[2]));
            transform.position = saveVec;
            putinposition = true;

        }
       
        if (breaktimerbool)
        {


                particlesys.gameObject.SetActive(true);
                adjustMineScale(breaktimer);
                // The break is cancelled when the cursor's target drifts more than half a unit
                // from the block being broken, or when the ray hits nothing.
                if (Vector3.Distance(bbCast(2), blockhit) > 0.5f || !CastB())
                {
                    StopBBPRoc();
                }
                breaktimer += Time.deltaTime;
                particlepos = blockhit;
                particlepos.y = Mathf.Ceil(blockhit.y);
                particlesys.transform.position = particlepos;
                // The block's type is added to the inventory before the cell is set to air,
                // because reading it afterwards would give Air.
                if (breaktimer >= btime)
                {
                    im.AddBlock(im.BlockInt(World.GetBlock(blockhit).name), 1);
                    World.SetBlock(blockhit, Block.air);
                    GetComponent<GameUI>().UpdateTextInventory();
                    StopBBPRoc();
                }
            

        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            fillMode = !fillMode;
        }

        if (Input.GetKeyDown(KeyCode.I))
        {

            if (PlayerGUI.currentGuiState == PlayerGUI.GuiState.Save)
                PlayerGUI.currentGuiState = PlayerGUI.GuiState.None;
            else
                PlayerGUI.currentGuiState = PlayerGUI.GuiState.Save;
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            if (PlayerGUI.currentGuiState == PlayerGUI.GuiState.Load)
                PlayerGUI.currentGuiState = PlayerGUI.GuiState.None;
            else
                PlayerGUI.currentGuiState = PlayerGUI.GuiState.Load;
        }

    if(canBuild)
        {
            // Clicks in the bottom fifth of the screen are ignored.
            if(Input.mousePosition.y > Screen.height * 0.2f)
            {
                if (CastB())
                {
                    if (Input.GetMouseButtonDown(0) && World.GetBlock(bbCast(2)).name != "Air" && !guiOpen)
                    {

                        particlesys.GetComponent<ParticleSystemRenderer>().material = Resources.Load("Materials/" + World.GetBlock(bbCast(2)).name) as Material;
                        breaktimerbool = true;
                        // blockhit is taken only when a break begins (breaktimer is 0) and never
                        // in fill mode.
                        if(!fillMode && breaktimer == 0)
                            blockhit = bbCast(2);
                    }
                    // In fill mode the press marks the block it is on as the first corner.
                    if (fillMode && Input.GetMouseButtonDown(0))
                    corner1 = bbCast(2);

                }

                if (Input.GetMouseButtonUp(0))
                {
                    // A release within 0.3 seconds, still on the same block, counts as a click and
                    // places a block instead. Either way, the break is stopped.
                    if (breaktimer < 0.3f && Vector3.Distance(blockhit,bbCast(2)) < 0.5f)
                        buildBlock();
                    StopBBPRoc();

                    if (fillMode) {
                        // corner2 is the block under the cursor at release, and the box from
                        // corner1 to corner2 is filled with air.
                        corner2 = hit.point + hit.normal * -0.5f;

                        StartCoroutine(World.Fill(corner1,corner2,Block.air,this));


                    }
                }


                // Middle click toggles the canvas and picks the block under the cursor; where that
                // spot has no chunk, the selected block stays.
                if (Input.GetMouseButtonDown(2))
                {
                    if (GameObject.Find("Canvas").GetComponent<Canvas>().enabled)
                    {
                        GameObject.Find("Canvas").GetComponent<Canvas>().enabled = false;
                    }
                    else
                    {
                        GameObject.Find("Canvas").GetComponent<Canvas>().enabled = true;
                    }

                    Block b = World.GetBlock(hit.point + hit.normal * -0.5f);
                    if (b != null)
                        currentBlock = b;
                }
            }


        }

    






    }
   
}
