/*
 * Serializable user models. ViewUserData keeps a string id with coins, a badge and a setter flag,
 * ViewUserItem links an item to a user with a used flag, and ViewItemCount wraps Item count pairs
 * in a root list.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewUserData
{
    public string id;
    public int coins;
    public int badge;
    public bool isSetter;
}

[System.Serializable]
public class ViewUserItem
{
    public int itemId;

    public string userId;
    public bool isUsed;
}

[System.Serializable]
public class Item
{
    public int idItem;
    public int count;

    public override string ToString()
    {
        return string.Format("[Item: id={0}, count={1}]", idItem, count);
    }
}

[System.Serializable]
public class ViewItemCount
{
    public List<Item> root;
}
