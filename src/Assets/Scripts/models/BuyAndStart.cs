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

		public static int GetCoinsForCost(Ware cost) {
			var prices = Models.all.tradePrices;
			double money = cost.money
				+ cost.arms * prices["arms"]
				+ cost.car * prices["car"]
				+ cost.cig * prices["cig"]
				+ cost.tech * prices["tech"];
			return GetCoinsForMoney((int)Math.Ceiling(money));
		}
	}
}
