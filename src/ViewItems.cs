/*
 * Serializable item catalog. ViewItems holds an item's price, weight, asset bundle name and float
 * version plus a nested ItemType, and ViewItemsArray pairs a string key with a list of them.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewItems
{
    public int id;

    public string name;

    public string description;

    public bool is_enable;

    public string asset_bundle;

    public float asset_version;

    
    public int price;

    public int weight;

    public int item_type_id;

    public ItemType item_type;
}

[System.Serializable]
public class ItemType
{
    public int id;
    public string name;
    public string description;
}

[System.Serializable]
public class ViewItemsArray
{
    public string key;
    public List<ViewItems> value;
}
