// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class CreateGroup : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends the group's name, tag, profile text and image as four string fields, expecting the
		/// default result.
		/// </summary>
		public CreateGroup(string name, string tag, string profileText, string image) : base("createGroup") {
			AddField("name", name);
			AddField("tag", tag);
			AddField("profileText", profileText);
			AddField("image", image);
		}
	}
}
