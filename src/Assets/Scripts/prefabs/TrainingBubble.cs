/*
 * Shows the town's free training points as this bubble's number.
 */
namespace prefabs {
	using drataVio.models;
	
	public class TrainingBubble : Bubble {
		
		protected override int GetCount() {
			return Models.town.trainingPointsFree;
		}
	}
}
