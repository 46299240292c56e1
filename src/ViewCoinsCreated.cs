/*
 * Coin entry with record and campaign ids and a nested Balance object.
 */
using System;


[System.Serializable]
public class ViewCoinsCreated
{
    public int id;
    public int idCampaign;
    public int player_id;
    public int coins;
    public string entity;
    public int entity_id;

    public Balance balance;
}
