/*
 * Serializable record linking a player and a product with a date string.
 */
using System;

[System.Serializable]
public class ViewTransaction
{
    public int player_id;
    public int product_id;
    public string date;
}
