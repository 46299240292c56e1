/*
 * Serializable transaction record with ids, coins and an entity reference.
 */
using System;

[System.Serializable]
public class ViewTransactionCreated
{
    public int id;
    public int idCampaign;

    public int player_id;
    public int coins;
    public string entity;
    public int entity_id;
}
