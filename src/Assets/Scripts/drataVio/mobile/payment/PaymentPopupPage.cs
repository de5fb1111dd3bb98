/*
 * Holds the payment popup: Start fills the player info texts, and AddProduct instantiates product
 * prefabs into the grid, keeping each one by product ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using scene;
using drataVio.models;
using drataVio.core;

namespace prefabs {
	public class PaymentPopupPage : MonoBehaviour {

		public GameObject productPrefab;
		public GameObject productContainer;

		public Text valueUserID;
		public Text valueUsername;
		public Text valueCountry;
		public Text valueCurrency;
		public Text valueCoins;

		public Image imgFlag;

		Dictionary<string, PaymentProduct> products = new Dictionary<string, PaymentProduct>();

		void Start() {
			SetPlayerInfo ();
		}

		public void SetPlayerInfo() {
			valueUserID.text = "todo";
			valueUsername.text = "todo";
			valueCountry.text = "todo";
			valueCurrency.text = "todo";
			valueCoins.text = "todo";
		}

		/**
		 * Adds a product prefab to the grid.
		 **/
		public void AddProduct(string productID) {
			PaymentProduct product = productContainer.AddInstance<PaymentProduct>(productPrefab);
			product.productID = productID;
			product.hotView.SetActive (true);
			// Dictionary.Add throws on a duplicate key, so each product ID can be added only once.
			products.Add(product.productID, product);
		}
	}
}
