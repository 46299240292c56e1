/// <summary>
/// Plain error record with a numeric code and a message, without [Serializable].
/// </summary>
public class ViewError
{
    public int code;
    public string message;
}
