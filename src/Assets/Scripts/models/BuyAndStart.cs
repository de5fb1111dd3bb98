using System;
using drataVio.models.types;

namespace drataVio.models {
	// Coin prices for skipping what money, wares or waiting time would buy:
	// a coin buys SECONDS_PER_COIN of waiting, and money is worth the time the town needs to earn it.
	public static class BuyAndStart {
		private const double SECONDS_PER_COIN = 300;

		public static double GetMoneyPerHour() {
			return Models.town.maxProduction["money"] * Models.town.GetEnergyLevel();
		}

		public static int GetCoinsForTime(double secs) {
			return secs <= 0 ? 0 : (int)Math.Ceiling(secs / SECONDS_PER_COIN);
		}

		public static int GetCoinsForMoney(int money) {
			return GetCoinsForTime(money / Math.Max(GetMoneyPerHour(), 1) * 3600);
		}

		// only what the town lacks of the cost is bought: nothing when it has enough
		public static int GetCoinsForCost(Ware cost) {
			var prices = Models.all.tradePrices;
			var missing = cost - Models.town.wares;
			double money = Math.Max(missing.money, 0)
				+ Math.Max(missing.arms, 0) * prices["arms"]
				+ Math.Max(missing.car, 0) * prices["car"]
				+ Math.Max(missing.cig, 0) * prices["cig"]
				+ Math.Max(missing.tech, 0) * prices["tech"];
			return GetCoinsForMoney((int)Math.Ceiling(money));
		}
	}
}
