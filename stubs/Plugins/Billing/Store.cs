// Stand-in for the app store's in-app billing plugin (Google Play / App Store purchases through a
// Unity IAP plugin), which is not part of the project. There is no store here, so it answers
// "unpaid": every purchase comes back Cancelled with no receipt. Only a test's own call of
// Store.SetPaidForTest(true) makes it answer Purchased; nothing in src/ or the example sets it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Billing
{
    public enum PurchaseState { Purchased, Cancelled }

    public class Purchase
    {
        public string productId;
        public PurchaseState state;
        /// <summary>Store receipt; empty unless the purchase was paid.</summary>
        public string receipt = string.Empty;
    }

    public static class Store
    {
        private static readonly Dictionary<string, float> prices = new Dictionary<string, float>();
        private static bool paidForTest;

        /// <summary>Test-only switch: true makes the next purchases paid.</summary>
        public static void SetPaidForTest(bool paid)
        {
            paidForTest = paid;
        }

        /// <summary>Registers a product with its price in US dollars.</summary>
        public static void AddProduct(string productId, float priceUsd)
        {
            prices[productId] = priceUsd;
        }

        /// <summary>The store's price text for a product ("$0.99"), empty for an unknown one.</summary>
        public static string GetPrice(string productId)
        {
            float price;
            if (productId == null || !prices.TryGetValue(productId, out price))
                return string.Empty;
            return "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>Buys a product; the result is passed to onFinished.</summary>
        public static void Buy(string productId, Action<Purchase> onFinished)
        {
            Purchase purchase = new Purchase { productId = productId };
            if (paidForTest && productId != null && prices.ContainsKey(productId))
            {
                purchase.state = PurchaseState.Purchased;
                purchase.receipt = "test-receipt:" + productId + ":" + Guid.NewGuid().ToString("N");
            }
            else
            {
                purchase.state = PurchaseState.Cancelled;
            }
            onFinished(purchase);
        }
    }
}
