/*
 * Example menu that takes a product string from a text field. Pressing the button calls the
 * Facebook canvas pay API for that product with quantity one, and the result is reported through
 * HandleResult.
 */
using UnityEngine;

using Facebook.Unity;

namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
            LabelAndTextField("Product: " , ref payProduct);
            if (Button("Call Pay"))
            {
                CallFBPay();
            }
            GUILayout.Space(10);
        }

        private void CallFBPay()
        {
            FB.Canvas.Pay(
                  this.payProduct,
                  "purchaseitem",
                  1,
                  callback: this.HandleResult);
        }
    }
}
