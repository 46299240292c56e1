/// <summary>
/// Fake touch kept by InputHelper.
/// </summary>
public class TouchCreator
{
}
