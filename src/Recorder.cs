/*
 * While recording and the time scale is above zero, adds a new width-by-height texture at most
 * framesPerSecond times per second of unscaled time, dropping the oldest one past the buffer.
 * TakeScreenshot replaces the single screenshot texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class Recorder : MonoBehaviour
{
	public int width = 320;

	public int height = 568;

	public int framesPerSecond = 15;

	public float bufferSeconds = 3f;

	public bool recording;

	public bool saved;

	public Texture screenshot;

	public List<Texture> snapshots = new List<Texture>();

	private float nextFrame;

	private void Update()
	{
		if (recording && Time.timeScale > 0f && Time.unscaledTime >= nextFrame)
		{
			nextFrame = Time.unscaledTime + 1f / framesPerSecond;
			snapshots.Add(new Texture2D(width, height));
			// The cap is framesPerSecond * bufferSeconds, which is 45 with the defaults.
			if (snapshots.Count > framesPerSecond * bufferSeconds)
			{
				Destroy(snapshots[0]);
				snapshots.RemoveAt(0);
			}
		}
	}

	public void ResumeRecording()
	{
		recording = true;
		saved = false;
	}

	public void StopRecorder()
	{
		recording = false;
	}

	public void TakeScreenshot()
	{
		Destroy(screenshot);
		screenshot = new Texture2D(width, height);
		saved = false;
	}
}
