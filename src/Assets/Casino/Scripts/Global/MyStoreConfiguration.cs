/*
 * Builds the Unity IAP configuration and registers every product ID the game can sell, all as
 * consumables, in festival, shop, deal and wheel groups. The builder is only returned, not used.
 * The store knows these IDs only after the caller passes the builder to Unity IAP initialization.
 */
using UnityEngine.Purchasing;

namespace Assets.Casino.Scripts.Global
{
    public class MyStoreConfiguration
    {
        public static ConfigurationBuilder CreateBuilder()
        {
            // StandardPurchasingModule picks the store for the platform the app runs on.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Consumable products can be bought again and again. Each ID must match an ID set up
            // in the platform store, or that product will not be available.
            builder.AddProduct("festival_199", ProductType.Consumable);
            builder.AddProduct("festival_499", ProductType.Consumable);
            builder.AddProduct("festival_999", ProductType.Consumable);
            builder.AddProduct("festival_1999", ProductType.Consumable);
            builder.AddProduct("festival_4999", ProductType.Consumable);
            builder.AddProduct("festival_9999", ProductType.Consumable);
            
            builder.AddProduct("shop_199_4", ProductType.Consumable);
            builder.AddProduct("shop_499_12", ProductType.Consumable);
            builder.AddProduct("shop_999_28", ProductType.Consumable);
            builder.AddProduct("shop_1999_120", ProductType.Consumable);
            builder.AddProduct("shop_4999_400", ProductType.Consumable);
            builder.AddProduct("shop_9999_1000", ProductType.Consumable);
            
            // The deal group has fourteen IDs, the most of any group.
            builder.AddProduct("deal_99", ProductType.Consumable);
            builder.AddProduct("deal_199", ProductType.Consumable);
            builder.AddProduct("deal_299", ProductType.Consumable);
            builder.AddProduct("deal_499", ProductType.Consumable);
            builder.AddProduct("deal_799", ProductType.Consumable);
            builder.AddProduct("deal_999", ProductType.Consumable);
            builder.AddProduct("deal_1499", ProductType.Consumable);
            builder.AddProduct("deal_1999", ProductType.Consumable);
            builder.AddProduct("deal_2999", ProductType.Consumable);
            builder.AddProduct("deal_3999", ProductType.Consumable);
            builder.AddProduct("deal_4999", ProductType.Consumable);
            builder.AddProduct("deal_5999", ProductType.Consumable);
            builder.AddProduct("deal_7999", ProductType.Consumable);
            builder.AddProduct("deal_9999", ProductType.Consumable);
            
            // The wheel group has a single product. Any new product needs its own AddProduct call
            // before the builder is returned, because products cannot be added to it after
            // initialization.
            builder.AddProduct("wheel_1999", ProductType.Consumable);
            return builder;
        }
    }
}
