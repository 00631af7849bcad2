/*
 * Holds one purchasable product parsed from a JSON object by Parse. Each field is cast from a
 * fixed key, so a missing key or a mismatched type throws.
 */
using LitJson;

namespace DraroMex
{
    public class PayItem
    {
        public PayItem()
        {
        }

        // Properties
        public string ProductId { get; set; }
        public int Bucks { get; set; }
        public string Price { get; set; }
        public string PriceTitle { get; set; }
        public float StatPrice { get; set; }

        public void Parse(JsonData data)
        {
            this.ProductId = (string)data["productId"];
            this.Bucks = (int)data["bucks"];
            this.Price = (string)data["price"];
            this.PriceTitle = (string)data["priceTitle"];
            // LitJson stores numbers with a fraction as double, hence the IsDouble branch. A whole
            // number such as 6 takes the other cast, and 6.5 takes the double path.
            this.StatPrice = data["statPrice"].IsDouble ? (float)(double)data["statPrice"] : (float)data["statPrice"];
        }

        /// <summary>
        /// Declared without override, so it is used only where the static type is PayItem, as in
        /// PayCenter's log loop.
        /// </summary>
        public string ToString()
        {
            return ProductId + ",price=" + Price + " bucks=" + Bucks;
        }
    } // end of PayItem
}
