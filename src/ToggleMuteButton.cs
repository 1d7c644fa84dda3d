/*
 * Drives a mute button for either music or sound effects, flipping the matching UserDetails flag
 * and swapping its sprite. Each frame it also pauses or resumes the music source from MusicOn. If
 * HideRenderers is set, it shows its renderers and colliders only while the game is paused.
 */
using UnityEngine;

public class ToggleMuteButton : MonoBehaviour
{
	public bool isMusicControl;
	
	public string unMutedSprite;
	public string mutedSprite;
	
	public tk2dSprite buttonSprite;
	
	public AudioSource MusicSource;
	
	public MenuManager Manager;
	public bool HideRenderers;
	public Renderer[] Renderers = new Renderer[0];
	public Collider[] Colliders = new Collider[0];
	void Start ()
	{
		UpdateMuteGraphic();
	}
	void Update ()
	{
		UpdateMuteGraphic();
		// Looked up by object name every frame, so an object named MusicManager with an
		// AudioSource must exist or the next lines fail.
		MusicSource = GameObject.Find("MusicManager").GetComponent<AudioSource>();

		if (!UserDetails.MusicOn)
		{
			MusicSource.Pause();
		}
		else
		{
			MusicSource.UnPause();
		}

		// With HideRenderers off, the listed renderers and colliders are never touched.
		if (HideRenderers)
		{
			if (Manager.GamePaused)
			{
				foreach (Renderer R in Renderers)
				{
					R.enabled = true;
				}
				foreach (Collider C in Colliders)
				{
					C.enabled = true;
				}
			}
			else
			{
				foreach (Renderer R in Renderers)
				{
					R.enabled = false;
				}
				foreach (Collider C in Colliders)
				{
					C.enabled = false;
				}
			}
		}
	}
	public void ToggleMute()
	{
		MusicManager.Instance.GetSFXSources();

		if (isMusicControl)
		{
			UserDetails.MusicOn = !UserDetails.MusicOn;
		}
		else
		{
			UserDetails.AudioOn = !UserDetails.AudioOn;
		}

		// Applies the flipped flag through MusicManager before the sprite refresh.
		MusicManager.Instance.UpdateAudioSettings();

		UpdateMuteGraphic();
	}
	private void UpdateMuteGraphic()
	{
		if (!isMusicControl)
		{
			if (UserDetails.AudioOn)
			{
				buttonSprite.SetSprite(unMutedSprite);
			}
			else
			{
				buttonSprite.SetSprite(mutedSprite);
			}
		}
		else
		{
			if (UserDetails.MusicOn)
			{
				buttonSprite.SetSprite(unMutedSprite);
			}
			else
			{	
				buttonSprite.SetSprite(mutedSprite);
			}
		}
	}
}
