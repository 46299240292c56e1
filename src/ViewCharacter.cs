/*
 * Serializable record of a character id, character and uniform names, and url.
 */
using System;

[System.Serializable]
public class ViewCharacter
{
    public int id;
    public string nameCharacter;
    public string nameUniform;
    public string url;
}
