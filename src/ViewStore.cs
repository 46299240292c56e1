/*
 * Serializable store catalog. ViewStore keeps coin packs, legendary and rare characters, and
 * legendary and rare offers in separate lists, plus an ad coin amount. The four character classes
 * share the same fields, and the two offer classes add only remaining_time, kept as a string. Each
 * character product carries both cost_money and cost_coins, and consumable is an int rather than a
 * bool.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewStore
{
    public int ad_coins;
    public List<Coins> coins;
    public List<LegendaryCharacter> legendaries;
    public List<RareCharacter> rares;
    public List<LegendaryOffer> legendary_offer;
    public List<RareOffer> rare_offer;
}

[System.Serializable]
public class Coins
{
    public int product_id;
    public int item_id;
    public string store_id;
    public string background_url;
    /// <summary>
    /// Coin packs carry an amount but no cost fields, unlike the character products.
    /// </summary>
    public int amount;
    public int consumable;
}

[System.Serializable]
public class LegendaryCharacter
{
    public int product_id;
    public int item_id;
    public string store_id;
    public int cost_money;
    public int cost_coins;
    public string background_url;
    public string prefab_name;
    public string android_url;
    public string ios_url;
    public string thumbnail;
    public string texture_name;
    public string shareimage_url;
    public int consumable;
}

[System.Serializable]
public class RareCharacter
{
    public int product_id;
    public int item_id;
    public string store_id;
    public int cost_money;
    public int cost_coins;
    public string background_url;
    public string prefab_name;
    public string android_url;
    public string ios_url;
    public string thumbnail;
    public string texture_name;
    public string shareimage_url;
    public int consumable;
}

[System.Serializable]
public class LegendaryOffer
{
    public int product_id;
    public int item_id;
    public string store_id;
    public int cost_money;
    public int cost_coins;
    public string background_url;
    public string prefab_name;
    public string android_url;
    public string ios_url;
    public string thumbnail;
    public string texture_name;
    public string shareimage_url;
    public int consumable;
    /// <summary>
    /// Kept as text; nothing here parses it or counts it down.
    /// </summary>
    public string remaining_time;
}

[System.Serializable]
public class RareOffer
{
    public int product_id;
    public int item_id;
    public string store_id;
    public int cost_money;
    public int cost_coins;
    public string background_url;
    public string prefab_name;
    public string android_url;
    public string ios_url;
    public string thumbnail;
    public string texture_name;
    public string shareimage_url;
    public int consumable;
    public string remaining_time;
}
