/*
 * One tutorial step: its title and text come from the keys "tutorial.<name>.title" and
 * "tutorial.<name>.text", it is due when its condition holds, and it counts as completed once the
 * user's tutorialSteps marks it read or once Complete has been called in this session.
 */
using System;
using drataVio.core.actions;
using drataVio.models;

namespace drataVio.tutorial
{
	public sealed class TutorialStep
	{
		public readonly string name;

		private readonly Func<bool> _condition;
		/// <summary>
		/// Set before the request runs, so IsCompleted is true at once and repeated Complete calls
		/// send SetTutorialStepRead only once, whatever the request's result.
		/// </summary>
		private bool _completing;

		public TutorialStep(string name, Func<bool> condition)
		{
			this.name = name;
			_condition = condition;
		}

		public string GetTitle()
		{
			return Models.i18n.Get("tutorial." + name + ".title");
		}

		public string GetText()
		{
			return Models.i18n.Get("tutorial." + name + ".text");
		}

		// whether the situation the step explains is there
		public bool IsDue()
		{
			return _condition();
		}

		public bool IsCompleted()
		{
			if (_completing)
			{
				return true;
			}

			bool read;
			// A missing user, a null map or an absent name all count as not completed; a stored
			// false counts as unread.
			return Models.user != null
				&& Models.user.tutorialSteps != null
				&& Models.user.tutorialSteps.TryGetValue(name, out read)
				&& read;
		}

		public void Complete()
		{
			if (IsCompleted())
			{
				return;
			}

			_completing = true;
			new SetTutorialStepRead(name).Run();
		}
	}
}
