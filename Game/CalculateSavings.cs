/*
 * Works out how much cheaper each bulk shop offer is than the first, base offer and shows it as a
 * percentage-free badge. Product amounts and rounded prices parsed from store title and price
 * strings go into separate ball and buck lists. calculate_savings then reads each shop item's
 * granted amount from its ShopItemIAP and looks up prices by amount. Where the result is positive,
 * it enables and fills the item's Savings child. Ball items are processed before buck items, and
 * the shared base figure is recomputed for each.
 */
using UnityEngine;
using System.Collections.Generic;

public class CalculateSavings : MonoBehaviour
{
    private class ProductData
    {
        public int amount;
        public int price;
    }

    [SerializeField]
    private GameObject[] m_paplinko_ball_shop_items;

    [SerializeField]
    private GameObject[] m_paplinko_buck_shop_items;

    /// <summary>
    /// Static, so shared by every instance; it holds the base item's amount multiplied by its price
    /// and is overwritten between the ball and buck passes.
    /// </summary>
    static int m_one_to_one_amount = 0;

    List<ProductData> m_ball_products = new List<ProductData>();
    List<ProductData> m_buck_products = new List<ProductData>();

    void Awake()
    {
    }

    void calculate_savings()
    {
        string ball_name = "Balls";
        string buck_name = "Bucks";

        // Ball first

        // First and foremost get the one to one so we can compare
        m_one_to_one_amount = get_purchase_amount(m_paplinko_ball_shop_items[0], ball_name);
        // A price lookup that finds no matching product returns 0, which makes this base figure 0.
        m_one_to_one_amount *= get_ball_price_by_amount(m_one_to_one_amount);

        for (int i = 0; i < m_paplinko_ball_shop_items.Length; i++)
        {
            if (i == 0)
            {
                // Skip the one for one
                continue;
            }
            int amount_to_check = get_purchase_amount(m_paplinko_ball_shop_items[i], ball_name);
            if (amount_to_check == 0)
            {
                // Skip free values
                continue;
            }
            float percentage_off = percentage_difference(amount_to_check, m_one_to_one_amount * get_ball_price_by_amount(amount_to_check));
            if (percentage_off > 0)
            {
                // Enable the savings object
                Transform savings = m_paplinko_ball_shop_items[i].transform.Find("Savings");
                if (savings != null)
                {
                    savings.gameObject.SetActive(true);
                }

                // Update the savings object text
                Transform text_child = m_paplinko_ball_shop_items[i].transform.Find("Savings/SavingsText");
                // The ratio is truncated, not rounded: 0.256 becomes 25, shown as 25% FREE.
                set_text_mesh_text(text_child, (((int)(percentage_off * 100)).ToString() + "% FREE"));
            }
        }

        // Buck Second

        // First and foremost get the one to one so we can compare
        m_one_to_one_amount = get_purchase_amount(m_paplinko_buck_shop_items[0], buck_name);
        m_one_to_one_amount *= get_buck_price_by_amount(m_one_to_one_amount);

        for (int i = 0; i < m_paplinko_buck_shop_items.Length; i++)
        {
            if (i == 0)
            {
                // Skip the one for one
                continue;
            }
            int amount_to_check = get_purchase_amount(m_paplinko_buck_shop_items[i], buck_name);
            if (amount_to_check == 0)
            {
                // Skip free values
                continue;
            }
            float percentage_off = percentage_difference(amount_to_check, m_one_to_one_amount * get_buck_price_by_amount(amount_to_check));
            if (percentage_off > 0)
            {
                // Enable the savings object
                Transform savings = m_paplinko_buck_shop_items[i].transform.Find("Savings");
                if (savings != null)
                {
                    savings.gameObject.SetActive(true);
                }

                // Update the savings object text
                Transform text_child = m_paplinko_buck_shop_items[i].transform.Find("Savings/SavingsText");
                // Same as the ball pass, except the badge text puts FREE on a second line.
                set_text_mesh_text(text_child, (((int)(percentage_off * 100)).ToString() + "%\nFREE"));
            }
        }
    }

    void set_text_mesh_text(Transform text_object, string text)
    {
        TextMesh text_object_mesh = text_object.GetComponent<TextMesh>();
        text_object_mesh.text = text;
    }

    float percentage_difference(int valueA, int valueB)
    {
        // Ratio minus one: percentage_difference(120, 100) gives 1.2 - 1 = 0.2, while equal values
        // give 0 and a smaller valueA gives a negative result, which the callers treat as no
        // saving.
        float result = (((float)valueA / (float)valueB) - 1);
        return result;
    }

    int get_purchase_amount(GameObject purchase, string consumable_name)
    {
        ShopItemIAP cost = purchase.GetComponent<ShopItemIAP>();
        Dictionary<string, int> consumable_info = cost.get_consumable_info();

        int amount = 0;
        // TryGetValue leaves amount at 0 when the key is absent, so a missing consumable reads as
        // 0 and the caller skips it as free.
        consumable_info.TryGetValue(consumable_name, out amount);
        return amount;
    }

    void get_product_data(string title, string price)
    {
        ProductData data = new ProductData();
        data.amount = get_amount_from_string(title);
        data.price = get_price_from_string(price);
        // Balls is tested first, so a title naming both goes to the ball list; a title naming
        // neither is dropped.
        if (title.Contains("Balls"))
        {
            m_ball_products.Add(data);
        }
        else if (title.Contains("Bucks"))
        {
            m_buck_products.Add(data);
        }
    }

    int get_amount_from_string(string title)
    {
        int amount = 0;
        string[] split_string = title.Split(' ');
        for (int i = 0; i < split_string.Length; i++)
        {
            // Returns the first space-separated token that parses as an integer: 100 Balls gives
            // 100; a title without one gives 0.
            if (int.TryParse(split_string[i], out amount))
            {
                return amount;
            }
        }
        // Shouldn't be reached
        return 0;
    }

    int get_price_from_string(string price)
    {
        float result = 0.0f;
        if (float.TryParse(price, out result))
        {
            // Rounds up to whole units, so 4.99 and 4.01 both become 5; a string the parser
            // rejects, such as one with a currency symbol, yields 0.
            return Mathf.CeilToInt(result);
        }
        // This isn't good
        return 0;
    }

    int get_ball_price_by_amount(int amount)
    {
        foreach (ProductData x in m_ball_products)
        {
            // The first product with a matching amount wins; no match returns 0.
            if (x.amount == amount)
            {
                return x.price;
            }
        }
        // Shouldn't be reached
        return 0;
    }

    int get_buck_price_by_amount(int amount)
    {
        foreach (ProductData x in m_buck_products)
        {
            if (x.amount == amount)
            {
                return x.price;
            }
        }
        // Shouldn't be reached
        return 0;
    }
}
