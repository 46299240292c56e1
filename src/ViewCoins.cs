/*
 * Serializable coin entry linking a player, an amount, an entity and a time.
 */
using System;


[System.Serializable]
public class ViewCoins
{
    public int player_id;
    public int coins;
    public string entity;
    public int entity_id;
    public string registered_at;
}
