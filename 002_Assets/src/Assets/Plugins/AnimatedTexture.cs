/*
 * Shows one cell of a sprite-sheet grid at a time by setting the texture offset and scale on the
 * renderer's material. Start caches the cell size, so ShowFrame gives wrong results if it runs
 * before Start. Each Update does one of two things: in manual mode it shows manualFrame whenever
 * its whole-number part changes; otherwise, while playing and the renderer is enabled, it works
 * out the frame from the time elapsed since Play. rowNumber and colNumber shift the grid so a
 * sheet can hold several animations.
 */
using UnityEngine;
public class AnimatedTexture : MonoBehaviour {
    
    public static AnimatedTexture singleton;
 
    public string textureName = "_MainTex";
 
    public int totalCells = 16;
    public int rowCount = 4;
    public int colCount = 4;
    public int fps = 20;

    public int rowNumber= 0; //To Choose the Animation
    public int colNumber= 0; //To Choose the Animation

    public int myIndex{get{return index;}}
    private Vector2 offset;
    private int index = 0; 
    private float myTime = 0.0f;
    Vector2 cellSize;
 
    void Start()
    {
        // Each instance overwrites this in Start, so it points at whichever instance started last.
        singleton = this;
        cellSize = new Vector2(1.0f/colCount,1.0f/rowCount);
 
        if(manual) return;
 
        if(autoPlay)
            Play();
    }
   public bool autoPlay = false;
    public bool manual = false;
    public float manualFrame = 0;
    float currentManualFrame = -1;
    bool play = false;
    bool playOnce = false;
     
    void Update( )
    {
        if(manual){
            // Only whole-number changes redraw. Because the tracker starts at -1, the first Update
            // draws frame 0.
            if((int)manualFrame != (int)currentManualFrame){
                ShowFrame((int)manualFrame);
                currentManualFrame = manualFrame;
            }
        }else{
             
            if(play && GetComponent<Renderer>().enabled ){
                SetSpriteAnimation(colCount,rowCount,rowNumber,colNumber,totalCells,fps);
 
                // With playOnce set, playback stops once the computed frame is the last cell.
                if(playOnce && index+1 == totalCells)
                {
                    Stop();
                }
            }
        }
    }
    
    void SetSpriteAnimation(int colCount ,int rowCount ,int rowNumber ,int colNumber ,int totalCells ,int fps)
        {
            // For example, at fps 20, 0.5 s after Play gives frame 10, and 1 s gives 20 % 16 = 4
            // with 16 cells.
            index  = (int)((Time.time - myTime) * fps);    
            index = index % totalCells;

        ShowFrame(index);
          
    }
     
    public void Play()
    {
        myTime = Time.time;
        play = true;
    }
     
    public void PlayOnce()
    {
        Play();
        playOnce = true;
    }
     
    public void Pause()
    {
        play = false;
    }

	

    public void  Stop()
    {
		Debug.Log("Stop!");
      play = false;  
	playOnce = false;
    }

    int uIndex=0;
    int vIndex=0;
    float offsetX = 0.0f;
    float offsetY = 0.0f;
    public void ShowFrame(int frame)
    {
        
        uIndex = frame % colCount;
        vIndex = frame / colCount;
         
        offsetX = (uIndex+colNumber) * cellSize.x;
        // The V coordinate is flipped so that row 0 is the top of the texture. For example, frame
        // 5 with 4 columns and 4 rows gives column 1 and row 1, so the offset is (0.25, 1 - 0.25 -
        // 0.25 = 0.5).
        offsetY = 1-cellSize.y - (vIndex+rowNumber) * cellSize.y;
        Vector2 size =  new Vector2(cellSize.x ,cellSize.y );        
        offset = new Vector2(offsetX ,offsetY );
         
        // Changing sharedMaterial affects every renderer that uses that material, while material
        // works on this renderer's own instance.
        if(useSharedMaterial)
        {
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset (textureName ,offset);
            GetComponent<Renderer>().sharedMaterial.SetTextureScale   (textureName ,size);    
        }else{
            GetComponent<Renderer>().material.SetTextureOffset (textureName ,offset);
            GetComponent<Renderer>().material.SetTextureScale   (textureName ,size);    
        }   
         
         
    }
     
    public bool useSharedMaterial =true;
}
