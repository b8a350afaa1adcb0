// A plain stand-in for the WebGlVideoPlugin's WebGLMovieTexture (a video played by the browser): no browser, so nothing loads: isReady stays false, duration 0.
// Nothing loaded means nothing plays: Play, Pause and Update do nothing; time moves only by Seek.
using UnityEngine;

public class WebGLMovieTexture : Texture
{
	float m_time;
	bool m_autoPlay;

	public WebGLMovieTexture(string path)
	{
		name = path;
	}

	public float time
	{
		get { return m_time; }
	}

	public float duration
	{
		get { return 0f; }
	}

	public bool isReady
	{
		get { return false; }
	}

	public bool autoPlay
	{
		get { return m_autoPlay; }
		set { m_autoPlay = value; }
	}

	public void Update()
	{
	}

	public void Play()
	{
	}

	public void Pause()
	{
	}

	public void Seek(float t)
	{
		m_time = t;
	}

	public void reload()
	{
		m_time = 0;
	}
}
