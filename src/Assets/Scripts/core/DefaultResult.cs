/*
 * Concrete Result that adds no fields of its own.
 */
using drataVio.core.actions;
using drataVio.models;

namespace drataVio.core {
	public class DefaultResult : Result {
	}
}
