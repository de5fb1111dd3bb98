/*
 * Requests a ware transfer for a building type, sent in the field named type.
 */
using System;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class TransferWares : AbstractUpdate<DefaultResult>
	{
		public TransferWares(String buildingType) : base("transferWares")
		{
			AddField("type", buildingType);

			// Completes the tutorial step when the request is built, before any server reply
			// arrives.
			if (!drataVio.tutorial.Tutorial.TransferWaresStep().IsCompleted())
				drataVio.tutorial.Tutorial.TransferWaresStep().Complete();
		}
	}
}
