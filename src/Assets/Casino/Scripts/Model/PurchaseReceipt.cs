/*
 * PurchaseReceipt carries three strings: Store, TransactionID and Payload. PurchasedItem holds an
 * id with its chips, price and vipPoint. Note that PurchaseReceipt uses PascalCase property names,
 * unlike the other models here.
 */
namespace Assets.Casino.Scripts.Model
{
    public class PurchaseReceipt
    {
        public string Store { get; set; }
        public string TransactionID { get; set; }
        public string Payload { get; set; }
    }

    public class PurchasedItem
    {
        public string id { get; set; }
        public long chips { get; set; }
        public float price { get; set; }
        public long vipPoint { get; set; }
    }
}
