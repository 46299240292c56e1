/// <summary>
/// Player status sent to the server by Cloud.SetStatus as an int.
/// </summary>
public enum STATUS
{
    OFFLINE = 0,
    ONLINE = 1
}
