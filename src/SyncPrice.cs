/*
 * Shows a localized label with a product price appended. The text is rebuilt only when the price
 * read from Products.priceConverter changes, and it is left untouched until that product has an
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class SyncPrice : MonoBehaviour
{
    public string baseText;

    public string product;

    private string baseTextLocalized;

    private string price;

    private Text textPrice;

    void Awake()
    {
        textPrice = GetComponent<Text>();
    }

    void Update()
    {
        if (Products.priceConverter.ContainsKey(product))
        {
            string gotPrice = Products.priceConverter[product];

            if (price != gotPrice)
            {
                // Literal \n sequences in the translation become real line breaks.
                baseTextLocalized = Localization.translate(baseText).Replace("\\n", "\n");

                price = gotPrice;

                textPrice.text = baseTextLocalized + " (" + price + ")";
            }
        }
    }
}
