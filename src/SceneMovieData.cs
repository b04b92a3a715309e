/*
 * Plays a cutscene as a chain of acts, each with a duration, an optional sound, an optional
 * message and a list of camera shots. Play caches the player camera and starts the first act a
 * second later. Each frame, Update advances the act clock, moves to the next act through NextAct,
 * fires the sound and message once, steps through the shots with TransferCamera, and drives the
 * camera by its status. When the last act runs out, it restores the player, starts the tutorial or
 * the game, and removes the cutscene.
 */
using System;
using UnityEngine;

public class SceneMovieData : MonoBehaviour
{
	private enum CameraStatus
	{
		Stay,
		Move,
		OnPlayer
	}

	private CameraStatus cameraStatus;

	public string SceneName = "Training";

	public SceneMovieAct[] acts;

	private SceneMovieAct act;

	private byte actIndex;

	private Transform camera;

	private float actTime;

	private bool lastAct;

	private AudioSource audio;

	private Types.SceneMovieCameras cameras;

	private byte camerasIndex;

	private void Start()
	{
		this.audio = base.GetComponent<AudioSource>();
	}

	private void Update()
	{
		// The clock runs even before the first act; NextAct resets it to zero.
		this.actTime += Time.deltaTime;
		if (this.act == null)
		{
			return;
		}
		if (this.actTime > this.act.actTime)
		{
			if (this.lastAct)
			{
				// This branch does not return, so the rest of this frame's update still runs
				// before the destroy takes effect.
				GameEngine.Engine.UI.FadeOut(0.5f, delegate
				{
					if (!Preferences.GetBool("tutorial_completed"))
					{
						GameEngine.Engine.Events.OnTrigger(GameEngine.Triggers.StartTutorial);
					}
					else
					{
						GameEngine.Engine.Events.OnTrigger(GameEngine.Triggers.StartGame);
					}
				});
				AppMetrica.Instance.ReportEvent("Досмотрел туториал");
				SceneMovies.EnablePlayer();
				Preferences.SetBool("startScene", true);
				UnityEngine.Object.Destroy(SceneMovies.instance.gameObject);
			}
			else
			{
				this.NextAct();
				return;
			}
		}
		if (this.act.soundEffect && this.actTime > this.act.soundEffectDelay)
		{
			this.audio.PlayOneShot(this.act.soundEffect);
			// Clearing the clip on the act itself makes it play only once.
			this.act.soundEffect = null;
		}
		if (this.act.messageKey != string.Empty && this.actTime > this.act.messageShowTime)
		{
			Links.eventsManager.EventSystem(Localization.value(this.act.messageKey, string.Empty), this.act.messageHideTime);
			this.act.messageKey = string.Empty;
		}
		// A zero delay means this shot stays until the act ends. Once the index passes the last
		// shot it stays there until the act ends.
		if (this.cameras.timeToNextCamera > 0f && this.actTime > this.cameras.timeToNextCamera && this.camerasIndex < this.act.cameras.Length)
		{
			// Shot delays count from the start of the act, since actTime is reset only per act.
			this.camerasIndex += 1;
			if (this.camerasIndex < this.act.cameras.Length)
			{
				this.TransferCamera();
			}
		}
		switch (this.cameraStatus)
		{
		case CameraStatus.Stay:
			break;
		case CameraStatus.Move:
			// Using speed times deltaTime covers a fraction of the remaining gap each frame, so
			// the camera eases in and slows near the end point.
			this.camera.position = Vector3.Slerp(this.camera.position, this.cameras.endPoint.position, this.cameras.cameraSpeed * Time.deltaTime);
			this.camera.rotation = Quaternion.Slerp(this.camera.rotation, this.cameras.endPoint.rotation, this.cameras.cameraSpeed * Time.deltaTime);
			break;
		case CameraStatus.OnPlayer:
			// Tracks the player every frame at a fixed offset and rotation.
			this.camera.position = Links.playerTransform.position + this.cameras.startPointOnPlayerOffset;
			this.camera.rotation = Quaternion.Euler(this.cameras.startPointOnPlayerRotation);
			break;
		}
	}

	private void TransferCamera()
	{
		this.cameras = this.act.cameras[this.camerasIndex];
		if (this.cameras.startPointOnPlayer)
		{
			this.cameraStatus = CameraStatus.OnPlayer;
		}
		else
		{
			this.camera.position = this.cameras.startPoint.position;
			this.camera.rotation = this.cameras.startPoint.rotation;
			// With no end point the shot stays still.
			this.cameraStatus = this.cameras.endPoint ? CameraStatus.Move : CameraStatus.Stay;
		}
	}

	public void NextAct()
	{
		GameEngine.Engine.UI.FadeOut(0.5f);
		// The shot index and act must be set before TransferCamera, which reads
		// act.cameras[camerasIndex].
		this.camerasIndex = 0;
		this.actTime = 0f;
		this.act = this.acts[this.actIndex];
		if (this.actIndex > 0)
		{
			this.acts[this.actIndex - 1].gameObject.SetActive(value: false);
		}
		this.TransferCamera();
		this.act.gameObject.SetActive(value: true);
		// actIndex points at the next act to start. With 3 acts, the third call starts acts[2],
		// raises the index to 3 and sets lastAct.
		this.actIndex++;
		if (this.actIndex == this.acts.Length)
		{
			this.lastAct = true;
		}
	}

	private void Startup()
	{
		this.NextAct();
	}

	public void Play()
	{
		// The camera must be cached before Startup runs, because TransferCamera moves it.
		this.camera = Links.playerCamera.transform;
		base.Invoke("Startup", 1f);
	}
}
