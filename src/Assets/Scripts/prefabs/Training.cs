/*
 * Fullscreen training window: opening it shows a tutorial step, plays a sound and deselects;
 * picking a unit initializes and enables the skill manager.
 */
using drataVio.tutorial;
using scene.audio;
using scene.ui;
using UnityEngine;

namespace prefabs
{
	public class Training : FullscreenWindow
	{
		public SkillManager skillManager;

		private void OnEnable()
		{
			UiController.overlay.feedback.AddTutorialStep(Tutorial.NoGymStep()).Show();
			Sound.WINDOW_OPEN.Play();
			Reset();
		}

		public void ActivateUnit(TrainingUnit unit)
		{
			skillManager.Init(unit);
			skillManager.Enable();
		}

		public void Reset()
		{
			skillManager.Disable();
		}
	}
}
