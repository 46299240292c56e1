/*
 * Serializable record holding a single integer status value.
 */
using System;

[System.Serializable]
public class ViewStatus
{
    public int status;
}
