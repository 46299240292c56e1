/// <summary>
/// Record of a challenge id, challenged player and refusal time, without [Serializable].
/// </summary>
public class ViewCancelChallenge
{
    public int challenge_id;
    public int challenged_id;
    public string refused_at;
}
