using UnityEngine;

/*	WebGLMovieTextureMono.cs 
 *	a wrapper for the WebGLMovieTexture object which exists in the WebGlVideoPlugin system.
 */
public class WebGLMovieTextureMono : MonoBehaviour
{
	public delegate void OnFinished(WebGLMovieTexture sender);
	public event OnFinished onFinished;
	
	private WebGLMovieTexture tex;
	
	[SerializeField] private string m_path = string.Empty;
	/// <summary>
	/// Some movie paths are absolute, which means they cannot point to the Resources. 
	/// So we need to have a bool that contributes the movie player script so we can seperate sollutions.
	/// </summary>
	/// <value><c>true</c> if path is an absolute one; otherwise, <c>false</c>.</value>
	public bool AbsolutePath
    {
        get;
        set;
    }
	[SerializeField] private Material[] m_movieMaterials;
	[SerializeField] private bool m_playAutomatically = true;
	[SerializeField] private bool m_advance = true;
	[SerializeField] private int m_loopCount = -1;
	
	float m_elapsedTime;
	bool m_hasFinished = false;

	/// <summary>
	/// Initialization
	/// </summary>
    public void Initialize()
	{
		Debug.Log ("WebGLMovieTexture.Start(), m_path= " + m_path );
		
		// load the movie texture
		tex = new WebGLMovieTexture( m_path );
		
		// set its material's texture to the movie texture
		GetComponent<MeshRenderer>().material.mainTexture = tex;
		
		this.PlayAutomatically = m_playAutomatically;
    }
	
	/// <summary>
	/// This function should only be called by the respective MoviePlayerVideoSource.
	/// It needs to be used in each frame in order for the video to continue playing correctly
	/// </summary>
    public void UpdateWebGLTexture()
    {
		// however there's a chance tex can become null
		// if the developer wants to dynamically change the movie and set Initialize again
       if(tex != null){   
			tex.Update();
			m_elapsedTime = tex.time; }
		else
		    Debug.Log("Theres a problem with WebGLMovieTexture", this.gameObject);
				
    }
	
	public void Play()
	{
		Debug.Log("WebGLMovieTexture.Play(), tex.Time=" + tex.time + ", tex.Duration=" + tex.duration);
		tex.Play();
		m_hasFinished = false;
	}
	
	public void Stop()
	{
		Debug.Log("WebGLMovieTexture.Stop()");
		tex.Pause();
		if (onFinished != null && m_hasFinished == false) { onFinished(tex); }
		m_hasFinished = true;
	}

	public void Pause()
	{
		tex.Pause();
	}

	public string Path
	{
		get{ return m_path; }
		set{ m_path = value; }
	}

	public Material[] MovieMaterial
	{
	    get
	    {
	        return m_movieMaterials;
	    }
	    set 
	    {
	        m_movieMaterials = value;
	    }
	}
			
	public bool PlayAutomatically
	{
		get{ return m_playAutomatically; }
		set{ m_playAutomatically = value; 
		     if (tex!= null) {
		          tex.autoPlay = value; }  // changes autoplay back in js to on, so that when the movie is ready we can auto play
		}
	}

	// if -1, loop infinitely
	public int LoopCount
	{
		get{ return m_loopCount; }
		set{ m_loopCount = value; }
	}

	public int Width { get; private set; }
	public int Height { get; private set; }

	public bool IsPlaying
	{
		get{ return tex.time > 0f && tex.time < tex.duration; }
	}

	public float PlayPosition
	{
		get{
			return tex.time;
		}
		set{
			tex.Seek(value);
			tex.Update();
		}
	}
	
	/// <summary>
	/// A True/False value specifying whether the movie can be played
	/// </summary>
	/// <value>
	public bool isReady {
		get { return tex.isReady; }
	}
	
	public bool isInitialized {
		get { return tex != null; }
	}
	
	public void Reload() {
		tex.reload();
	}

	/// <summary>
	/// Duration of the movie, only updated once the movie is loaded
	/// </summary>
	/// <value>double value
	public float Duration { 
		get { 
		  return tex.duration; 
		}
	}
	
	/// <summary>
	/// A True/False value if the movie has finished play and hasnt had Stop() or Pause() called
	/// </summary>
	/// <value>
	public bool hasFinished { get { return m_hasFinished; } }
	
	private void DestroyTextures()
	{
		Debug.Log("Destroyed webGl movie");
		Destroy(tex); tex = null;
	}
}
